/*
 * Receives a remote endpoint's messages as raw bytes, each flagged reliable or not, and is told
 * when that endpoint disconnects.
 */
#pragma warning disable 824

namespace GooglePlayGames.BasicApi.Nearby
{

#region IMessageListener

public interface IMessageListener
{
	void OnMessageReceived(global::System.String remoteEndpointId, System.Byte[] data, global::System.Boolean isReliableMessage);

	void OnRemoteEndpointDisconnected(global::System.String remoteEndpointId);
}
#endregion
}
