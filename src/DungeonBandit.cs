/*
 * Runs the game as one static hub whose fields hold the shared systems, the level, the player and
 * the sound players. Main loads a level file and then loops forever, running events, Update and
 * Render. Initialize must come first: it fills the texture and sound slots and builds the systems
 * before GameLevel creates enemies into them and sets MyPlayer. Each Update advances everything by
 * a fixed 1/60 s in a set order.
 */
using System;
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;

namespace DungeonBandit
{
	public class DungeonBanditGame
	{
		// A tile is 40 pixels square.
		public const int TILESIZE = 40;
		
		/// <summary>
		/// The order is load-bearing: GameLevel indexes its texture table by (int)type, treats
		/// every type from kAI_Boulder on as a boulder, and FireDelayAI holds one entry for each of
		/// these twelve values.
		/// </summary>
		public enum AITypes { kAI_None, kAI_Snake, kAI_Spider, kAI_WormHead, kAI_WormBody, kAI_SpikeTrap, kAI_Fireball, kAI_Blade, kAI_Boulder, kAI_Boulder1, kAI_Boulder2, kAI_Boulder3 }
		public enum BulletOwner { kPlayer, kEnemy }
		
		/// <summary>
		/// Created by Initialize, so calling Render first would throw.
		/// </summary>
		static GraphicsContext graphics;
		
		/// <summary>
		/// Follows the player. With the player at tile (1,1), the camera sits at 1 * 40 + 20 = 60
		/// on each axis.
		/// </summary>
		public static Vector2 CameraPosition;
		/// <summary>
		/// Indexed by fixed slot numbers that enemies and particles name directly; any slot
		/// Initialize skips stays null.
		/// </summary>
		public static GameTexture[] Textures;
		public static ParticleSystem Particles;
		public static LightSystem GlobalLights;
		public static BulletSystem Bullets;
		public static EnemySystem LocalEnemies;
		/// <summary>
		/// GameLevel adds each boulder here and to LocalEnemies, so a boulder is in both lists.
		/// </summary>
		public static EnemySystem BoulderEnemies;
		public static Player MyPlayer;
		public static GameLevel Level;
		public static Random randNum = new Random();
		
		public static int DifficultyLevel = 0;
		public static int CurrentLevel = 0;
		public static float PauseEnemiesTime = 0f;
		public static float EnemySpeed = 100f;
		public static float DifficultyMultiplier = 1f;
		// Seconds between shots, by AI type.
		public static float[] FireDelayAI = { 0f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f };
		// Seconds a shot lives, by owner.
		public static float[] BulletLife = { 1f, 1f };
		// Set by a boulder that slid this frame, cleared by Update; Sliding while its sound loops.
		public static bool BoulderIsSliding = false;
		public static bool Sliding = false;
		/// <summary>
		/// Indexed by effect number. Only the slots Initialize fills hold a player, so StartEffect
		/// on any other number throws.
		/// </summary>
		public static SoundPlayer[] soundPlayer;
		
