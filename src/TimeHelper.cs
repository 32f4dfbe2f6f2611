/*
 * Time utilities: the current Unix time in milliseconds, and a seconds count formatted by its
 * largest nonzero unit.
 */
using System;
using UnityEngine;

public class TimeHelper
{
	public static long Now()
	{
		DateTime epoch = new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);
		return (long)Math.Round((DateTime.UtcNow - epoch).TotalMilliseconds);
	}

    public static string SecondToString(int input)
    {
        int secondsLeft = input;
        // 90061 gives 1 day, leaving 3661, then 1 hour, 1 minute and 1 second, so "1d 01:01:01";
        // 125 gives "2:05".
        int day = secondsLeft / 86400;
        secondsLeft %= 86400;
        int hour = secondsLeft / 3600;
        secondsLeft %= 3600;
        int minutes = secondsLeft / 60;
        secondsLeft %= 60;
        int seconds = secondsLeft;


        if (day > 0)
        {
            return string.Format("{0}d {1:00}:{2:00}:{3:00}", day, hour, minutes, seconds);
        }
        else if (hour > 0)
        {
            return string.Format("{1}:{2:00}:{3:00}", day, hour, minutes, seconds);
        }
        else {
            return string.Format("{2}:{3:00}", day, hour, minutes, seconds);
        }
    }
}
