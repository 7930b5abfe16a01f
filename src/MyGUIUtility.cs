/*
 * Formats a number of seconds as short text for labels.
 */
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public static class MyGUIUtility
{
	/// <summary>
	/// Splits the seconds into days, hours, minutes and seconds and writes only the non-zero parts,
	/// each with a letter suffix. For example, 90061 gives "1D1H1M1S", 3600 gives "1H", and 0 gives
	/// an empty string.
	/// </summary>
	public static string ExchangeSecondsToLabelText(int seconds, bool isLowercase = false)
	{
		int day = seconds / 86400;
		int hour = (seconds % 86400)/3600;
		int miniute = (seconds % 3600)/60;
		int second = (seconds %60);
		
		string labelText  = string.Empty;
		if(day != 0)
		{
			labelText = labelText + day + (isLowercase ? "d" : "D");
		}
		
		if(hour != 0)
		{
			labelText =	labelText + hour + (isLowercase ? "h" : "H");
		}
		
		if(miniute != 0)
		{
			labelText =	labelText + miniute + (isLowercase ? "m" : "M");
		}
		
		if(second != 0)
		{
			labelText =	labelText +second + (isLowercase ? "s" : "S");
		}
		
		return labelText;
	}


	/// <summary>
	/// Picks the largest non-zero unit and shows the remainder as a fraction of it, with days
	/// folded into hours. For example, 5400 gives 1.5 plus the "hour" text, 90 gives 1.5 plus
	/// "minute", 45 gives 45 plus "seconds", and 0 gives an empty string.
	/// </summary>
	public static string ExchangeSecondsToOnePartText(int seconds)
	{
		int day = seconds / 86400;
		int hour = (seconds % 86400)/3600;
		int miniute = (seconds % 3600)/60;
		int second = (seconds %60);
		
		string labelText  = string.Empty;
		if(day != 0 || hour != 0)
		{
			
			// The float is not rounded, so 4000 seconds shows as 1.111111 hours.
			float h = day * 24 + hour;
			if(miniute != 0 || second != 0)
			{
				float m = 0;
				m = (float)(miniute * 60 + second);
				m /= 3600;
				h = h + m;
			}
			
			labelText = h + LanguageManager.GetInstance().GetText("hour");
 		}
		else if(miniute != 0)
		{
			
			float m = miniute;
			if(second != 0)
			{
				float s = 0;
				s = (float)second / 60;
				m = m + s;
			}
			
			labelText = m + LanguageManager.GetInstance().GetText("minute");
			
		}
		else if(second != 0)
		{
			labelText = second + LanguageManager.GetInstance().GetText("seconds");
		}
		
		return labelText;
	}
}
