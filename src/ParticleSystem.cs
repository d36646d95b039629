/*
 * Runs short-lived animated particles drawn as textured quads. CreateParticle sets a particle's
 * texture, position and velocity, builds its sprite and appends it. Update moves and animates
 * every particle, ages Life by the elapsed ticks, shrinks any attached light and queues expired
 * particles. After that pass it removes the queued ones and disposes their sprites. Draw renders
 * the remaining particles in the order they were added.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;

namespace DungeonBandit
{
	public class Particle
	{
		/// <summary>
		/// Remaining life in tick units; ParticleSystem.Update subtracts elapsed ticks and removes
		/// the particle once it reaches zero or below.
		/// </summary>
		public float	Life;
		public float 	Scale;
		public float 	Alpha;
		public Vector2	Velocity;
		public Vector2	Position;
		/// <summary>
		/// Fractional animation position; its whole part becomes CurrentFrame.
		/// </summary>
		public float	CurrentAnimation;
		public int		CurrentFrame;
		public SampleSprite	Sprite;
		public int Texture;
		public float Rotation;
		public float AnimationSpeed;
		public int ParticleType;
		public GameLight Light;
		/// <summary>
		/// The Life value at which the attached light has its full radius; Update divides by it.
		/// </summary>
		public float LightLife;
						
		public void Init()
		{
			// Reads Texture and Position, so both must be set before Init, as CreateParticle does.
			Texture2D tex = DungeonBanditGame.Textures[Texture].Texture;
			// Create the sprite
			Sprite = new SampleSprite( tex, Position.X, Position.Y );
			Sprite.Additive = false;
			Sprite.r = 1f;
			Sprite.g = 1f;
			Sprite.b = 1f;
			Sprite.a = 1f;
			Alpha = 256f;
		}
		
		public void Draw()
		{
			Vector2 NewPosition;
			
			NewPosition.X = Position.X - DungeonBanditGame.CameraPosition.X;
			NewPosition.Y = Position.Y - DungeonBanditGame.CameraPosition.Y;

			GameTexture tex = DungeonBanditGame.Textures[Texture];
			

			if (ParticleType == 1)
			{
				// Type 1 stays opaque while Life is above 5, then fades linearly: 0xff / 5 is the
				// integer 51, so Life 2.5 gives 2.5 * 51 / 256, about 0.5.
				if (Life > 5f)
					Alpha = 1f;
				else
					Alpha = Life * (0xff / 5) / 256f;
			}

						
			Sprite.PositionX = NewPosition.X;
            Sprite.PositionY = NewPosition.Y;
			Sprite.CenterX = 0.0f;
			Sprite.CenterY = 0.0f;
			Sprite.a = Alpha;
			Sprite.Degree = Rotation;
			Sprite.ScaleX = Scale;
			Sprite.ScaleY = Scale;
			Sprite.Enemy = true;
			
			Rectangle uv = new Rectangle();
		
			// Quad half-size in pixels, truncated to whole pixels; the quad spans minus w to plus
			// w, so it is centred on the position.
			float w = (int)(tex.tilewidth * tex.tilescale * Scale);
			float h = (int)(tex.tileheight * tex.tilescale * Scale);
			
			float x1 = -w;
            float y1 = -h;
            float x2 = w;
			float y2 = h;
			
			// Frames run left to right, then down the sheet: with 4 tiles across, frame 6 is
			// column 2, row 1.
			int tilex = CurrentFrame % tex.numTilesX;
			int tiley = CurrentFrame / tex.numTilesX;
			
			uv.X = tex.tileW * tilex;
			uv.Y = tex.tileH * tiley;
			
			// Width and Height hold the far edges, not sizes, because the UV list below uses them
			// directly as corner coordinates.
			uv.Width = uv.X + tex.tileW;
			uv.Height = uv.Y + tex.tileH;
						
			// clockwise from bottom left
			Sprite.vertices.SetVertices(0, new float[]
				{
					x1, y1, 0f,
					x2, y1, 0f,
					x2, y2, 0f,
					x1, y2, 0f,
				});
				              // clockwise from bottom left
			Sprite.vertices.SetVertices(1, new float[]
				{
					uv.X, uv.Y,
					uv.Width, uv.Y,
					uv.Width, uv.Height,
					uv.X, uv.Height,
				});
			SampleDraw.DrawSprite(Sprite);
		}
		
		public void Update(float ticks)
		{
			Position.X += Velocity.X * ticks;
			Position.Y += Velocity.Y * ticks;
			
			CurrentAnimation += ticks * AnimationSpeed;
			
			GameTexture tex = DungeonBanditGame.Textures[Texture];

			// When MaxAnimation is not positive the animation never ends the particle. Otherwise
			// passing it clamps the animation and zeroes Life, so the system's Update removes the
			// particle in the same pass.
			if (tex.MaxAnimation > 0.0f)
			{
				if (CurrentAnimation > tex.MaxAnimation)
				{
					CurrentAnimation = tex.MaxAnimation;
					Life = 0f;
				}
			}
			
			CurrentFrame = (int)(CurrentAnimation);
		}

	}
	
	public class ParticleSystem
	{
		private LinkedList<Particle>	ParticleList;
		/// <summary>
		/// Particles queued during a pass are taken out of ParticleList only after the pass.
		/// </summary>
		private LinkedList<Particle>	ParticlesToRemove;

		public ParticleSystem ()
		{
			ParticleList = new LinkedList<Particle>();
			ParticlesToRemove = new LinkedList<Particle>();
		}
		
		public Particle CreateParticle(int texture, Vector2 position, Vector2 velocity)
		{
			Particle p = new Particle();			
			p.Texture = texture;
			p.Position = position;
			p.Velocity = velocity;
			p.Init();
			AddItem(p);
			return p;
		}
		
		public void AddItem(Particle p)
		{
			ParticleList.AddLast(p);
		}
		
		public void DeleteItem(Particle p)
		{
			ParticlesToRemove.AddLast(p);
		}
		
		public int GetNumParticles()
		{
			return ParticleList.Count;
		}
		
		/// <summary>
		/// Only queues the particles and their lights; the Update call flushes the particle queue,
		/// and with one tick it also ages any light-driven particles.
		/// </summary>
		public void RemoveAllParticles()
		{
			LinkedListNode<Particle> node = ParticleList.First;
			while (node != null)
			{
				Particle p = node.Value;
				if (p.Light != null)
					DungeonBanditGame.GlobalLights.DeleteItem( p.Light );
				DeleteItem( p );
				node = node.Next;
			}
			
			Update( 1.0f );
		}


		public void Update(float ticks)
		{
			LinkedListNode<Particle> node = ParticleList.First;
			while (node != null)
			{
				Particle p = node.Value;
				node = node.Next;	// Important to get moving before any list modification.
				p.Update(ticks);
				p.Life -= ticks;
				if (p.Light != null)
				{
					// Radius shrinks in proportion to remaining life: Life 0.5 with LightLife 1
					// and OrigRadius 160 gives 80.
					p.Light.SetRadius( (p.Life / p.LightLife) * p.Light.OrigRadius );
				}
				// An expired particle's light is removed from the global lights, and the particle
				// is only queued here.
				if (p.Life <= 0f)
				{
					if (p.Light != null)
						DungeonBanditGame.GlobalLights.DeleteItem( p.Light );
					DeleteItem(p);
				}
			}
			
			node = ParticlesToRemove.First;
			while (node != null)
			{
				Particle p = node.Value;
				// The sprite is disposed as the particle leaves the list.
				ParticleList.Remove(p);
				p.Sprite.Dispose();
				node = node.Next;
			}
			// Emptying the queue stops removed particles from being handled again on the next
			// Update.
			ParticlesToRemove.Clear();
		}
		
		public void Draw()
		{
			// Particles are drawn in the order they were added, so later ones are issued after
			// earlier ones.
			LinkedListNode<Particle> node = ParticleList.First;
			while (node != null)
			{
				Particle p = node.Value;
				p.Draw();
				node = node.Next;
			}
			
		}
		
	}
}
