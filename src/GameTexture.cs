using Sce.PlayStation.Core.Graphics;

namespace DungeonBandit
{
	/// <summary>
	/// A sheet of equal tiles, read row by row, and the one sprite that every draw of it shares.
	/// </summary>
	public class GameTexture
	{
		public Texture2D Texture;
		public SampleSprite sprite;
		// A tile's size in pixels, and its drawing scale.
		public int tilewidth;
		public int tileheight;
		public float tilescale = 1f;
		public int numTilesX;
		// A tile's size in texture coordinates.
		public float tileW;
		public float tileH;
		// The frame after which a particle of this texture ends; 0 for a sheet that loops.
		public float MaxAnimation;
		
		public GameTexture(string fileName, int tilewidth, int tileheight, int numTilesX, int numTilesY, float maxAnimation)
		{
			Texture = new Texture2D(fileName, false);
			sprite = new SampleSprite(Texture, 0f, 0f);
			this.tilewidth = tilewidth;
			this.tileheight = tileheight;
			this.numTilesX = numTilesX;
			tileW = 1f / numTilesX;
			tileH = 1f / numTilesY;
			MaxAnimation = maxAnimation;
			
			// The shared sprite shows the first tile, centred on the point it is drawn at.
			float w = tilewidth * 0.5f;
			float h = tileheight * 0.5f;
			sprite.vertices.SetVertices(0, new float[] { -w, -h, 0f, w, -h, 0f, w, h, 0f, -w, h, 0f });
			sprite.vertices.SetVertices(1, new float[] { 0f, 0f, tileW, 0f, tileW, tileH, 0f, tileH });
		}
		
		public void drawAtPointScale(float x, float y, float scale, float rotation)
		{
			sprite.PositionX = x;
			sprite.PositionY = y;
			sprite.ScaleX = scale * tilescale;
			sprite.ScaleY = scale * tilescale;
			sprite.Degree = rotation;
			SampleDraw.DrawSprite(sprite);
		}
	}
}
