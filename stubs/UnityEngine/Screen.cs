// Stand-in for the Unity engine (UnityEngine): the screen and its sleep setting. It is 1024x768 unless the host
// sets another size through UnityEngine.StandIn.Engine.SetScreenSize. Nothing is drawn.
namespace UnityEngine
{
	public struct Resolution
	{
		internal int width;
		internal int height;

		public override string ToString()
		{
			return width + " x " + height + " @ " + Screen.kRefreshRate + "Hz";
		}
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class Screen
	{
		const int kDefaultWidth = 1024;
		const int kDefaultHeight = 768;
		internal const int kRefreshRate = 60;

		static int s_width = kDefaultWidth;
		static int s_height = kDefaultHeight;
		static int s_sleepTimeout = SleepTimeout.SystemSetting;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }

		/// <summary>Seconds before the screen dims, or SleepTimeout.NeverSleep / SystemSetting.</summary>
		public static int sleepTimeout
		{
			get { return s_sleepTimeout; }
			set { s_sleepTimeout = value; }
		}

		/// <summary>Dots per inch of a common desktop screen.</summary>
		public static float dpi { get { return 96f; } }

		/// <summary>The one resolution this screen has: its size.</summary>
		public static Resolution[] resolutions
		{
			get { return new[] { new Resolution { width = s_width, height = s_height } }; }
		}

		internal static void SetSize(int width, int height)
		{
			s_width = width;
			s_height = height;
		}

		internal static void Reset()
		{
			SetSize(kDefaultWidth, kDefaultHeight);
			s_sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
}
