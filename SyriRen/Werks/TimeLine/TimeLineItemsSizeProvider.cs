/*
 * Computes the pixel sizes used to lay out a timeline grid. Base sizes defined for 96 DPI are
 * scaled by the ratio of a given DPI to 96. The constructor is private, and both CreateInstance
 * overloads pass the same base values: one takes an explicit DPI and the other reads the system
 * DPI.
 */
namespace SyriRen.Werks.TimeLine
{
	public class TimeLineItemsSizeProvider
	{
		#region Variables

		
		public readonly int GridMarginTop;
		public readonly int GridMarginBottom;
		public readonly int GridMarginLeft; 
		public readonly int GridMarginRight;
		public readonly int GridHeaderHeight;
		public readonly int GridRowHeight;
		public readonly int GridColumnWidth;
		public readonly int ScrollZoneWidth;
		public readonly int CamControlsWidth;
		public readonly int CamControlsLeft;
		public readonly float ScaleCoeff;

		#endregion

		#region Functions

		/// <summary>
		/// The default parameter values match the values both factory methods pass explicitly.
		/// </summary>
		private TimeLineItemsSizeProvider(float dpiX =  96, 
											int gridMarginTop = 12, 
											int gridMarginBottom = 14, 
											int gridMarginLeft = 125, 
											int gridMarginRight = 8, 
											int gridHeaderHeight = 34, 
											int gridRowHeight = 16, 
											int gridColumnWidth = 60, 
											int scrollZoneWidth = 27, 
											int camControlsWidth = 107, 
											int camControlsX = 15)
		{
			// The ratio is 1 at 96 DPI; at 144 DPI it is 1.5, so a left margin of 125 becomes 187.
			ScaleCoeff = dpiX / 96;
			// Each cast truncates toward zero, so 187.5 becomes 187, and scaled sizes can differ
			// by a pixel from rounding.
			GridMarginTop = (int)(gridMarginTop * ScaleCoeff);
			GridMarginBottom = (int)(gridMarginBottom * ScaleCoeff);
			GridMarginLeft = (int)(gridMarginLeft * ScaleCoeff);
			GridMarginRight = (int)(gridMarginRight * ScaleCoeff);
			GridHeaderHeight = (int)(gridHeaderHeight * ScaleCoeff);
			GridRowHeight = (int)(gridRowHeight * ScaleCoeff);
			GridColumnWidth = (int)(gridColumnWidth * ScaleCoeff);
			ScrollZoneWidth = (int)(scrollZoneWidth * ScaleCoeff);
			CamControlsWidth = (int)(camControlsWidth * ScaleCoeff);
			CamControlsLeft = (int) (camControlsX * ScaleCoeff);
		}

		public static TimeLineItemsSizeProvider CreateInstance(float dpi)
		{
			return new TimeLineItemsSizeProvider(dpi, 12, 14, 125, 8, 34, 16, 60, 27, 107, 15);
		}

		public static TimeLineItemsSizeProvider CreateInstance()
		{
			return new TimeLineItemsSizeProvider(Utilities.DpiHelper.GetSystemDpi(), 12, 14, 125, 8, 34, 16, 60, 27, 107, 15);
		}
		#endregion Functions




	}
}
