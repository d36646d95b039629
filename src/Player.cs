using Sce.PlayStation.Core;

namespace DungeonBandit
{
	public class Player
	{
		public Vector2 Position;
		// Where the player stood last frame; a boulder is pushed by Position - PreviousPosition.
		public Vector2 PreviousPosition;
		public int Radius = 20;
		public int Life = 3;
		public int[] Ammo = new int[7];
		public int[] LevelVariations = new int[1];
		
		public void Hurt()
		{
			Life--;
		}
	}
}
