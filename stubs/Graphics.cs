// Stand-in for the PlayStation Mobile SDK's graphics: no renderer. Textures are checked to exist,
// vertex data is kept, and the frame loop is paced and reported on the console.
using System;
using System.Diagnostics;
using System.Threading;

namespace Sce.PlayStation.Core.Graphics
{
	public class Texture2D
	{
		public Texture2D(string fileName, bool mipmap)
		{
			ApplicationFolder.Find(fileName);
		}
	}

	public class VertexBuffer
	{
		float[][] streams = new float[2][];

		public void SetVertices(int stream, float[] vertices)
		{
			streams[stream] = vertices;
		}

		public float[] GetVertices(int stream)
		{
			return streams[stream];
		}
	}

	public class GraphicsContext
	{
		const double FrameSeconds = 1.0 / 60.0;

		Stopwatch clock = Stopwatch.StartNew();
		double lastSwap;
		int frame;

		public void SetClearColor(float r, float g, float b, float a)
		{
		}

		public void Clear()
		{
		}

		/// <summary>
		/// Waits for the device's vsync, 1/60 s after the last swap, and once every 60 frames
		/// prints the frame number and the sprites drawn since the last such line.
		/// </summary>
		public void SwapBuffers()
		{
			double wait = lastSwap + FrameSeconds - clock.Elapsed.TotalSeconds;
			if (wait > 0)
				Thread.Sleep(TimeSpan.FromSeconds(wait));
			lastSwap = clock.Elapsed.TotalSeconds;

			frame++;
			if (frame % 60 == 0)
			{
				Console.WriteLine("frame " + frame + ": " + SampleDraw.SpritesDrawn + " sprites drawn");
				SampleDraw.SpritesDrawn = 0;
			}
		}
	}
}
