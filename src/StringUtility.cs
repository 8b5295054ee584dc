/*
 * Formats seconds as m:ss, or as hh:mm:ss by padding hours and minutes before the minute
 * formatter.
 */
using UnityEngine;

public class StringUtility 
{
    public static string TimeToStringMinutes(float time)
    {
        // The cast truncates fractions first: 125.7 seconds gives 2:05.
        int minutes = (int)time / 60;
        int secs = (int)time % 60;
        string text = minutes.ToString() + ":";
        if (secs < 10)
        {
            text += "0";
        }
        text += secs.ToString();
        return text;
    }

    public static string TimeToStringHours(float time)
    {
        int hours = (int)time / 3600;
        time -= hours * 3600;
        string text = string.Empty;
        if (hours < 10)
        {
            text += "0";
        }
        text += hours.ToString();
        text += ":";
        // Pads single-digit minutes: 3725 seconds leaves 125 here, giving 01:02:05.
        if (time / 60f < 10f)
        {
            text += "0";
        }
        text += StringUtility.TimeToStringMinutes(time);
        return text;
    }
}
