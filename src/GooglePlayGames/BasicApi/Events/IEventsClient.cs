/*
 * Contract for incrementing an event by a step count and for fetching one event or all events,
 * each through a callback with a response status.
 */
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEventsClient
	{
		void IncrementEvent(string eventId,uint stepsToIncrement);
		
		void FetchEvent(
			DataSource source,
			string eventId,
			Action<ResponseStatus, IEvent> callback);
		
		void FetchAllEvents(
			DataSource source,
			Action<ResponseStatus, List<IEvent>> callback);
	}
}
