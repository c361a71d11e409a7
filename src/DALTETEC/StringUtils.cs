namespace DALTETEC.Core
{
	public static class StringUtils
	{
		/// <summary>
		/// Formats a time as minutes and seconds, "02:05" for 125. Despite the name the value is in
		/// seconds, which is what both callers pass; bShowHundredths appends them, "02:05.50".
		/// </summary>
		public static string MillisecondsToTime(float fSeconds, bool bShowHundredths)
		{
			int iHundredths = (int)(fSeconds * 100.0f);

			string strTime = string.Format("{0:00}:{1:00}", iHundredths / 6000, (iHundredths / 100) % 60);
			if (bShowHundredths)
			{
				strTime += string.Format(".{0:00}", iHundredths % 100);
			}

			return strTime;
		}
	}
}
