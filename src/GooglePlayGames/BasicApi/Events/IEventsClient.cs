/*
 * Events client contract: fetch all events or one by id from a chosen DataSource, with results
 * passed to status callbacks, and increment an event by an unsigned step count.
 */
using System;
using System.Collections.Generic;
namespace GooglePlayGames.BasicApi.Events
{
	public interface IEventsClient
	{

		void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

		void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

		void IncrementEvent(string eventId, uint stepsToIncrement);
	}
}
