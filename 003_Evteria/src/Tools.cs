/*
 * Android helpers: a thread-safe generator of view IDs, and conversions between pixels and
 * density-independent units using the display density.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views.InputMethods;
using Java.Util.Concurrent.Atomic;

namespace Evteria
{
	class Tools
	{
		/// <summary>
		/// Starts at 1, so the first ID handed out is 1.
		/// </summary>
		private static readonly AtomicInteger NextGeneratedId = new AtomicInteger(1);

		public static int GenerateViewId()
		{
			int result, newValue;
			// Compare-and-set loop: if another thread changed the counter after it was read, the
			// set fails and the read repeats. Each value is then handed out once per cycle.
			do
			{
				result = NextGeneratedId.Get();
				newValue = result + 1;
				// With the counter at 0x00FFFFFF, that value is returned and the counter is set to
				// 1, so IDs stay between 1 and 0x00FFFFFF.
				if (newValue > 0x00FFFFFF)
				newValue = 1; // Roll over to 1, not 0.
			}
			while (!NextGeneratedId.CompareAndSet(result, newValue));
			return result;
		}

		public static int ConvertToDp(int pixels)
		{
			// The cast truncates toward zero; at density 2.0, 101 pixels becomes 50.
			return (int)(pixels / Application.Context.Resources.DisplayMetrics.Density);
		}

		public static int ConvertToPixels(int dp)
		{
			return (int)(dp * Application.Context.Resources.DisplayMetrics.Density);
		}
	}
}
