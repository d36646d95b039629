/*
 * Draws textured sprites culled around the camera, and moves bullets that can carry a light, test
 * hits and spawn explosions. Positions are world coordinates. Draw turns them into screen offsets
 * by subtracting the shared camera position and looks textures up by index in the game's shared
 * texture table.
 */
using System;
using Sce.PlayStation.Core;

namespace DungeonBandit
{
	public class Sprite
	{
		public Vector2 Position;
		public float Rotation;
		/// <summary>
		/// Index into the game's shared texture table, looked up on every draw.
		/// </summary>
		public int Texture;
		public float RotationVelocity;
		
		public void SetTexture(int tex)
		{
			Texture = tex;
		}
		
		public void Draw()
		{
			Vector2 NewPosition;
			
			NewPosition.X = Position.X - DungeonBanditGame.CameraPosition.X;
			NewPosition.Y = Position.Y - DungeonBanditGame.CameraPosition.Y;

			// Skips drawing when the offset from the camera is more than 1000 on either axis; an
			// offset of exactly 1000 is still drawn.
			if (NewPosition.X > 1000f) return;
			if (NewPosition.X < -1000f) return;
			if (NewPosition.Y > 1000f) return;
			if (NewPosition.Y < -1000f) return;
			
			GameTexture tex = DungeonBanditGame.Textures[Texture];
			tex.drawAtPointScale( NewPosition.X, NewPosition.Y, 1f, Rotation );
		}
	}
	
	public class Bullet : Sprite
	{
		public float Life;
		public float Power;
		public Vector2 Velocity;
		public int Owner;
		public int BulletType;
		public float Scale;
		public float Alpha;
		public GameLight Light;
		
		
		public void Draw()
		{
			Vector2 NewPosition;
			
			NewPosition.X = Position.X - DungeonBanditGame.CameraPosition.X;
			NewPosition.Y = Position.Y - DungeonBanditGame.CameraPosition.Y;
			
			if (NewPosition.X > 1000f) return;
			if (NewPosition.X < -1000f) return;
			if (NewPosition.Y > 1000f) return;
			if (NewPosition.Y < -1000f) return;

			GameTexture tex = DungeonBanditGame.Textures[Texture];

			// Alpha exactly 1 draws unlit and any other value turns Lit on; both the flag and
			// alpha are written to the texture's shared sprite object.
			if (Alpha == 1f)
				tex.sprite.Lit = false;
			else
				tex.sprite.Lit = true;
				
			tex.sprite.a = Alpha;
			tex.drawAtPointScale( NewPosition.X, NewPosition.Y, Scale, Rotation );
		}
		
		public void Move(float ticks)
		{
			// Velocity is per tick, so scaling by ticks makes the distance depend on elapsed time;
			// the light is moved after so it follows the bullet.
			Position.X += Velocity.X * ticks;
			Position.Y += Velocity.Y * ticks;
			
			if (Light != null)
				Light.SetPosition(Position);
		}
		
		public bool IntersectsWithEnemy(Enemy enemy)
		{
			// Square test, inclusive on the edge: bullet at (10, 3) and enemy at (0, 0) with
			// Radius 10 gives gaps 10 and 3, neither above 10, so it hits.
			Vector2 t;
			t.X = System.Math.Abs(this.Position.X - enemy.Position.X);
			if (t.X > enemy.Radius) return false;
			t.Y = System.Math.Abs(this.Position.Y - enemy.Position.Y);
			if (t.Y > enemy.Radius) return false;
			return true;
		}
		
		public bool IntersectsWithPlayer(Player player)
		{
			// Same inclusive square test as for enemies, using the player's Radius.
			Vector2 t;
			t.X = System.Math.Abs(this.Position.X - player.Position.X);
			if (t.X > player.Radius) return false;
			t.Y = System.Math.Abs(this.Position.Y - player.Position.Y);
			if (t.Y > player.Radius) return false;
			return true;
		}
		
		public void CreateExplosion()
		{
			Vector2 velocity = new Vector2(0f, 0f);
			// Zero velocity keeps the explosion in place; with Life 1 the particle system removes
			// it once one tick has passed, or sooner if the texture's animation runs out.
			Particle p = DungeonBanditGame.Particles.CreateParticle(36, this.Position, velocity);
			p.Life = 1f;
			p.Scale = 1f;
			p.AnimationSpeed = 20f;
			p.Rotation = DungeonBanditGame.randNum.Next( 360 );
			p.ParticleType = 0;
			p.Light = DungeonBanditGame.GlobalLights.CreateLight();
			p.Light.SetPosition(p.Position);
			p.Light.SetRadius(160f);
			p.Light.SetColor( 1f, 0.5f, 0f );
			p.Light.Active = true;
			// LightLife equals Life, so the particle system scales the light by Life over
			// LightLife and it fades out in step with the particle.
			p.LightLife = 1f;
		}

	}
}
