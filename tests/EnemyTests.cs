/*
 * Tests for enemy behaviour, driven through the game's static state. Each test first builds a
 * level with Game.StartRoom or Game.Start. Those write the level lines to a file and re-run
 * Initialize, so players, enemies, particles and the camera begin fresh. The test then looks up
 * enemies by AI type with Game.Find, sets fields directly where a case needs it, and advances
 * whole frames with Game.Frames. Assertions read positions, velocities, life, animation frames and
 * level tiles. Because every test writes the same shared state, order matters only inside a test.
 */
using System.Linq;
using Sce.PlayStation.Core;
using Xunit;
using static DungeonBandit.DungeonBanditGame;

namespace DungeonBandit.Tests
{
	public class EnemyTests
	{
		[Fact]
		public void SnakesChaseByLevelVariationsAndTurnAtWalls()
		{
			// Tiles are 40 units wide, so the wall in column 7 begins at x 280. A spider at 279
			// heading right is at that wall, and after one frame its X is unchanged and its
			// velocity reversed.
			Game.StartRoom("kAI_Snake 5 2", "kAI_Spider 6 3");
			MyPlayer.LevelVariations[CurrentLevel] = 10;
			Enemy spider = Game.Find(AITypes.kAI_Spider);
			spider.Position.X = 279f;
			spider.Velocity = new Vector2(EnemySpeed, 0f);
			spider.ChangeDirectionTime = 1f;

			Game.Frames(1);

			Enemy snake = Game.Find(AITypes.kAI_Snake);
			// With the level variation set to 10, the snake heads left at EnemySpeed and faces 270
			// degrees.
			Assert.Equal(-EnemySpeed, snake.Velocity.X);
			Assert.Equal(270f, snake.Rotation);
			Assert.Equal(279f, spider.Position.X, 3);
			Assert.Equal(-EnemySpeed, spider.Velocity.X);
		}

		[Fact]
		public void SnakesHurtThePlayerAndMovingBouldersKillSpiders()
		{
			Game.StartRoom("kAI_Snake 1 1", "kAI_Spider 4 2", "kAI_Boulder 4 2");
			Game.Find(AITypes.kAI_Boulder).IsMoving = true;

			Game.Frames(1);

			// The player starts with 3 life. The snake shares the player's tile, so it takes one
			// life and dies. The moving boulder shares the spider's tile and kills it.
			Assert.Equal(2, MyPlayer.Life);
			Assert.False(Game.Find(AITypes.kAI_Snake).Alive);
			Assert.False(Game.Find(AITypes.kAI_Spider).Alive);
		}

		[Fact]
		public void SpidersLoopFourFramesAndSnakesFive()
		{
			Game.StartRoom("kAI_Snake 4 2", "kAI_Spider 4 3");
			Enemy snake = Game.Find(AITypes.kAI_Snake);
			Enemy spider = Game.Find(AITypes.kAI_Spider);

			snake.Move(0.3f);
			spider.Move(0.3f);
			// After 0.3 seconds both are on frame 3. Another 0.05 seconds moves the snake to frame
			// 4 but wraps the spider back to 0.
			Assert.Equal(new[] { 3, 3 }, new[] { snake.Animation, spider.Animation });

			snake.Move(0.05f);
			spider.Move(0.05f);
			Assert.Equal(new[] { 4, 0 }, new[] { snake.Animation, spider.Animation });
		}

		[Fact]
		public void WormHeadStepsTurnsClockwiseAtWallsAndTheBodyFollowsItsTrail()
		{
			Game.StartRoom("kAI_WormHead 1 2 right 2");
			Enemy head = Game.Find(AITypes.kAI_WormHead);
			Enemy[] body = LocalEnemies.EnemyList.Where(e => e.AIType == AITypes.kAI_WormBody).ToArray();

			Game.Frames(5);
			// The head advances 10 a frame, and each body segment trails 10 further back along the
			// same path.
			Assert.Equal(110f, head.Position.X);
			Assert.Equal(70f, body[0].Position.X);
			Assert.Equal(60f, body[1].Position.X);
			Assert.Equal(10f, body[0].Velocity.X);

			Game.Frames(17);
			// After 22 frames the head has reached the right wall and turned clockwise. It was
			// moving right and now moves down at 10 a frame, facing 180 degrees.
			Assert.Equal(new Vector2(260f, 100f), head.Position);
			Assert.Equal(new Vector2(0f, 10f), head.Velocity);
			Assert.Equal(180f, head.Rotation);
		}

