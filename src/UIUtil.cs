/*
 * Formats second counts as zero-padded "HH : MM : SS" or "MM : SS" text, and turns a date string
 * into the seconds left until that date.
 */
using System;
using UnityEngine;

public class UIUtil {

    /// <summary>
    /// E.g. 3725 gives "01 : 02 : 05"; hours do not wrap at 24, so 100 hours shows as "100".
    /// </summary>
    public static string ShowTimeHour(long t){
        string timeStr = string.Empty;
        int hour = (int)(t / 3600);
        if (hour < 10)
        {
            timeStr += "0";
        }
        timeStr = string.Concat(timeStr, hour.ToString(), " : ");
        int minute = (int)((t - hour * 3600) / 60);
        if (minute < 10)
        {
            timeStr += "0";
        }
        timeStr = string.Concat(timeStr, minute.ToString(), " : ");
        int second = (int)((t - hour * 3600) % 60);
        if (second < 10)
        {
            timeStr += "0";
        }
        timeStr += second.ToString();
        return timeStr;
    }

    /// <summary>
    /// E.g. 125 gives "02 : 05"; minutes are not wrapped into hours.
    /// </summary>
    public static string ShowTimeMinute(int t){
        string timeStr = string.Empty;

        int minute = t / 60;
        if (minute < 10)
        {
            timeStr += "0";
        }
        timeStr = string.Concat(timeStr, minute.ToString(), " : ");
        int second = (t -  minute * 60) % 60;
        if (second < 10)
        {
            timeStr += "0";
        }
        timeStr += second.ToString();
        return timeStr;
    }
        
	public static string GetDateDiff(string date_count_donw){
		long add = 0; 
		long time_diff = 0;
		if (date_count_donw.Equals ("Done")) {
			return date_count_donw;
		}

		// Convert.ToDateTime throws on text it cannot parse, so any input other than "Done" must
		// be a valid date.
		DateTime dateExpire = Convert.ToDateTime(date_count_donw);
		// Ticks divided by 10,000,000 gives whole seconds; both sides use the same base, so their
		// difference is the seconds left.
		long unixExpireSec = dateExpire.Ticks/10000000L + add;

		long nowSec = DateTime.Now.Ticks/10000000L;
		// Once the date is reached, the method returns "Done", which later calls pass straight
		// through.
		if(nowSec>=unixExpireSec){
			return "Done";
		}
		time_diff = unixExpireSec - nowSec;
		return time_diff.ToString ();
	}

}
