using System;
using System.Collections.Generic;
using System.IO;
using Sce.PlayStation.Core;

namespace DungeonBandit
{
	/// <summary>
	/// The tile map and what stands on it, read from a plain text file: rows of tile numbers, then
	/// "player x y" and a line for each enemy, "AIType x y [heading] [segments]". Tiles count from
	/// the top left; a heading is left, right, up or down, and a worm head gives its body's length.
	/// </summary>
	public class GameLevel
	{
		// Solid to everything: the plain wall 1, the breakable walls 4, 115 and 6 to 9, the spawner
		// 39 and the closed gates 102, 104 and 106. A tile outside the grid reads as a wall.
		static readonly byte[] Walls = { 1, 4, 6, 7, 8, 9, 39, 102, 104, 106, 115 };
		// Solid to enemies alone; blades and fireballs still pass them.
		static readonly byte[] EnemyWalls = { 32, 33, 35 };
		// The heading codes 0 to 3 that the worm's trail and the enemies' turns use.
		static readonly string[] Headings = { "left", "right", "up", "down" };
		static readonly Vector2[] HeadingVectors = { new Vector2(-1f, 0f), new Vector2(1f, 0f), new Vector2(0f, -1f), new Vector2(0f, 1f) };
		// The texture of each AI type; a fireball's is picked by its heading instead.
		static readonly int[] EnemyTextures = { 0, 40, 41, 59, 58, 42, 44, 43, 48, 50, 51, 52 };
		static readonly int[] FireballTextures = { 46, 47, 44, 45 };
		
		byte[][] Tiles;
		// Gates 3, 4 and 5, opened by puzzle blocks 50, 51 and 52.
		public Vector2[] Gates = new Vector2[6];
		public List<Vector2> Spawners = new List<Vector2>();
		
		public GameLevel(string fileName)
		{
			List<byte[]> rows = new List<byte[]>();
			List<string[]> things = new List<string[]>();
			foreach (string line in File.ReadAllLines(fileName))
			{
				string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				if (char.IsDigit(words[0][0]))
					rows.Add(Array.ConvertAll(words, byte.Parse));
				else
					things.Add(words);
			}
			Tiles = rows.ToArray();
			
			for (int y = 0; y < Tiles.Length; y++)
			{
				for (int x = 0; x < Tiles[y].Length; x++)
				{
					// 102 or 103 is gate 3, 104 or 105 gate 4, 106 or 107 gate 5.
					if (Tiles[y][x] >= 102 && Tiles[y][x] <= 107)
						Gates[3 + (Tiles[y][x] - 102) / 2] = new Vector2(x, y);
				}
			}
			AdjustSpawners();
			
			foreach (string[] words in things)
			{
				Vector2 position = new Vector2(int.Parse(words[1]) * DungeonBanditGame.TILESIZE + DungeonBanditGame.TILESIZE / 2,
				                               int.Parse(words[2]) * DungeonBanditGame.TILESIZE + DungeonBanditGame.TILESIZE / 2);
				if (words[0] == "player")
				{
					DungeonBanditGame.MyPlayer = new Player();
					DungeonBanditGame.MyPlayer.Position = position;
					DungeonBanditGame.MyPlayer.PreviousPosition = position;
				}
				else
					CreateEnemy(words, position);
			}
		}
		
		void CreateEnemy(string[] words, Vector2 position)
		{
			DungeonBanditGame.AITypes type = Enum.Parse<DungeonBanditGame.AITypes>(words[0]);
			int heading = words.Length > 3 ? Array.IndexOf(Headings, words[3]) : -1;
			Vector2 velocity = new Vector2(0f, 0f);
			int texture = EnemyTextures[(int)type];
			if (heading >= 0)
			{
				// A worm head steps 10 pixels a frame; the others move by EnemySpeed a tick.
				float speed = type == DungeonBanditGame.AITypes.kAI_WormHead ? 10f : DungeonBanditGame.EnemySpeed;
				velocity = new Vector2(HeadingVectors[heading].X * speed, HeadingVectors[heading].Y * speed);
				if (type == DungeonBanditGame.AITypes.kAI_Fireball)
					texture = FireballTextures[heading];
			}
			
			Enemy e = NewEnemy(type, position, velocity, texture);
			if (type == DungeonBanditGame.AITypes.kAI_WormHead)
			{
				for (int i = 0; i < 64; i++)
				{
					e.WormPosition[i] = position;
					e.WormDirection[i] = heading;
				}
				Enemy last = e;
				int segments = int.Parse(words[4]);
				for (int segment = 1; segment <= segments; segment++)
				{
					Enemy body = NewEnemy(DungeonBanditGame.AITypes.kAI_WormBody, position, velocity, EnemyTextures[(int)DungeonBanditGame.AITypes.kAI_WormBody]);
					body.HeadEnemy = e;
					body.WormSegment = segment;
					last.NextEnemy = body;
					last = body;
				}
			}
		}
		
		static Enemy NewEnemy(DungeonBanditGame.AITypes type, Vector2 position, Vector2 velocity, int texture)
		{
			bool boulder = type >= DungeonBanditGame.AITypes.kAI_Boulder;
			bool trap = type == DungeonBanditGame.AITypes.kAI_SpikeTrap || type == DungeonBanditGame.AITypes.kAI_Fireball
				|| type == DungeonBanditGame.AITypes.kAI_Blade;
			
			Enemy e = new Enemy();
			e.AIType = type;
			e.Position = position;
			e.Velocity = velocity;
			// A boulder's radius lets it stop flush against the next tile. Shots stop at it and its
			// Life outlasts them; splash damage passes it by.
			e.Radius = boulder ? 19 : 15;
			e.Life = boulder ? 1000f : 10f;
			e.Alive = true;
			e.CanHitBullets = !trap;
			e.CanPause = !boulder;
			e.DieSound = 30;
			e.SetTexture(texture);
			
			DungeonBanditGame.LocalEnemies.AddItem(e);
			if (boulder) DungeonBanditGame.BoulderEnemies.AddItem(e);
			return e;
		}
		
		public byte GetTile(int x, int y)
		{
			if (y < 0 || y >= Tiles.Length || x < 0 || x >= Tiles[y].Length)
				return 1;
			return Tiles[y][x];
		}
		
		public void SetTile(int x, int y, byte tile)
		{
			Tiles[y][x] = tile;
		}
		
		public bool GetSolid(byte tile, Vector2 velocity, int borderX, int borderY)
		{
			return Array.IndexOf(Walls, tile) >= 0;
		}
		
		public bool GetSolidBullet(byte tile, Vector2 velocity, int borderX, int borderY)
		{
			return GetSolid(tile, velocity, borderX, borderY);
		}
		
		public bool GetSolidEnemy(byte tile, Vector2 velocity)
		{
			return GetSolid(tile, velocity, 0, 0) || Array.IndexOf(EnemyWalls, tile) >= 0;
		}
		
		/// <summary>
		/// Rebuilds the list of spawner tiles (39), so a spawner that a shot turned into 38 leaves it.
		/// </summary>
		public void AdjustSpawners()
		{
			Spawners.Clear();
			for (int y = 0; y < Tiles.Length; y++)
			{
				for (int x = 0; x < Tiles[y].Length; x++)
				{
					if (Tiles[y][x] == 39)
						Spawners.Add(new Vector2(x, y));
				}
			}
		}
	}
}
