// Stand-in for the PlayStation Mobile SDK's core types and system events: only the members the
// game calls. The namespaces that the game names only in using lines hold one placeholder each,
// since a namespace with no type in it does not reach a referencing assembly.
using System;
using System.IO;

namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Rectangle
	{
		public float X;
		public float Y;
		public float Width;
		public float Height;
	}

	/// <summary>
	/// The device mounts the program's content at /Application/; here that is the Application
	/// folder beside the running program.
	/// </summary>
	internal static class ApplicationFolder
	{
		const string Mount = "/Application/";

		/// <summary>
		/// The file's path on this machine; FileNotFoundException where there is no such file.
		/// </summary>
		public static string Find(string fileName)
		{
			string path = fileName;
			if (fileName.StartsWith(Mount))
				path = Path.Combine(AppContext.BaseDirectory, "Application", fileName.Substring(Mount.Length));
			if (!File.Exists(path))
				throw new FileNotFoundException("file not found: " + fileName, path);
			return path;
		}
	}
}

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		/// <summary>
		/// This machine sends the program no system events, so there is nothing to handle.
		/// </summary>
		public static void CheckEvents()
		{
		}
	}
}

namespace Sce.PlayStation.Core.Input
{
	internal static class Placeholder
	{
	}
}

namespace Sce.PlayStation.Core.Imaging
{
	internal static class Placeholder
	{
	}
}

namespace SampleLib
{
	internal static class Placeholder
	{
	}
}
