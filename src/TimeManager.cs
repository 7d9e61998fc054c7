/*
 * Stores the offset between server time and local UTC, and adds it to the clock so callers get
 * server-aligned time.
 */
using System;

public class TimeManager : Singleton<TimeManager> {
    private TimeSpan timeDelta;

    public void NormalizeTimeFromServerTime(DateTime time) {
        // Example: a server clock 5 seconds ahead of local UTC gives a delta of +5 s. Until this
        // is called the delta is zero.
        timeDelta = time.Subtract(DateTime.UtcNow);
        Logger.Log("normalized local time with servertime, delta: " + timeDelta);
    }

    /// <summary>
    /// 获取本地时间与服务器时间的差值
    /// </summary>
    /// <returns></returns>
    public TimeSpan GetServerTimeDelta() {
        return timeDelta;
    }

    public DateTime GetCurrentTime() {
        return DateTime.UtcNow + timeDelta;
    }

    public static string ParseTimeToString(DateTime time) {
        // Uses 24-hour time with milliseconds, written in the current culture.
        return time.ToString("yyyy-MM-dd HH:mm:ss.fff");
    }
}