		[Fact]
		public void WormCutInTwoMovesAsTwoWorms()
		{
			Game.StartRoom("kAI_WormHead 1 2 right 4");
			Enemy head = Game.Find(AITypes.kAI_WormHead);
			Enemy[] body = LocalEnemies.EnemyList.Where(e => e.AIType == AITypes.kAI_WormBody).ToArray();
			Game.Frames(12);

			body[1].Life = 0f;
			Game.Frames(1);

			// Killing the second segment splits the worm. The first segment becomes the tail of
			// the front worm, and the third becomes a head with the head texture, Textures[59],
			// and no HeadEnemy. The fourth follows it as segment 1.
			Assert.False(body[1].Alive);
			Assert.Null(body[0].NextEnemy);
			Assert.Equal(AITypes.kAI_WormHead, body[2].AIType);
			Assert.Same(Textures[59].Texture, body[2].Sprite.texture);
			Assert.Null(body[2].HeadEnemy);
			Assert.Same(body[2], body[3].HeadEnemy);
			Assert.Equal(1, body[3].WormSegment);
			Assert.Equal(-10f, body[2].Velocity.X);

			float newHeadX = body[2].Position.X;
			float oldHeadX = head.Position.X;
			Game.Frames(1);
			// The new head reverses, moving -10 a frame, while the old head keeps moving +10.
			Assert.Equal(newHeadX - 10f, body[2].Position.X);
			Assert.Equal(oldHeadX + 10f, head.Position.X);
		}

		[Fact]
		public void SpikeTrapHurtsOnceACycleWithASplatter()
		{
			Game.StartRoom("kAI_SpikeTrap 1 1");
			Enemy spikes = Game.Find(AITypes.kAI_SpikeTrap);

			Game.Frames(70);
			// No damage lands in the first 70 frames.
			Assert.Equal(3, MyPlayer.Life);
			Assert.Equal(0, spikes.Animation);

			Game.Frames(10);
			// The first hit comes between frames 70 and 80, and it leaves a single splatter
			// particle.
			Assert.Equal(2, MyPlayer.Life);
			Assert.Equal(1, Particles.GetNumParticles());

			Game.Frames(20);
			Assert.Equal(2, spikes.CurrentState);
			Assert.Equal(4, spikes.Animation);

			Game.Frames(100);
			// By frame 200 the trap is back in state 0, and the player has still taken only one
			// hit in this cycle.
			Assert.Equal(0, spikes.CurrentState);
			Assert.Equal(2, MyPlayer.Life);

			Game.Frames(30);
			Assert.Equal(1, MyPlayer.Life);
		}

		[Fact]
		public void FireballPassesGatesBouncesWithItsTextureAndHurtsThePlayer()
		{
			Game.Start("1 1 1 1 1", "1 2 2 2 1", "1 2 32 2 1", "1 2 2 2 1", "1 1 1 1 1", "player 1 1", "kAI_Fireball 2 1 down");
			Enemy fireball = Game.Find(AITypes.kAI_Fireball);
			// Heading down, the fireball uses texture 45. After bouncing back up it uses 44.
			Assert.Equal(45, fireball.Texture);

			Game.Frames(61);
			Assert.True(fireball.Position.Y > 150f);
			Assert.Equal(-EnemySpeed, fireball.Velocity.Y);
			Assert.Equal(44, fireball.Texture);

			MyPlayer.Position = fireball.Position;
			Game.Frames(1);
			Assert.Equal(2, MyPlayer.Life);
			Assert.False(fireball.Alive);
		}

		[Fact]
		public void BladeBouncesSpinsAndWaitsASecondBetweenHits()
		{
			Game.StartRoom("kAI_Blade 2 2 right");
			Enemy blade = Game.Find(AITypes.kAI_Blade);
			Game.Frames(110);
			Assert.Equal(-EnemySpeed, blade.Velocity.X);
			// The blade reverses at the wall and spins at -500 degrees a second. Over 110 frames
			// that is -500 * 110 / 60, about -916.7 degrees.
			Assert.Equal(-500f * 110 * Game.Tick, blade.Rotation, 1);

			Game.StartRoom("kAI_Blade 1 1");
			Game.Frames(1);
			// A blade on the player's tile hurts on the first frame. It does not hurt again
			// through frame 60, but it has by frame 63.
			Assert.Equal(2, MyPlayer.Life);
			Game.Frames(59);
			Assert.Equal(2, MyPlayer.Life);
			Game.Frames(3);
			Assert.Equal(1, MyPlayer.Life);
		}

