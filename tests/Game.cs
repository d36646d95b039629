using System;
using System.IO;
using System.Linq;
using DungeonBandit;
using Xunit;

// The game's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DungeonBandit.Tests
{
	/// <summary>
	/// Starts the game on a level of a test's own and drives its frames.
	/// </summary>
	static class Game
	{
		public const float Tick = 1f / 60f;

		/// <summary>
		/// A room of floor (2) walled in by 1, with the player in its top left corner.
		/// </summary>
		public static readonly string[] Room =
		{
			"1 1 1 1 1 1 1 1",
			"1 2 2 2 2 2 2 1",
			"1 2 2 2 2 2 2 1",
			"1 2 2 2 2 2 2 1",
			"1 1 1 1 1 1 1 1",
			"player 1 1",
		};

		public static void Start(params string[] lines)
		{
			string file = Path.Combine(Path.GetTempPath(), "dungeonbandit-test-level.txt");
			File.WriteAllLines(file, lines);
			DungeonBanditGame.DifficultyLevel = 0;
			DungeonBanditGame.PauseEnemiesTime = 0f;
			DungeonBanditGame.randNum = new Random(1);
			DungeonBanditGame.Initialize(file);
		}

		/// <summary>
		/// The room, with the given enemy lines.
		/// </summary>
		public static void StartRoom(params string[] enemies)
		{
			Start(Room.Concat(enemies).ToArray());
		}

		public static Enemy Find(DungeonBanditGame.AITypes type)
		{
			return DungeonBanditGame.LocalEnemies.EnemyList.First(e => e.AIType == type);
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				DungeonBanditGame.Update();
		}
	}
}
