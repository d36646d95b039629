using Sce.PlayStation.Core;

namespace DungeonBandit
{
	public class GameLight
	{
		public Vector2 Position;
		public bool Active;
		public bool Pulse;
		public float PulseSpeed;
		public float EffectTime;
		public float R;
		public float G;
		public float B;
		public float OrigR;
		public float OrigG;
		public float OrigB;
		public float Radius;
		public float OrigRadius;
		
		public void SetPosition(Vector2 position)
		{
			Position = position;
		}
		
		/// <summary>
		/// Pulsing scales the Orig colour, so it is set with the colour.
		/// </summary>
		public void SetColor(float r, float g, float b)
		{
			R = OrigR = r;
			G = OrigG = g;
			B = OrigB = b;
		}
		
		/// <summary>
		/// OrigRadius keeps the radius the light was first given, since ParticleSystem scales it
		/// by the particle's remaining life every frame.
		/// </summary>
		public void SetRadius(float radius)
		{
			if (OrigRadius == 0f)
				OrigRadius = radius;
			Radius = radius;
		}
	}
}