		public static void Main(string[] args)
		{
			// With no argument, the first level is read from the Application folder beside the
			// program.
			Initialize(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Application", "levels", "level1.txt"));
			
			// The loop has no exit; only an exception ends it.
			while (true)
			{
				SystemEvents.CheckEvents();
				Update();
				Render();
			}
		}
		
		/// <summary>
		/// The order matters. GameLevel's enemies are added to LocalEnemies and given textures, so
		/// both must exist before the level is read. The camera needs MyPlayer, which only a
		/// "player" line sets; without one, MyPlayer keeps its earlier value, which is null on the
		/// first run.
		/// </summary>
		public static void Initialize(string levelFile)
		{
			graphics = new GraphicsContext();
			graphics.SetClearColor(0f, 0f, 0f, 1f);
			
			// Particle sheets, whose animation ends the particle at MaxAnimation (0 for none).
			Textures = new GameTexture[60];
			// Arguments are tile width, tile height, columns, rows and MaxAnimation. An explosion
			// is a 5 by 4 sheet whose particle ends after frame 19.
			Textures[36] = new GameTexture("/Application/textures/explosion.png", 32, 32, 5, 4, 19f);
			Textures[37] = new GameTexture("/Application/textures/smoke.png", 32, 32, 4, 4, 15f);
			Textures[38] = new GameTexture("/Application/textures/splatter.png", 32, 32, 1, 1, 0f);
			// Enemy sheets: 40-pixel tiles, frames 0 to 4 alive and 5 to 9 dying.
			Textures[40] = new GameTexture("/Application/textures/snake.png", 40, 40, 5, 2, 0f);
			Textures[41] = new GameTexture("/Application/textures/spider.png", 40, 40, 5, 2, 0f);
			Textures[42] = new GameTexture("/Application/textures/spikes.png", 40, 40, 5, 2, 0f);
			Textures[43] = new GameTexture("/Application/textures/blade.png", 40, 40, 5, 2, 0f);
			Textures[44] = new GameTexture("/Application/textures/fireball_up.png", 40, 40, 5, 2, 0f);
			Textures[45] = new GameTexture("/Application/textures/fireball_down.png", 40, 40, 5, 2, 0f);
			Textures[46] = new GameTexture("/Application/textures/fireball_left.png", 40, 40, 5, 2, 0f);
			Textures[47] = new GameTexture("/Application/textures/fireball_right.png", 40, 40, 5, 2, 0f);
			Textures[48] = new GameTexture("/Application/textures/boulder.png", 40, 40, 5, 2, 0f);
			Textures[50] = new GameTexture("/Application/textures/block1.png", 40, 40, 5, 2, 0f);
			Textures[51] = new GameTexture("/Application/textures/block2.png", 40, 40, 5, 2, 0f);
			Textures[52] = new GameTexture("/Application/textures/block3.png", 40, 40, 5, 2, 0f);
			Textures[58] = new GameTexture("/Application/textures/worm_body.png", 40, 40, 5, 2, 0f);
			Textures[59] = new GameTexture("/Application/textures/worm_head.png", 40, 40, 5, 2, 0f);
			
			// The effects that the game starts; 30 is the enemies' DieSound.
			soundPlayer = new SoundPlayer[35];
			// Each listed effect gets its own player, so one sound can be stopped without stopping
			// the others.
			foreach (int effect in new int[] { 0, 8, 21, 23, 26, 28, 29, 30, 34 })
				soundPlayer[effect] = new Sound("/Application/sounds/effect" + effect + ".wav").CreatePlayer();
			
			Particles = new ParticleSystem();
			GlobalLights = new LightSystem();
			Bullets = new BulletSystem();
			LocalEnemies = new EnemySystem();
			BoulderEnemies = new EnemySystem();
			// The level places the player and the enemies.
			Level = new GameLevel(levelFile);
			CameraPosition = MyPlayer.Position;
		}
		
		/// <summary>
		/// One frame: the device runs at 60 frames a second.
		/// </summary>
		public static void Update()
		{
			// The step is fixed, so the game's time does not follow real time if a frame runs
			// late.
			float ticks = 1f / 60f;
			
			if (PauseEnemiesTime > 0f) PauseEnemiesTime -= ticks;
			
			// Bullets run before enemies. A hit that takes an enemy's Life to zero is then seen by
			// EnemySystem.Update in the same frame.
			Bullets.Update(ticks, ref LocalEnemies);
			LocalEnemies.Update(ticks);
			Particles.Update(ticks);
			GlobalLights.Update(ticks);
			
			// A sliding boulder sets the flag while LocalEnemies moves. The first frame in which
			// none sets it stops the looping sound 21. Clearing it afterwards means each frame
			// must set it again.
			if (!BoulderIsSliding)
			{
				soundPlayer[21].Stop();
				Sliding = false;
			}
			BoulderIsSliding = false;
			
			CameraPosition = MyPlayer.Position;
			// Runs after all movement, so Position - PreviousPosition next frame is exactly the
			// player's move during that frame.
			MyPlayer.PreviousPosition = MyPlayer.Position;
		}
		
		public static void Render()
		{
			graphics.Clear();
			// Later draws land on top, so particles cover enemies and enemies cover bullets.
			Bullets.Draw();
			LocalEnemies.Draw();
			Particles.Draw();
			graphics.SwapBuffers();
		}
		
		public static void StartEffect(int n)
		{
			soundPlayer[n].Play();
		}
		
		/// <summary>
		/// A splatter that lies for ten seconds, fading over its last five (ParticleType 1).
		/// </summary>
		public static void CreateSplatter(Vector2 position)
		{
			Particle p = Particles.CreateParticle(38, position, new Vector2(0f, 0f));
			p.Life = 10f;
			p.Scale = 1f;
			// A random whole number from 0 to 359.
			p.Rotation = randNum.Next(360);
			p.ParticleType = 1;
		}
		
		/// <summary>
		/// For example, 180 gives π and 90 gives about 1.5708.
		/// </summary>
		public static float DegreeToRadian(float degrees)
		{
			return (float)(degrees * Math.PI / 180.0);
		}
	}
}
