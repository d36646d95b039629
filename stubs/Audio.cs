// Stand-in for the PlayStation Mobile SDK's sound: sound files are checked to exist; this machine
// has no sound device, so nothing is heard.
namespace Sce.PlayStation.Core.Audio
{
	public class Sound
	{
		public Sound(string fileName)
		{
			ApplicationFolder.Find(fileName);
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer();
		}
	}

	public class SoundPlayer
	{
		public bool Loop;

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}
