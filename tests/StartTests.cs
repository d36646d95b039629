/*
 * Loads the shipped level1 file and checks that it has every AI type except the enum's first, and
 * four boulders. It also checks that the camera starts on the player.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static DungeonBandit.DungeonBanditGame;

namespace DungeonBandit.Tests
{
	public class StartTests
	{
		[Fact]
		public void ShippedLevelStartsWithEveryEnemyAndRunsFrames()
		{
			Game.Start(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Application", "levels", "level1.txt")));

			foreach (AITypes type in Enum.GetValues<AITypes>().Skip(1))
				Assert.Contains(LocalEnemies.EnemyList, e => e.AIType == type);
			Assert.Equal(4, BoulderEnemies.EnemyList.Count);
			Assert.Equal(MyPlayer.Position, CameraPosition);

			Enemy worm = Game.Find(AITypes.kAI_WormHead);
			float x = worm.Position.X;
			for (int i = 0; i < 3; i++)
			{
				Update();
				Render();
			}
			// Three Update and Render passes move the worm head 10 units each.
			Assert.Equal(x + 30f, worm.Position.X);
		}
	}
}
