/*
 * Static helpers that convert between DateTime and Unix seconds, format numbers and durations as
 * text, check for a day change against local time, and escape URLs.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class Utils
{
    static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    static readonly StringBuilder tempStringBuilder = new StringBuilder();
    static readonly string strCurrencyHeader = "{0:#,0}";

    public static int ConvertToTimestamp(DateTime value)
    {
        TimeSpan elapsedTime = value - Epoch;
        return (int)elapsedTime.TotalSeconds;
    }

    public static double ConvertToTimestampFloat(DateTime value)
    {
        TimeSpan elapsedTime = value - Epoch;
        return elapsedTime.TotalSeconds;
    }

    public static string GetCurrencyNumberString(int number)
    {
        // Clears the shared builder so text from an earlier call doesn't carry over.
        tempStringBuilder.Length = 0;
        // Groups thousands with the current culture's separator, so 1234567 becomes 1,234,567
        // under an en-US culture.
        tempStringBuilder.AppendFormat(strCurrencyHeader, number);
        return tempStringBuilder.ToString();
    }

    public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        return Epoch.AddSeconds(unixTimeStamp).ToUniversalTime();
    }

    public static string GetTimeFormat(int time)
    {
        // Under an hour shows minutes and seconds, so 125 becomes 02:05.
        if(time < 3600)
        {
            return string.Format("{0:00}:{1:00}", (time / 60),(time % 60));
        }
        else
        {
            if(time >= (24*60*60))
            {
                // From one day up, 90061 gives 1d:01:01:01.
                return string.Format("{0}d:{1:00}:{2:00}:{3:00}", (time/ 86400), (time / 3600) % 24, (time / 60) % 60, (time % 60));
            }
            else
            {
                // For example, 3725 gives 01:02:05.
                return string.Format("{0:00}:{1:00}:{2:00}", (time / 3600), (time / 60) % 60, (time%60));
            }
        }
    }

    public static bool IsDifferentDay(DateTime oldDateTime)
    {
        DateTime curDateTime = DateTime.Now;

        // Only a past time on a different calendar date counts, so future times return false.
        if (oldDateTime < curDateTime && (curDateTime.Year != oldDateTime.Year || curDateTime.Month != oldDateTime.Month || curDateTime.Day != oldDateTime.Day))
            return true;

        return false;
    }

    public static string EscapeURLFunction(string url)
    {
        // EscapeURL writes spaces as plus signs, and this swaps them for %20.
        return UnityEngine.WWW.EscapeURL(url).Replace("+", "%20");
    }
}
