using System.Windows.Forms;

namespace SyriRen.Werks.Utilities
{
	/// <summary>
	/// A utility for getting the System DPI and some common font DPI values
	/// </summary>
	public class DpiHelper
	{
		/// <summary>
		/// The DPI for 100% Normal size (96dpi)
		/// </summary>
		public const float DpiForFontSize100 = 96f;

		/// <summary>
		/// The DPI for 125% bigger size (120dpi)
		/// </summary>
		public const float DpiForFontSize125 = 120f;

		/// <summary>
		/// The DPI for 150% bigger size (144dpi)
		/// </summary>
		public const float DpiForFontSize150 = 144f;

		/// <summary>
		/// The DPI for 200% bigger size (192dpi)
		/// </summary>
		public const float DpiForFontSize200 = 192f;

		/// <summary>
		/// Gets the System's current DPI
		/// </summary>
		public static float GetSystemDpi()
		{
			// A temporary Control provides a Graphics when no form is at hand. It is disposed
			// after the DPI is read.
			using (Control control = new Control())
			{
                return GetSystemDpi(control);
            }
        }

		/// <summary>
		/// Gets the System's current DPI
		/// </summary>
        /// <param name="control">The control to get Dpi.X from</param>
		public static float GetSystemDpi(Control control)
		{
            using (var graphics = control.CreateGraphics())
			{
                // Only the horizontal DPI is returned, and callers use it for both axes.
                return graphics.DpiX;
            }
        }

		/// <summary>
		/// Caculates the displayed float value given the passed in float and dpi
		/// </summary>
		/// <param name="value">The float value to calculate.</param>
		/// <param name="dpi">The dpi.</param>
		public static float GetFloatValue(float value, float dpi)
		{
			// This scales from the 96 dpi baseline. For example, 10 at 144 dpi gives 10 * 1.5 =
			// 15, and 10 at 120 dpi gives 12.5.
			return (value) * (dpi/DpiHelper.DpiForFontSize100);
		}

		/// <summary>
		/// Caculates the displayed font value given the passed in float and dpi
		/// </summary>
		/// <param name="value">The float value to calculate.</param>
		/// <param name="dpi">The dpi.</param>
		public static int GetIntValue(float value, float dpi)
		{                                         
			// The cast truncates toward zero, not rounding. For example, 10 at 120 dpi gives 12.5,
			// which becomes 12.
			return (int)DpiHelper.GetFloatValue(value, dpi);
		}
	}
}
