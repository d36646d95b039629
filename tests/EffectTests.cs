/*
 * Checks particles and lights over fixed time steps. It covers how particles move, animate, pick
 * their sheet frame, fade and end. It also covers how lights shrink, pulse, leave through the
 * deletion queue and are chosen near the camera.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core;
using Xunit;
using static DungeonBandit.DungeonBanditGame;

namespace DungeonBandit.Tests
{
	public class EffectTests
	{
		[Fact]
		public void ParticleMovesAnimatesDrawsItsFrameAndEndsAtMaxAnimation()
		{
			Game.StartRoom();
			// At 60 pixels and 20 frames a second, 0.3 s moves the particle to x = 118 and reaches
			// frame 6.
			Particle p = Particles.CreateParticle(37, new Vector2(100f, 100f), new Vector2(60f, 0f));
			p.Life = 100f;
			p.Scale = 1f;
			p.AnimationSpeed = 20f;

			Particles.Update(0.3f);
			Assert.Equal(118f, p.Position.X, 3);
			Assert.Equal(6, p.CurrentFrame);

			// Smoke has 4 tiles a row: frame 6 is column 2, row 1.
			Particles.Draw();
			Assert.Equal(118f - CameraPosition.X, p.Sprite.PositionX, 3);
			Assert.Equal(new float[] { -32f, -32f, 0f, 32f, -32f, 0f, 32f, 32f, 0f, -32f, 32f, 0f }, p.Sprite.vertices.GetVertices(0));
			// Smoke tiles are 0.25 of the sheet each way, so frame 6 spans u 0.5 to 0.75 and v
			// 0.25 to 0.5.
			Assert.Equal(new float[] { 0.5f, 0.25f, 0.75f, 0.25f, 0.75f, 0.5f, 0.5f, 0.5f }, p.Sprite.vertices.GetVertices(1));

			Particles.Update(0.5f);
			// CurrentFrame stops at 15, the smoke sheet's MaxAnimation, and the particle is
			// removed.
			Assert.Equal(15, p.CurrentFrame);
			Assert.Equal(0, Particles.GetNumParticles());
		}

		[Fact]
		public void SplatterFadesOverItsLastFiveSeconds()
		{
			Game.StartRoom();
			Particle p = Particles.CreateParticle(38, new Vector2(100f, 100f), new Vector2(0f, 0f));
			p.ParticleType = 1;

			p.Life = 6f;
			Particles.Draw();
			// While more than five seconds of Life remain, alpha stays at 1. At 2.5 s it is 2.5 *
			// 51/256, about 0.5.
			Assert.Equal(1f, p.Sprite.a);

			p.Life = 2.5f;
			Particles.Draw();
			Assert.Equal(2.5f * 51f / 256f, p.Sprite.a, 5);
		}

		[Fact]
		public void ExplosionLightShrinksWithLifeAndGoesWithIt()
		{
			Game.StartRoom();
			Bullets.CreateBullet(36, new Vector2(100f, 100f), new Vector2(0f, 0f)).CreateExplosion();
			GameLight light = GlobalLights.LightList.Single();

			Particles.Update(0.5f);
			// 160 scaled by the 0.5 s of life left gives a radius of 80, while OrigRadius keeps
			// 160.
			Assert.Equal(80f, light.Radius, 3);
			Assert.Equal(160f, light.OrigRadius);

			Particles.Update(0.6f);
			GlobalLights.Update(0f);
			Assert.Equal(0, Particles.GetNumParticles());
			Assert.Equal(0, GlobalLights.GetNumLights());

			// A lit particle whose Life runs out exactly at zero, and one cleared with the rest.
			foreach (float life in new[] { 1f, 100f })
			{
				Particle lit = Particles.CreateParticle(38, new Vector2(100f, 100f), new Vector2(0f, 0f));
				lit.Life = life;
				lit.Light = GlobalLights.CreateLight();
				lit.LightLife = life;
			}
			Particles.Update(1f);
			Particles.RemoveAllParticles();
			GlobalLights.Update(0f);
			Assert.Equal(0, Particles.GetNumParticles());
			Assert.Equal(0, GlobalLights.GetNumLights());
		}

		[Fact]
		public void LightsPulseAndLeaveThroughTheQueue()
		{
			Game.StartRoom();
			GameLight pulsing = GlobalLights.CreateLight();
			pulsing.SetColor(1f, 0.5f, 0f);
			pulsing.Pulse = true;
			pulsing.PulseSpeed = 1f;

			// With PulseSpeed 1, after π/2 the colour is at its full 1 and 0.5. A further π brings
			// R down to 0.4, and OrigR is unchanged.
			GlobalLights.Update((float)Math.PI / 2f);
			Assert.Equal(1f, pulsing.R, 4);
			Assert.Equal(0.5f, pulsing.G, 4);
			GlobalLights.Update((float)Math.PI);
			Assert.Equal(0.4f, pulsing.R, 4);
			Assert.Equal(1f, pulsing.OrigR);

			GlobalLights.DeleteItem(pulsing);
			// DeleteItem only queues the light, so it counts until the next Update.
			Assert.Equal(1, GlobalLights.GetNumLights());
			GlobalLights.Update(0f);
			Assert.Equal(0, GlobalLights.GetNumLights());

			GlobalLights.CreateLight();
			GlobalLights.CreateLight();
			GlobalLights.RemoveAllLights();
			Assert.Equal(0, GlobalLights.GetNumLights());
			GlobalLights.CreateLight();
			GlobalLights.Clear();
			Assert.Equal(0, GlobalLights.GetNumLights());
		}

		[Fact]
		public void LocalLightsAreTheActiveOnesWithin480OfTheCamera()
		{
			Game.StartRoom();
			GameLight near = GlobalLights.CreateLight();
			near.SetPosition(new Vector2(CameraPosition.X + 300f, CameraPosition.Y + 300f));
			near.Active = true;
			GameLight far = GlobalLights.CreateLight();
			far.SetPosition(new Vector2(CameraPosition.X + 480f, CameraPosition.Y));
			far.Active = true;
			GameLight off = GlobalLights.CreateLight();
			off.SetPosition(CameraPosition);

			LightSystem local = new LightSystem();
			GlobalLights.GetLocalLights(ref local);

			// Near is 300 off on each axis, about 424 straight-line, so it is included. Far sits
			// exactly 480 off and is excluded, and off is inactive.
			Assert.Equal(new[] { near }, local.LightList);
		}
	}
}
