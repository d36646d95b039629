/*
 * Checks BulletSystem by shooting bullets into a small walled room and stepping frames. Each
 * bullet type is checked for how it moves, bounces, fades, breaks walls, hits enemies and
 * splashes. The final test checks the solidity tables. Shots start near the room's right wall,
 * whose inner face is at x = 280.
 */
using System.Linq;
using Sce.PlayStation.Core;
using Xunit;
using static DungeonBandit.DungeonBanditGame;

namespace DungeonBandit.Tests
{
	public class BulletTests
	{
		// The room with a tile of its own on its right wall's inside, at (6, 1).
		static void StartRoomWith(byte tile, params string[] enemies)
		{
			// Row 1 of the room is eight tiles wide, so the chosen tile sits at (6,1) and covers x
			// 240 to 280.
			string[] lines = Game.Room.Concat(enemies).ToArray();
			lines[1] = "1 2 2 2 2 2 " + tile + " 1";
			Game.Start(lines);
		}

		static Bullet Shoot(int type, float x, float y, float vx, float vy, float life)
		{
			// Texture slot 36 is the explosion sheet. A Power of 3 takes a 10-Life enemy down to
			// 7.
			Bullet b = Bullets.CreateBullet(36, new Vector2(x, y), new Vector2(vx, vy));
			b.BulletType = type;
			b.Life = life;
			b.Power = 3f;
			return b;
		}

		[Fact]
		public void SpritesAndBulletsDrawRelativeToTheCameraWithinRange()
		{
			// The camera ends at (60,60), so a bullet at (160,110) draws at (100,50).
			Game.StartRoom();
			SampleSprite sprite = Textures[36].sprite;

			Bullet b = Shoot(0, 160f, 110f, 0f, 0f, 1f);
			b.Alpha = 0.5f;
			b.Scale = 2f;
			b.Rotation = 30f;
			Bullets.Draw();
			Assert.Equal(new float[] { 100f, 50f, 0.5f, 2f, 30f }, new float[] { sprite.PositionX, sprite.PositionY, sprite.a, sprite.ScaleX, sprite.Degree });
			// Lit follows Alpha: it is true at 0.5 and false again at 1.
			Assert.True(sprite.Lit);

			b.Alpha = 1f;
			Bullets.Draw();
			Assert.False(sprite.Lit);

			// 1001 pixels beyond the camera, nothing is drawn, so the -1 marker is left untouched.
			b.Position.X = CameraPosition.X + 1001f;
			sprite.PositionX = -1f;
			Bullets.Draw();
			Assert.Equal(-1f, sprite.PositionX);

			Sprite plain = new Sprite { Position = new Vector2(60f, 1059f), Texture = 36 };
			plain.Draw();
			// 1059 - 60 = 999 still draws, while 1061 gives 1001 and leaves the sprite's last
			// position in place.
			Assert.Equal(999f, sprite.PositionY);
			Assert.Equal(1f, sprite.ScaleX);
			plain.Position.Y = 1061f;
			plain.Draw();
			Assert.Equal(999f, sprite.PositionY);
		}

		[Fact]
		public void Type1SpinsBouncesOffWallsAndSlows()
		{
			Game.StartRoom();
			// Moving 10 pixels a frame from 270 takes this shot into the wall at 280.
			Bullet b = Shoot(1, 270f, 60f, 600f, 60f, 10f);

			Game.Frames(1);

			// After the bounce, X stays at 270 and Y moves 60/60 = 1. Both velocity parts reverse
			// or carry on at 0.99 of their size: -600 becomes -594 and 60 becomes 59.4.
			Assert.Equal(270f, b.Position.X, 3);
			Assert.Equal(61f, b.Position.Y, 3);
			Assert.Equal(-594f, b.Velocity.X, 3);
			Assert.Equal(59.4f, b.Velocity.Y, 3);
			Assert.Equal(165f, b.Rotation, 3);
		}

		[Fact]
		public void Type2GrowsFadesBelowHalfLifeAndStopsAtWalls()
		{
			Game.StartRoom();
			Bullet fading = Shoot(2, 270f, 60f, 600f, 0f, 0.25f);
			Bullet fresh = Shoot(2, 100f, 100f, 0f, 0f, 1f);

			Game.Frames(1);

			// Scale grows 0.7 each second. The shot with 0.25 s of life is already faded, while
			// the 1 s shot keeps full alpha.
			Assert.Equal(1f + Game.Tick * 0.7f, fading.Scale, 5);
			Assert.Equal(128f / 255f, fading.Alpha, 5);
			Assert.Equal(1f, fresh.Alpha);
			Assert.Equal(270f, fading.Position.X, 3);
			// A type 2 shot that meets a wall stops in place and stays alive.
			Assert.Equal(0f, fading.Velocity.X);
			Assert.Equal(2, Bullets.GetNumBullets());
		}

