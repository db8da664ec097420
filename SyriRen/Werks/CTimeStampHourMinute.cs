/*
 * Holds a time of day as a byte hour and a byte minute, with ordering, minute-of-day arithmetic
 * and conversion to a DateTime. Neither the constructors nor the setters check the ranges.
 */
using System;

namespace SyriRen.Werks
{
	public class CTimeStampHourMinute
	{
		#region Members

		private byte m_u8Hour;
		private byte m_u8Minute;
		#endregion Members

		#region Functions
		public CTimeStampHourMinute(byte u8Hour, byte u8Minute)
		{
			m_u8Hour = u8Hour;
			m_u8Minute = u8Minute;
		}
		public CTimeStampHourMinute(CTimeStampHourMinute ExistingTSHM)
		{
			m_u8Hour = ExistingTSHM.u8Hour;
			m_u8Minute = ExistingTSHM.u8Minute;
		}

		#region Getter / Setter
		public byte u8Hour
		{
			get { return m_u8Hour; }
			set { m_u8Hour = value; }
		}
		public byte u8Minute
		{
			get { return m_u8Minute; }
			set { m_u8Minute = value; }
		}
		#endregion Getter / Setter

		/// <summary>
		/// Compares hours first and looks at minutes only when the hours are equal, returning -1, 0
		/// or 1.
		/// </summary>
		public int Compare(CTimeStampHourMinute hm2)
		{
			if (m_u8Hour < hm2.m_u8Hour) return -1;
			else if (m_u8Hour > hm2.m_u8Hour) return 1;
			else
			{
				if (m_u8Minute < hm2.m_u8Minute) return -1;
				else if (m_u8Minute > hm2.m_u8Minute) return 1;
				else return 0;
			}
		}

		public short MinuteOfDay()
		{
			// For example, 13:45 gives 13 * 60 + 45 = 825.
			return (short)((m_u8Hour * 60) + m_u8Minute);
		}
		public string GetFormattedTimeString()
		{
			//Beware, this is hard-coded/ hocus-pocus-viande-fondue
			return SyriRenCultureManager.FormatCulture.DateTimeFormat.ShortTimePattern;
		}
		/// <summary>
		/// The date part is fixed, so only the time of day is meaningful; an hour above 23 or a
		/// minute above 59 makes the DateTime constructor throw ArgumentOutOfRangeException.
		/// </summary>
		public DateTime GetDateTime()
		{
			//For SyriRen, this is a hack! of course, should really now rewrite this, but 
			//	this works and it's quick!
			DateTime dtNow = new DateTime(2003, 12, 24, (int)m_u8Hour, (int)m_u8Minute, 0);
			return dtNow;
		}

		#endregion Functions
	}
}