		[Theory]
		[InlineData(AITypes.kAI_Boulder1, 40, 3, 103, 102)]
		[InlineData(AITypes.kAI_Boulder2, 41, 4, 105, 104)]
		[InlineData(AITypes.kAI_Boulder3, 72, 5, 107, 106)]
		public void PushedBlockSlidesOntoItsPlateAndOpensItsGate(AITypes block, int plate, int gate, int open, int closed)
		{
			Game.Start("1 1 1 1 1 1 1 1", "1 2 42 42 " + plate + " 2 2 1", "1 2 2 2 2 2 2 1", "1 102 104 106 2 2 2 1", "1 1 1 1 1 1 1 1",
				"player 1 1", block + " 2 1");
			Enemy boulder = Game.Find(block);
			Assert.Equal(closed, Level.GetTile((int)Level.Gates[gate].X, (int)Level.Gates[gate].Y));

			// A push moves the block by the player's step this frame, and holds the player back.
			MyPlayer.Position.X = 65f;
			Game.Frames(1);
			MyPlayer.Position.X = 70f;
			Game.Frames(1);
			// The block starts at column 2, centre x 100. When the player steps from 65 to 70, the
			// block moves the same 5 units to 105, and the player is put back at 65.
			Assert.Equal(105f, boulder.Position.X);
			Assert.Equal(65f, MyPlayer.Position.X);

			bool slid = false;
			// Each loop pushes 5 units. At some point the block slides on by itself with sound 21
			// looping, and it settles near x 180, the centre of the plate in column 4.
			for (int i = 0; i < 40; i++)
			{
				MyPlayer.Position.X += 5f;
				Game.Frames(1);
				slid |= Sliding;
			}
			Assert.True(slid);
			Assert.True(soundPlayer[21].Loop);
			Assert.InRange(boulder.Position.X, 179f, 181f);
			Assert.Equal(open, Level.GetTile((int)Level.Gates[gate].X, (int)Level.Gates[gate].Y));
			Assert.False(Sliding);

			// Moving the player away and putting the block at x 140 heading left takes it off the
			// plate, and one frame later the gate tile is closed again.
			MyPlayer.Position = MyPlayer.PreviousPosition = new Vector2(60f, 140f);
			boulder.Position.X = 140f;
			boulder.Velocity.X = -1f;
			Game.Frames(1);
			Assert.Equal(closed, Level.GetTile((int)Level.Gates[gate].X, (int)Level.Gates[gate].Y));
		}

		[Fact]
		public void FarEnemiesSkipTheirUpdateAndPausedOnesHold()
		{
			Game.StartRoom("kAI_Snake 3 2", "kAI_Blade 5 3 left");
			Enemy snake = Game.Find(AITypes.kAI_Snake);
			Enemy blade = Game.Find(AITypes.kAI_Blade);
			snake.Velocity = new Vector2(EnemySpeed, 0f);
			snake.ChangeDirectionTime = 10f;
			Vector2 start = MyPlayer.Position;

			MyPlayer.Position = CameraPosition = new Vector2(3000f, 3000f);
			float bladeX = blade.Position.X;
			Game.Frames(3);
			// The snake is in column 3, at centre x 140. With the player and camera far away it
			// neither moves nor animates, but the blade keeps moving.
			Assert.Equal(140f, snake.Position.X);
			Assert.Equal(0f, snake.AnimationTime);
			Assert.True(blade.Position.X < bladeX);

			MyPlayer.Position = CameraPosition = start;
			PauseEnemiesTime = 1f;
			bladeX = blade.Position.X;
			Game.Frames(3);
			// While PauseEnemiesTime runs, neither enemy moves but the snake still animates. Three
			// frames count the pause down from 1 to 1 - 3/60 = 0.95.
			Assert.Equal(140f, snake.Position.X);
			Assert.Equal(bladeX, blade.Position.X);
			Assert.Equal(60f, snake.AnimationTime, 3);
			Assert.Equal(0.95f, PauseEnemiesTime, 4);
		}

