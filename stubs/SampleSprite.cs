// Stand-in for the PlayStation Mobile SDK's sample sprite library, in the global namespace where
// the game finds it: a sprite keeps its state, and drawing one only counts it for the frame line.
using Sce.PlayStation.Core.Graphics;

public class SampleSprite
{
	public bool Additive;
	public float r;
	public float g;
	public float b;
	public float a;
	public float PositionX;
	public float PositionY;
	public float CenterX;
	public float CenterY;
	public float Degree;
	public float ScaleX = 1f;
	public float ScaleY = 1f;
	public bool Enemy;
	public bool Lit;
	public VertexBuffer vertices = new VertexBuffer();

	public Texture2D texture;

	public SampleSprite(Texture2D texture, float positionX, float positionY)
	{
		this.texture = texture;
		PositionX = positionX;
		PositionY = positionY;
	}

	public void ChangeTexture(Texture2D texture)
	{
		this.texture = texture;
	}

	public void Dispose()
	{
		texture = null;
	}
}

public static class SampleDraw
{
	internal static int SpritesDrawn;

	public static void DrawSprite(SampleSprite sprite)
	{
		SpritesDrawn++;
	}
}
