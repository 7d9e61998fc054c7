/*
 * Rate-limits gift requests per social user: each send records the current TimeManager time, and a
 * new request to the same user is dropped until 60 minutes have passed. Cooldowns live only in the
 * in-memory dictionary, which ClearCooldowns empties.
 */
using System;
using System.Collections.Generic;

using Monsu.JSON;

public class GiftRequestHandler
{
	private readonly TimeManager tmngr;
	private readonly Dictionary<SocialUserInformation, DateTime> lastRequestSent =
		new Dictionary<SocialUserInformation, DateTime>();
	
	public GiftRequestHandler(TimeManager timeManager)
	{
		tmngr = timeManager;
	}
	
	public void LoadCooldownsFromJson(JSONObject json)
	{
	}
	
	public DateTime GetLastRequestSentTime(SocialUserInformation id)
	{
		// Users never sent a request report DateTime with zero ticks.
		return lastRequestSent.ContainsKey(id) ? lastRequestSent[id] : new DateTime(0);
	}
	
	public bool HasCooldownActive(SocialUserInformation id)
	{
		if (!lastRequestSent.ContainsKey(id))
			return false;
		
		DateTime lastDateSent = lastRequestSent[id];
		var timeSpan = tmngr.GetCurrentTime().Subtract(lastDateSent);
		return timeSpan.TotalMinutes < 60;
	}
	
	public void SendGiftRequestToUser(SocialUserInformation id)
	{
		if (HasCooldownActive(id))
			return;
		
		GameController.Instance.ServerHandler.SendGiftRequest(id, RequestServerResponse);
		// The time is recorded right after the send call, regardless of the status later logged by
		// RequestServerResponse.
		lastRequestSent[id] = tmngr.GetCurrentTime();
	}
	
	public void ClearCooldowns()
	{
		lastRequestSent.Clear();
	}
	
	protected void RequestServerResponse(string userId, bool status)
	{
		Logger.Log("sending request to " + userId + (status ? " succeeded." : " failed."));
	}
}
