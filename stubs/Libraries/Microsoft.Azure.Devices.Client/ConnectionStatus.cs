// Stand-in for the connection types of Microsoft.Azure.Devices.Client: TransportType, ConnectionStatus, its reasons and handler.
namespace Microsoft.Azure.Devices.Client
{
    /// <summary>Asked-for transport. The stand-in always speaks MQTT 5 over plain TCP to the hub stand-in, whatever is asked.</summary>
    public enum TransportType
    {
        Amqp_WebSocket_Only,
    }

    public enum ConnectionStatus
    {
        /// <summary>Open: events can be sent and direct methods arrive.</summary>
        Connected,
        /// <summary>The link was lost and the retry policy gives up (or allows no retry).</summary>
        Disconnected,
        /// <summary>Closed by CloseAsync.</summary>
        Disabled,
        /// <summary>The link was lost; reconnecting as the retry policy says.</summary>
        Disconnected_Retrying,
    }

    public enum ConnectionStatusChangeReason
    {
        Connection_Ok,
        Communication_Error,
        Retry_Expired,
        Client_Close,
    }

    public delegate void ConnectionStatusChangesHandler(ConnectionStatus status, ConnectionStatusChangeReason reason);
}