		[Fact]
		public void DeadEnemyPlaysItsDeathFramesFadesAndLeaves()
		{
			Game.StartRoom("kAI_Snake 4 2");
			Enemy snake = Game.Find(AITypes.kAI_Snake);
			snake.Light = GlobalLights.CreateLight();
			snake.Life = 0f;

			Game.Frames(16);
			Assert.False(snake.Alive);
			// Once dead, the snake steps through death frames 8 and 9 while its alpha falls. At
			// alpha 0 it leaves the enemy list and its light is released.
			Assert.Equal(8, snake.Animation);
			Assert.Equal(0.75f, snake.alpha, 3);

			Game.Frames(15);
			Assert.Equal(9, snake.Animation);
			Assert.Equal(0.5f, snake.alpha, 3);
			Assert.Contains(snake, LocalEnemies.EnemyList);

			Game.Frames(32);
			Assert.Equal(0f, snake.alpha);
			Assert.DoesNotContain(snake, LocalEnemies.EnemyList);
			Assert.Equal(0, GlobalLights.GetNumLights());
		}

		[Fact]
		public void EnemyFiresAlongItsRotationWithItsVelocityAndWaitsToFireAgain()
		{
			Game.StartRoom("kAI_Snake 3 2");
			Enemy snake = Game.Find(AITypes.kAI_Snake);
			snake.Rotation = 90f;
			snake.Velocity = new Vector2(10f, 0f);
			CameraPosition = snake.Position;

			snake.Fire(-90f, 600f, 36, 0);
			Bullets.Draw();
			Assert.Equal(-90f, Textures[36].sprite.Degree);
			EnemySystem none = null;
			Bullets.Update(0.1f, ref none);
			Bullets.Draw();
			// With the camera on the snake, the bullet begins at screen 0. After 0.1 seconds it
			// has moved 600 * 0.1 = 60 plus the snake's 10 * 0.1 = 1, giving 61 on X, with Y
			// unchanged.
			Assert.Equal(61f, Textures[36].sprite.PositionX, 3);
			Assert.Equal(0f, Textures[36].sprite.PositionY, 3);

			snake.FireAtYou(400f, 0f, 0.1f, 36);
			// The first call leaves FireDelay at 0. The second sets it to 1.4. The third only
			// counts it down by its 0.5, to 0.9.
			Assert.Equal(0f, snake.FireDelay);
			snake.FireAtYou(100f, -100f, 0.1f, 36);
			Assert.Equal(1.4f, snake.FireDelay, 4);
			snake.FireAtYou(100f, -100f, 0.5f, 36);
			Assert.Equal(0.9f, snake.FireDelay, 4);
		}

		[Fact]
		public void EnemyExplodesIntoTwentyParticles()
		{
			Game.StartRoom("kAI_Snake 3 2");
			Game.Find(AITypes.kAI_Snake).Explode();
			Assert.Equal(20, Particles.GetNumParticles());
			Particles.Update(2f);
			Assert.Equal(0, Particles.GetNumParticles());
		}

		[Fact]
		public void EnemyDrawsItsFrameFromTheSheetRowByRow()
		{
			Game.StartRoom("kAI_Snake 3 2");
			Enemy snake = Game.Find(AITypes.kAI_Snake);
			snake.Animation = 7;

			LocalEnemies.Draw();

			// The snake is at x 140 and the camera at the player's x of 60, so the sprite draws at
			// 80.
			Assert.Equal(80f, snake.Sprite.PositionX);
			Assert.Equal(new float[] { -20f, -20f, 0f, 20f, -20f, 0f, 20f, 20f, 0f, -20f, 20f, 0f }, snake.Sprite.vertices.GetVertices(0));
			// Frame 7 on a sheet of 5 columns by 2 rows lies in row 1, column 2. That gives U from
			// 0.4 to 0.6 and V from 0.5 to 1.
			Assert.Equal(new float[] { 0.4f, 0.5f, 0.6f, 0.5f, 0.6f, 1f, 0.4f, 1f }, snake.Sprite.vertices.GetVertices(1).Select(v => (float)System.Math.Round(v, 4)));
		}
	}
}
