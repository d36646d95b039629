using System.Collections.Generic;

namespace DungeonBandit
{
	public class EnemySystem
	{
		public LinkedList<Enemy> EnemyList;
		LinkedList<Enemy> EnemiesToRemove;
		
		public EnemySystem()
		{
			EnemyList = new LinkedList<Enemy>();
			EnemiesToRemove = new LinkedList<Enemy>();
		}
		
		public void AddItem(Enemy e)
		{
			EnemyList.AddLast(e);
		}
		
		public void DeleteItem(Enemy e)
		{
			EnemiesToRemove.AddLast(e);
		}
		
		public void Update(float ticks)
		{
			for(LinkedListNode<Enemy> enode = EnemyList.First; enode != null; enode = enode.Next)
			{
				Enemy e = enode.Value;
				
				e.Move(ticks);
				
				if (e.Alive && e.Life <= 0f)
				{
					// The death animation (frames 5 to 9) starts from its first frame.
					e.Alive = false;
					e.AnimationTime = 0;
					DungeonBanditGame.StartEffect(e.DieSound);
					
					// A worm cut in two: the segment in front becomes the old worm's last, and the
					// segment behind leads the rest as a new worm.
					if (e.HeadEnemy != null)
					{
						Enemy front = e.HeadEnemy;
						while (front.NextEnemy != e)
							front = front.NextEnemy;
						front.NextEnemy = null;
					}
					if (e.NextEnemy != null)
						e.NextEnemy.RelinkWormHead();
					e.NextEnemy = null;
				}
				else if (!e.Alive && e.DeadTime >= 1f)
				{
					if (e.Light != null) DungeonBanditGame.GlobalLights.DeleteItem(e.Light);
					DeleteItem(e);
				}
			}
			
			// Removal is deferred to here so the walk above never edits EnemyList while walking it.
			for(LinkedListNode<Enemy> enode = EnemiesToRemove.First; enode != null; enode = enode.Next)
			{
				EnemyList.Remove(enode.Value);
			}
			EnemiesToRemove.Clear();
		}
		
		public void Draw()
		{
			for(LinkedListNode<Enemy> enode = EnemyList.First; enode != null; enode = enode.Next)
			{
				enode.Value.Draw();
			}
		}
	}
}
