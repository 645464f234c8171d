/*
 * Exposes a read-only IsConnected flag and a CheckNetworkConnection call that implementations
 * define.
 */
namespace TelriLia.interfaces
{
    public interface INetworkConnection
    {
        bool IsConnected { get; }
        void CheckNetworkConnection();
    }
}
