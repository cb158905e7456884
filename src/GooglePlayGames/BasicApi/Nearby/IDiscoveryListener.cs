/*
 * Notified when a nearby endpoint is found, with its details, and when an endpoint is lost, by id.
 */
#pragma warning disable 824

namespace GooglePlayGames.BasicApi.Nearby
{

#region IDiscoveryListener

public interface IDiscoveryListener
{
	void OnEndpointFound(global::GooglePlayGames.BasicApi.Nearby.EndpointDetails discoveredEndpoint);

	void OnEndpointLost(global::System.String lostEndpointId);
}
#endregion
}
