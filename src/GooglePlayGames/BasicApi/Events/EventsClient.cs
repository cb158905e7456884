/*
 * Declares event visibility and the events client: it fetches all events, or one event by id, from
 * the cache or the network, with each answer passed to a callback together with a status. It also
 * increments an event by an unsigned step count.
 */
#pragma warning disable 824

namespace GooglePlayGames.BasicApi.Events
{

#region EventVisibility
public enum EventVisibility
{
	Hidden = 1,
	Revealed
}
#endregion

#region IEventsClient

public interface IEventsClient
{
	void FetchAllEvents(global::GooglePlayGames.BasicApi.DataSource source, global::System.Action<ResponseStatus, global::System.Collections.Generic.List<IEvent>> callback);

	void FetchEvent(global::GooglePlayGames.BasicApi.DataSource source, global::System.String eventId, global::System.Action<ResponseStatus, IEvent> callback);

	void IncrementEvent(global::System.String eventId, global::System.UInt32 stepsToIncrement);
}
#endregion
}