		[Theory]
		[InlineData(4, 2)]
		[InlineData(7, 3)]
		public void RocketSmokesAndExplodesAtAWallBreakingIt(byte wall, byte broken)
		{
			StartRoomWith(wall);
			// At 10 pixels a frame from 225, the first frame leaves one smoke particle behind. The
			// second frame reaches the wall tile, turning 4 into 2 or 7 into 3 and leaving the
			// explosion's light.
			Shoot(3, 225f, 60f, 600f, 0f, 10f);

			Game.Frames(1);
			Assert.Equal(1, Particles.GetNumParticles());
			Assert.Equal(1, Bullets.GetNumBullets());

			Game.Frames(1);
			Assert.Equal(broken, Level.GetTile(6, 1));
			Assert.Equal(0, Bullets.GetNumBullets());
			Assert.Equal(1, GlobalLights.GetNumLights());
		}

		[Fact]
		public void Types4And5SpinBounceAndPassThroughEnemies()
		{
			// Both enemies stand at tile (3,2), whose centre (140,100) is where the first shot
			// sits.
			StartRoomWith(2, "kAI_Snake 3 2", "kAI_Spider 3 2");
			Bullet through = Shoot(4, 140f, 100f, 0f, 0f, 10f);
			Bullet bouncing = Shoot(5, 270f, 60f, 600f, 0f, 10f);

			Game.Frames(1);

			// Each enemy loses 3 Life, yet both shots survive.
			Assert.All(LocalEnemies.EnemyList, e => Assert.Equal(7f, e.Life));
			Assert.Equal(2, Bullets.GetNumBullets());
			Assert.Equal(20f, through.Rotation, 3);
			// Unlike type 1, this shot bounces at its full speed of 600.
			Assert.Equal(-600f, bouncing.Velocity.X);
			Assert.Equal(270f, bouncing.Position.X, 3);
		}

		[Fact]
		public void DyingType5GivesAmmoSlot6BackOnlyWhenEmpty()
		{
			Game.StartRoom();
			// A Life of 0 ends the shot within the frame. The slot 6 ammo goes from 0 to 1 but
			// stays at 3 when some is left.
			Shoot(5, 100f, 100f, 0f, 0f, 0f);
			Game.Frames(1);
			Assert.Equal(1, MyPlayer.Ammo[6]);

			MyPlayer.Ammo[6] = 3;
			Shoot(5, 100f, 100f, 0f, 0f, 0f);
			Game.Frames(1);
			Assert.Equal(3, MyPlayer.Ammo[6]);
		}

		[Fact]
		public void DefaultShotDiesAtAWallBreakingIt()
		{
			StartRoomWith(115);
			Shoot(0, 265f, 60f, 600f, 0f, 10f);

			Game.Frames(1);

			// Breakable wall 115 becomes floor 2 with no particle left behind.
			Assert.Equal(2, Level.GetTile(6, 1));
			Assert.Equal(0, Bullets.GetNumBullets());
			Assert.Equal(0, Particles.GetNumParticles());
		}

		[Fact]
		public void ShotSpawnerBecomesFloorBelowDifficulty5()
		{
			StartRoomWith(39);
			Assert.Single(Level.Spawners);
			Shoot(0, 265f, 60f, 600f, 0f, 10f);
			Game.Frames(1);
			Assert.Equal(38, Level.GetTile(6, 1));
			Assert.Empty(Level.Spawners);

			StartRoomWith(39);
			// At difficulty 5 the spawner survives the hit, but the shot still ends.
			DifficultyLevel = 5;
			Shoot(0, 265f, 60f, 600f, 0f, 10f);
			Game.Frames(1);
			Assert.Equal(39, Level.GetTile(6, 1));
			Assert.Single(Level.Spawners);
			Assert.Equal(0, Bullets.GetNumBullets());
		}

