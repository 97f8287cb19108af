/*
 * Connection contract: connect to a host and port, check connection state, send packets, and
 * register a listener.
 */
using Core;
namespace Network
{
	public interface IControllerHost
	{
		bool IsConnected();

		void SetListener(IPlayerController listener);

		void Connect(string host, int port);

		void Send(Packet packet);
	}
}
