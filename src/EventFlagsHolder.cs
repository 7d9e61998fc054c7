using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The timed events the server has switched on (for example "61", Children's Day), each with the
/// time it ends on the server clock.
/// </summary>
public class EventFlagsHolder
{
    private Dictionary<string, DateTime> eventEndTimes;

    public EventFlagsHolder()
    {
        this.eventEndTimes = new Dictionary<string, DateTime>();
    }

    /// <summary>
    /// Replaces the events with the array's: each entry is {id, endTime} or just the id. An event
    /// with no readable end time stays on until the next load.
    /// </summary>
    public void LoadFromJson(JSONArray events)
    {
        this.eventEndTimes.Clear();
        if (events == null)
        {
            return;
        }
        foreach (JSONValue entry in events)
        {
            if (entry.Str != null)
            {
                this.eventEndTimes[entry.Str] = DateTime.MaxValue;
                continue;
            }
            JSONObject eventObj = entry.Obj;
            if (eventObj == null || string.IsNullOrEmpty(eventObj.GetString("id")))
            {
                continue;
            }
            DateTime endTime;
            string endTimeString = eventObj.GetString("endTime");
            if (string.IsNullOrEmpty(endTimeString) ||
                !DateTime.TryParse(endTimeString, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out endTime))
            {
                endTime = DateTime.MaxValue;
            }
            this.eventEndTimes[eventObj.GetString("id")] = endTime;
        }
    }

    /// <summary>
    /// On while the event is listed and its end time has not come.
    /// </summary>
    public bool IsEventActive(string id)
    {
        DateTime endTime;
        return this.eventEndTimes.TryGetValue(id, out endTime) && TimeManager.Instance.GetCurrentTime() < endTime;
    }

    /// <summary>
    /// default(DateTime) for an event that is not listed or has no end time.
    /// </summary>
    public DateTime GetEventEndTime(string id)
    {
        DateTime endTime;
        if (this.eventEndTimes.TryGetValue(id, out endTime) && endTime != DateTime.MaxValue)
        {
            return endTime;
        }
        return default(DateTime);
    }
}
