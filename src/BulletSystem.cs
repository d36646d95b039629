/*
 * Keeps all live shots in one list and advances each one per frame according to its BulletType: it
 * moves the shot, bounces or stops it against level tiles, applies hits to enemies, and on death
 * runs its end effects and queues it for removal. Shots leave BulletList only when either Update
 * overload flushes the BulletsToRemove queue, so DeleteItem is safe to call while a list is being
 * walked. Tile reads and edits, sound effects, lights, particles and the enemy list for splash
 * damage are all reached through static members of DungeonBanditGame, which must be set up before
 * Update runs.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using SampleLib;

namespace DungeonBandit
{
	public class BulletSystem
	{
		/// <summary>
		/// Live shots, in creation order; Update and Draw both walk this list front to back.
		/// </summary>
		LinkedList<Bullet> BulletList;
		/// <summary>
		/// Shots waiting to leave BulletList; it is emptied at the end of every Update call,
		/// whichever overload runs.
		/// </summary>
		LinkedList<Bullet> BulletsToRemove;
		
		public BulletSystem()
		{
			BulletList = new LinkedList<Bullet>();
			BulletsToRemove = new LinkedList<Bullet>();
		}
		
		/// <summary>
		/// Sets only texture, position, velocity, full alpha and unit scale; the caller sets
		/// BulletType, Life, Power and Light on the returned shot, which is already in the live
		/// list.
		/// </summary>
		public Bullet CreateBullet(int texture, Vector2 position, Vector2 velocity)
		{
			Bullet b = new Bullet();
			b.Texture = texture;
			b.Position = position;
			b.Velocity = velocity;
			b.Alpha = 1.0f;
			b.Scale = 1.0f;
			AddItem(b);
			return b;
		}
		
		public void AddItem(Bullet b)
		{
			BulletList.AddLast(b);
		}
		
		/// <summary>
		/// Only queues the shot and leaves its Light alone, so callers delete the light themselves,
		/// as Update and RemoveAllBullets do.
		/// </summary>
		public void DeleteItem(Bullet b)
		{
			BulletsToRemove.AddLast(b);
		}
		
		/// <summary>
		/// Shots queued by DeleteItem still count here until the next Update flushes them.
		/// </summary>
		public int GetNumBullets()
		{
			return BulletList.Count;
		}
		
		/// <summary>
		/// Queues every shot and its light, and then removes the shots at once using the
		/// deletion-only Update overload.
		/// </summary>
		public void RemoveAllBullets()
		{
			for(LinkedListNode<Bullet> bnode = BulletList.First; bnode != null; bnode = bnode.Next)
			{
				Bullet b = bnode.Value;
				if (b.Light != null) DungeonBanditGame.GlobalLights.DeleteItem(b.Light);
				DeleteItem(b);
			}
			// The tick value is ignored; this call only flushes the queue just filled.
			Update(1.0f);
		}
		
		/// <summary>
		/// For each shot, runs the movement branch for its type, then enemy hits, then Life
		/// countdown and death handling, and finally flushes the removal queue; es may be null,
		/// which skips enemy hits.
		/// </summary>
		public void Update(float ticks, ref EnemySystem es)
		{
			byte tile;
			for(LinkedListNode<Bullet> bnode = BulletList.First; bnode != null; bnode = bnode.Next)
			{
				Bullet b = bnode.Value;
				
				if (b.BulletType == 1) 
				{
					// This spin is added once per call and does not scale with ticks, so faster
					// shots spin faster.
					b.Rotation += (Math.Abs(b.Velocity.X) + Math.Abs(b.Velocity.Y)) * 0.25f;
					
					// X and Y are moved and tested one at a time, so a wall hit on one axis undoes
					// and reflects only that axis, and the shot bounces along the wall instead of
					// stopping.
					b.Position.X += b.Velocity.X * ticks;
					// The cast binds before the division, so X is truncated to an integer first;
					// with a tile size of 32, X = 70.9 gives bx = 2 and borderx = 6, the offset
					// inside that tile.
					Int32 bx = (Int32)b.Position.X / DungeonBanditGame.TILESIZE;
					Int32 by = (Int32)b.Position.Y / DungeonBanditGame.TILESIZE;
					Int32 borderx = (Int32)b.Position.X - (bx * DungeonBanditGame.TILESIZE);
					Int32 bordery = (Int32)b.Position.Y - (by * DungeonBanditGame.TILESIZE);
					tile = DungeonBanditGame.Level.GetTile(bx, by);
					// Undoing the step puts the shot back where it was before reversing velocity,
					// so it is not left inside the solid tile on the next call.
					if (DungeonBanditGame.Level.GetSolid(tile, b.Velocity, borderx, bordery))
					{
						b.Position.X -= b.Velocity.X * ticks;
						b.Velocity.X = -b.Velocity.X;
						DungeonBanditGame.StartEffect(26);
					}
					
					b.Position.Y += b.Velocity.Y * ticks;
					bx = (Int32)b.Position.X / DungeonBanditGame.TILESIZE;
					by = (Int32)b.Position.Y / DungeonBanditGame.TILESIZE;
					borderx = (Int32)b.Position.X - (bx * DungeonBanditGame.TILESIZE);
					bordery = (Int32)b.Position.Y - (by * DungeonBanditGame.TILESIZE);
					tile = DungeonBanditGame.Level.GetTile(bx, by);
					if (DungeonBanditGame.Level.GetSolid(tile, b.Velocity, borderx, bordery))
					{
						b.Position.Y -= b.Velocity.Y * ticks;
						b.Velocity.Y = -b.Velocity.Y;
						DungeonBanditGame.StartEffect(26);
					}
					
					// Damping is per call, not per tick: after 100 calls the speed is 0.99^100,
					// about 0.37 of its start.
					b.Velocity.X *= 0.99f;
					b.Velocity.Y *= 0.99f;
				}
				else if(b.BulletType == 4)
				{
					b.Rotation += ticks * 1200.0f;
					
					b.Position.X += b.Velocity.X * ticks;
					Int32 bx = (Int32)b.Position.X / DungeonBanditGame.TILESIZE;
					Int32 by = (Int32)b.Position.Y / DungeonBanditGame.TILESIZE;
					Int32 borderx = (Int32)b.Position.X - (bx * DungeonBanditGame.TILESIZE);
					Int32 bordery = (Int32)b.Position.Y - (by * DungeonBanditGame.TILESIZE);
					tile = DungeonBanditGame.Level.GetTile(bx, by);
					// Type 4 checks tile 39 only after its X step; setting Life to 0 does not stop
					// the rest of this update, and the shot dies at the Life subtraction below.
					if (tile == 39 && DungeonBanditGame.DifficultyLevel < 5) 
					{
						DungeonBanditGame.Level.SetTile(bx, by, 38);
						DungeonBanditGame.Level.AdjustSpawners();
						DungeonBanditGame.StartEffect(0);
						
						b.Life = 0;
					}
					if (DungeonBanditGame.Level.GetSolid(tile, b.Velocity, borderx, bordery))
					{
						b.Position.X -= b.Velocity.X * ticks;
						b.Velocity.X = -b.Velocity.X;
					}
					
					b.Position.Y += b.Velocity.Y * ticks;
					bx = (Int32)b.Position.X / DungeonBanditGame.TILESIZE;
					by = (Int32)b.Position.Y / DungeonBanditGame.TILESIZE;
					borderx = (Int32)b.Position.X - (bx * DungeonBanditGame.TILESIZE);
					bordery = (Int32)b.Position.Y - (by * DungeonBanditGame.TILESIZE);
					tile = DungeonBanditGame.Level.GetTile(bx, by);
					if (DungeonBanditGame.Level.GetSolid(tile, b.Velocity, borderx, bordery))
					{
						b.Position.Y -= b.Velocity.Y * ticks;
						b.Velocity.Y = -b.Velocity.Y;
					}
					
					// Keeps an attached light at the shot's new position.
					if (b.Light != null) b.Light.SetPosition(b.Position);
				}
				else if(b.BulletType == 5)
				{
					b.Rotation += ticks * 1200.0f;
					
					b.Position.X += b.Velocity.X * ticks;
					Int32 bx = (Int32)b.Position.X / DungeonBanditGame.TILESIZE;
					Int32 by = (Int32)b.Position.Y / DungeonBanditGame.TILESIZE;
					Int32 borderx = (Int32)b.Position.X - (bx * DungeonBanditGame.TILESIZE);
					Int32 bordery = (Int32)b.Position.Y - (by * DungeonBanditGame.TILESIZE);
					tile = DungeonBanditGame.Level.GetTile(bx, by);
					if (DungeonBanditGame.Level.GetSolid(tile, b.Velocity, borderx, bordery))
					{
						b.Position.X -= b.Velocity.X * ticks;
						b.Velocity.X = -b.Velocity.X;
						
						DungeonBanditGame.StartEffect(23);
					}
					
					b.Position.Y += b.Velocity.Y * ticks;
					bx = (Int32)b.Position.X / DungeonBanditGame.TILESIZE;
					by = (Int32)b.Position.Y / DungeonBanditGame.TILESIZE;
					borderx = (Int32)b.Position.X - (bx * DungeonBanditGame.TILESIZE);
					bordery = (Int32)b.Position.Y - (by * DungeonBanditGame.TILESIZE);
					tile = DungeonBanditGame.Level.GetTile(bx, by);
					// Type 5 checks tile 39 only after its Y step, unlike type 4.
					if (tile == 39 && DungeonBanditGame.DifficultyLevel < 5) 
					{
						DungeonBanditGame.Level.SetTile(bx, by, 38);
						DungeonBanditGame.Level.AdjustSpawners();
						DungeonBanditGame.StartEffect(0);
						
						b.Life = 0;
					}
					if (DungeonBanditGame.Level.GetSolid(tile, b.Velocity, borderx, bordery))
					{
						b.Position.Y -= b.Velocity.Y * ticks;
						b.Velocity.Y = -b.Velocity.Y;
						
						DungeonBanditGame.StartEffect(23);
					}
					
					if (b.Light != null) b.Light.SetPosition(b.Position);
				}
				else if (b.BulletType == 2) 
				{
					b.Scale += ticks * 0.7f;
					// The clamp stops negative ticks from driving Scale below zero.
					if (b.Scale < 0) b.Scale = 0;
					
					b.Rotation += ticks * 1000.0f;
					// Alpha fades over the last half unit of Life: Life 0.25 gives 128, so alpha
					// is about 0.5, while any Life of 0.5 or more clamps to 255, full alpha.
					Int32 alph = (Int32)(b.Life * 512.0f);
					if (alph > 255) alph = 255;
					b.Alpha = alph/255.0f;
					
					b.Position.X += b.Velocity.X * ticks;
					Int32 bx = (Int32)b.Position.X / DungeonBanditGame.TILESIZE;
					Int32 by = (Int32)b.Position.Y / DungeonBanditGame.TILESIZE;
					Int32 borderx = (Int32)b.Position.X - (bx * DungeonBanditGame.TILESIZE);
					Int32 bordery = (Int32)b.Position.Y - (by * DungeonBanditGame.TILESIZE);
					tile = DungeonBanditGame.Level.GetTile(bx, by);
					if (tile == 39 && DungeonBanditGame.DifficultyLevel < 5) 
					{
						DungeonBanditGame.Level.SetTile(bx, by, 38);
						DungeonBanditGame.Level.AdjustSpawners();
						DungeonBanditGame.StartEffect(0);
						
						b.Life = 0;
					}
					// This type uses GetSolidBullet and zeroes velocity on the blocked axis, so it
					// stops against walls instead of bouncing.
					if (DungeonBanditGame.Level.GetSolidBullet(tile, b.Velocity, borderx, bordery))
					{
						b.Position.X -= b.Velocity.X * ticks;
						b.Velocity.X = 0.0f;
					}
					
					b.Position.Y += b.Velocity.Y * ticks;
					bx = (Int32)b.Position.X / DungeonBanditGame.TILESIZE;
					by = (Int32)b.Position.Y / DungeonBanditGame.TILESIZE;
					borderx = (Int32)b.Position.X - (bx * DungeonBanditGame.TILESIZE);
					bordery = (Int32)b.Position.Y - (by * DungeonBanditGame.TILESIZE);
					tile = DungeonBanditGame.Level.GetTile(bx, by);
					if (DungeonBanditGame.Level.GetSolidBullet(tile, b.Velocity, borderx, bordery))
					{
						b.Position.Y -= b.Velocity.Y * ticks;
						b.Velocity.Y = 0.0f;
					}
				}
				else if (b.BulletType == 3)
				{
					// Types 3 and the default branch move in one step through Move and test only
					// the final tile, with no per-axis resolution.
					b.Move(ticks);
					
					Int32 bx = (Int32)b.Position.X / DungeonBanditGame.TILESIZE;
					Int32 by = (Int32)b.Position.Y / DungeonBanditGame.TILESIZE;
					Int32 borderx = (Int32)b.Position.X - (bx * DungeonBanditGame.TILESIZE);
					Int32 bordery = (Int32)b.Position.Y - (by * DungeonBanditGame.TILESIZE);
					tile = DungeonBanditGame.Level.GetTile(bx, by);
					if (tile == 39 && DungeonBanditGame.DifficultyLevel < 5) 
					{
						DungeonBanditGame.Level.SetTile(bx, by, 38);
						DungeonBanditGame.Level.AdjustSpawners();
						DungeonBanditGame.StartEffect(0);
						
						b.Life = 0;
					}
					// A wall hit explodes the shot here and ends it at once, so the death code
					// further down does not run a second explosion, splash and effect.
					if (DungeonBanditGame.Level.GetSolidBullet(tile, b.Velocity, borderx, bordery))
					{
						b.Life = 0.0f;
						b.Velocity.X = 0.0f;
						b.Velocity.Y = 0.0f;
						
						b.CreateExplosion();
						CheckSplashDamage(b.Position);
						DungeonBanditGame.StartEffect(29);
						
						if(tile == 4 || tile == 115)
						{
							DungeonBanditGame.StartEffect(0);
							DungeonBanditGame.Level.SetTile(bx, by, 2);
						}
						
						if(tile == 6 || tile == 7 || tile == 8 || tile == 9)
						{
						    DungeonBanditGame.StartEffect(0);
						    DungeonBanditGame.Level.SetTile(bx, by, 3);
						}
						
						if (b.Light != null) DungeonBanditGame.GlobalLights.DeleteItem(b.Light);
						DeleteItem(b);
						continue;
					}
					
					Vector2 tv;
					tv.X = 0;
					tv.Y = 0;
					
					// Leaves one motionless trail particle at the shot's position on every update
					// it survives.
					Particle p = DungeonBanditGame.Particles.CreateParticle(37, b.Position, tv);
					p.ParticleType = 0;
					p.Life = 100;
					p.Scale = 0.4f;
					p.AnimationSpeed = 20;
					p.Alpha = 0.5f;
					p.Rotation = DungeonBanditGame.randNum.Next(360);
				}
				else 
				{
					b.Move(ticks);
					
					Int32 bx = (Int32)b.Position.X / DungeonBanditGame.TILESIZE;
					Int32 by = (Int32)b.Position.Y / DungeonBanditGame.TILESIZE;
					Int32 borderx = (Int32)b.Position.X - (bx * DungeonBanditGame.TILESIZE);
					Int32 bordery = (Int32)b.Position.Y - (by * DungeonBanditGame.TILESIZE);
					tile = DungeonBanditGame.Level.GetTile(bx, by);
					if (tile == 39 && DungeonBanditGame.DifficultyLevel < 5) 
					{
						DungeonBanditGame.Level.SetTile(bx, by, 38);
						DungeonBanditGame.Level.AdjustSpawners();
						DungeonBanditGame.StartEffect(0);
						
						b.Life = 0;
					}
					if (DungeonBanditGame.Level.GetSolidBullet(tile, b.Velocity, borderx, bordery))
					{
						// Other shots only zero Life and velocity here; the Life subtraction below
						// then finishes them, without an explosion.
						b.Life = 0.0f;
						b.Velocity.X = 0.0f;
						b.Velocity.Y = 0.0f;
						
						if(tile == 4 || tile == 115)
						{
							DungeonBanditGame.StartEffect(0);
							DungeonBanditGame.Level.SetTile(bx, by, 2);
						}
					}
				}
				
				// Enemy hits are checked after the movement step, so a shot other than a rocket that
				// a wall has just killed can still damage an enemy on the same tick.
				if (es != null) 
				{
					for(LinkedListNode<Enemy> enode = es.EnemyList.First; enode != null; enode = enode.Next)
					{
						Enemy e = enode.Value;
						
						if (b.IntersectsWithEnemy(e))
						{
							if (e.Alive && e.CanHitBullets)
							{
								// Types 4 and 5 keep going after a hit and can damage the same
								// enemy again on later updates; other types are zeroed but still
								// hit every overlapping enemy in this pass.
								if (!(b.BulletType == 4 || b.BulletType == 5))
								{
									b.Life = 0;
								}
								
								// Damage is only subtracted here; the enemy's own update decides
								// what low Life means, and CreatePickup is cleared for any enemy a
								// shot hits.
								e.Life -= b.Power;
								e.CreatePickup = false;
							}
						}
					}
				}
				
				
				// A shot dies only when Life goes strictly below zero, so both wall hits (but a
				// rocket's) and enemy hits that set Life to 0 rely on this subtraction to finish it.
				b.Life -= ticks;
				if (b.Life < 0.0f)
				{
					// When a type 5 shot ends, Ammo[6] is raised back to 1 if it had reached 0.
					if (b.BulletType == 5)
					{
						if (DungeonBanditGame.MyPlayer.Ammo[6] == 0) DungeonBanditGame.MyPlayer.Ammo[6] = 1;
					}
					else if (b.BulletType == 1 || b.BulletType == 3)
					{
						b.CreateExplosion();
						CheckSplashDamage(b.Position);
						DungeonBanditGame.StartEffect(28);
					}
					
					if (b.Light != null) DungeonBanditGame.GlobalLights.DeleteItem(b.Light);
					// Removal is deferred because deleting from BulletList while this loop walks
					// it would break the bnode.Next traversal.
					DeleteItem(b);
				}
			}
			
			// LinkedList.Remove returns false instead of throwing when a shot is missing, so a
			// shot queued twice causes no error.
			for(LinkedListNode<Bullet> bnode = BulletsToRemove.First; bnode != null; bnode = bnode.Next)
			{
				Bullet b = bnode.Value;
				
				BulletList.Remove(b);
			}
			BulletsToRemove.Clear();
		}
		
		/// <summary>
		/// Deletion-only overload: ticks is unused and nothing moves; it only applies queued
		/// removals.
		/// </summary>
		public void Update(float ticks)
		{
			for(LinkedListNode<Bullet> bnode = BulletsToRemove.First; bnode != null; bnode = bnode.Next)
			{
				Bullet b = bnode.Value;
				
				BulletList.Remove(b);
			}
			BulletsToRemove.Clear();
		}
		
		public void Draw()
		{
			// Drawing follows list order, so shots are drawn in the order they were created.
			for(LinkedListNode<Bullet> bnode = BulletList.First; bnode != null; bnode = bnode.Next)
			{
				Bullet b = bnode.Value;
				
				b.Draw();
			}
		}
		
		//Explosions or anything else that causes an area effect
		public void CheckSplashDamage(Vector2 Position)
		{
			for(LinkedListNode<Enemy> enode = DungeonBanditGame.LocalEnemies.EnemyList.First; enode != null; enode = enode.Next)
			{
				Enemy e = enode.Value;
				
				// Enemies that cannot be hit by bullets, dead enemies and those 120 units or more
				// away are skipped; the four boulder AI types are in range but take no damage.
				if (e.CanHitBullets && e.Alive && e.DistanceFrom(Position) < 120)
				{
					if (e.AIType != DungeonBanditGame.AITypes.kAI_Boulder 
					    && e.AIType != DungeonBanditGame.AITypes.kAI_Boulder1 
					    && e.AIType != DungeonBanditGame.AITypes.kAI_Boulder2 
					    && e.AIType != DungeonBanditGame.AITypes.kAI_Boulder3)
					{
					    e.Life -= 100;
					    e.CreatePickup = false;
				    }
				}
			}
			
			byte tile;
			// Walks the 3x3 block of tiles centred on the tile that contains Position.
			for(Int32 yy = -1; yy <= 1; yy ++)
			{
				for(Int32 xx = -1; xx <= 1; xx ++)
				{
					// The same truncate-then-divide math as in Update; with a tile size of 32,
					// Position (100, 40) centres the block on tile (3, 1), covering x 2 to 4 and y
					// 0 to 2.
					Int32 lx = ((Int32)Position.X / DungeonBanditGame.TILESIZE) + xx;
					Int32 ly = ((Int32)Position.Y / DungeonBanditGame.TILESIZE) + yy;
					
					tile = DungeonBanditGame.Level.GetTile(lx, ly);
					// Each branch tests the value read before any change, so one tile changes at
					// most once per call.
					if(tile == 4 || tile == 115)
					{
						DungeonBanditGame.StartEffect(0);
						DungeonBanditGame.Level.SetTile(lx, ly, 2);
					}
					
					if(tile == 6 || tile == 7 || tile == 8 || tile == 9)
					{
					    DungeonBanditGame.StartEffect(0);
					    DungeonBanditGame.Level.SetTile(lx, ly, 3);
					}
					
					if (tile == 39 && DungeonBanditGame.DifficultyLevel < 5) 
					{
						DungeonBanditGame.Level.SetTile(lx, ly, 38);
						DungeonBanditGame.Level.AdjustSpawners();
						DungeonBanditGame.StartEffect(0);
					}
				}
			}
		}
	}
}
