using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A ticking component: after delay seconds it calls its callback, then again every interval
/// seconds for as long as its GameObject lives (interval 0 or less: once). The callback gets the
/// seconds since StartTimer. Also formats times for display (server times are Unix seconds).
/// </summary>
public class Timer : MonoBehaviour
{
    public delegate void TimeTickDel(float time);

    private TimeTickDel _onTick;
    private float _delay;
    private float _interval;
    private float _elapsed;
    private float _nextTick;
    private bool _running;

    public static Timer Create(GameObject go, TimeTickDel onTick, float delay = 0, float interval = 1)
    {
        Timer timer = go.AddComponent<Timer>();
        timer._onTick = onTick;
        timer._delay = delay;
        timer._interval = interval;
        return timer;
    }

    public void StartTimer()
    {
        _elapsed = 0;
        _nextTick = _delay;
        _running = true;
    }

    private void Update()
    {
        if (!_running)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        if (_elapsed < _nextTick)
        {
            return;
        }
        if (_interval > 0)
        {
            _nextTick += _interval;
            if (_nextTick <= _elapsed)
            {
                _nextTick = _elapsed + _interval;
            }
        }
        else
        {
            _running = false;
        }
        if (_onTick != null)
        {
            _onTick(_elapsed);
        }
    }

    #region Formatting
    private static DateTime ToLocal(long seconds)
    {
        return BJUtility.ToDataTimeSec(seconds);
    }

    /// <summary>A duration as "HH:MM:SS"; with showHour false an hour-less duration is "MM:SS".
    /// Negative durations count as zero.</summary>
    public static string GetFormatTime(long seconds, bool showHour = true)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        long hours = seconds / 3600;
        long minutes = seconds % 3600 / 60;
        long secs = seconds % 60;
        if (!showHour && hours == 0)
        {
            return string.Format("{0:00}:{1:00}", minutes, secs);
        }
        return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, secs);
    }

    /// <summary>Seconds since midnight as a clock face, "HH:MM".</summary>
    public static string GetFormatTimeByWatch(long secondsOfDay)
    {
        secondsOfDay = ((secondsOfDay % 86400) + 86400) % 86400;
        return string.Format("{0:00}:{1:00}", secondsOfDay / 3600, secondsOfDay % 3600 / 60);
    }

    /// <summary>Month and day of a server time, "MM/dd".</summary>
    public static string GetData(long time)
    {
        return ToLocal(time).ToString("MM'/'dd", CultureInfo.InvariantCulture);
    }

    /// <summary>Year of a server time, "yyyy".</summary>
    public static string GetYear(long time)
    {
        return ToLocal(time).ToString("yyyy", CultureInfo.InvariantCulture);
    }

    /// <summary>When a record happened: "HH:mm:ss", with the date in front when withDate,
    /// without seconds when withSeconds is false.</summary>
    public static string GetRecordTimes(long time, bool withDate = false, bool withSeconds = true)
    {
        string format = (withDate ? "yyyy'-'MM'-'dd " : string.Empty) + (withSeconds ? "HH':'mm':'ss" : "HH':'mm");
        return ToLocal(time).ToString(format, CultureInfo.InvariantCulture);
    }

    /// <summary>How long ago lastTime was, in its largest unit: "3d", "5h" or "12m" (days only
    /// with showDays, hours only with showHours).</summary>
    public static string GetOffLineTimes(long lastTime, bool showDays = true, bool showHours = true)
    {
        long span = GameManager.GetInstance().GetCurrentTime() - lastTime;
        if (span < 0)
        {
            span = 0;
        }
        if (showDays && span >= 86400)
        {
            return span / 86400 + "d";
        }
        if (showHours && span >= 3600)
        {
            return span / 3600 + "h";
        }
        return Math.Max(1, span / 60) + "m";
    }
    #endregion
}