		[Fact]
		public void ShotHittingAnEnemyTakesItsPowerAndEnds()
		{
			Game.StartRoom("kAI_Snake 3 2");
			Shoot(0, 140f, 100f, 0f, 0f, 1f);

			Game.Frames(1);

			Assert.Equal(7f, Game.Find(AITypes.kAI_Snake).Life);
			Assert.Equal(0, Bullets.GetNumBullets());
		}

		[Fact]
		public void DyingShotExplodesWithSplashAndReleasesItsLight()
		{
			Game.StartRoom("kAI_Snake 4 2");
			// The snake's centre (180,100) is about 57 pixels from the shot, and the splash kills
			// it.
			Bullet b = Shoot(1, 140f, 60f, 0f, 0f, 0.001f);
			b.Light = GlobalLights.CreateLight();

			Game.Frames(1);

			Assert.Equal(0, Bullets.GetNumBullets());
			Assert.Equal(1, Particles.GetNumParticles());
			// The shot's own light is released. The one light that remains belongs to the
			// explosion.
			Assert.DoesNotContain(b.Light, GlobalLights.LightList);
			Assert.Equal(1, GlobalLights.GetNumLights());
			Assert.False(Game.Find(AITypes.kAI_Snake).Alive);

			Shoot(0, 100f, 100f, 0f, 0f, 1f).Light = GlobalLights.CreateLight();
			Shoot(2, 100f, 100f, 0f, 0f, 1f);
			// Clearing all bullets also releases the first shot's light, so only the explosion's
			// light is left.
			Bullets.RemoveAllBullets();
			GlobalLights.Update(0f);
			Assert.Equal(0, Bullets.GetNumBullets());
			Assert.Equal(1, GlobalLights.GetNumLights());
		}

		[Fact]
		public void SplashHurtsHittableEnemiesNearbyButBouldersAndBreaksTiles()
		{
			Game.Start("1 1 1 1 1 1 1 1", "1 2 2 2 2 2 2 1", "1 2 4 8 39 2 2 1", "1 2 2 2 2 2 2 1", "1 1 1 1 1 1 1 1",
				"player 1 1", "kAI_Snake 4 1", "kAI_Spider 6 2", "kAI_Blade 3 3", "kAI_Boulder 2 3");

			// The splash centre (140,100) is tile (3,2). The snake at (180,60) loses 100 Life. The
			// spider 120 pixels away, the blade 40 pixels away and the boulder all keep theirs.
			Bullets.CheckSplashDamage(new Vector2(140f, 100f));

			Assert.Equal(-90f, Game.Find(AITypes.kAI_Snake).Life);
			Assert.Equal(10f, Game.Find(AITypes.kAI_Spider).Life);
			Assert.Equal(10f, Game.Find(AITypes.kAI_Blade).Life);
			Assert.Equal(1000f, Game.Find(AITypes.kAI_Boulder).Life);
			// Walls 4 and 8 become 2 and 3, and spawner 39 becomes 38.
			Assert.Equal(new byte[] { 2, 3, 38 }, new byte[] { Level.GetTile(2, 2), Level.GetTile(3, 2), Level.GetTile(4, 2) });
			Assert.Empty(Level.Spawners);
		}

		[Fact]
		public void TilesAreSolidByTheTable()
		{
			Game.StartRoom();
			Vector2 v = new Vector2(0f, 0f);
			foreach (byte t in new byte[] { 1, 4, 6, 7, 8, 9, 39, 102, 104, 106, 115 })
				Assert.True(Level.GetSolid(t, v, 0, 0) && Level.GetSolidBullet(t, v, 0, 0) && Level.GetSolidEnemy(t, v), "tile " + t);
			foreach (byte t in new byte[] { 32, 33, 35 })
				Assert.True(!Level.GetSolid(t, v, 0, 0) && !Level.GetSolidBullet(t, v, 0, 0) && Level.GetSolidEnemy(t, v), "tile " + t);
			foreach (byte t in new byte[] { 2, 3, 38, 40, 41, 42, 72, 103, 105, 107 })
				Assert.False(Level.GetSolid(t, v, 0, 0) || Level.GetSolidBullet(t, v, 0, 0) || Level.GetSolidEnemy(t, v), "tile " + t);
			// Both x = -1 and x = 8 lie off the eight-tile row, so each reads as wall 1.
			Assert.Equal(1, Level.GetTile(-1, 1));
			Assert.Equal(1, Level.GetTile(8, 1));
		}
	}
}
