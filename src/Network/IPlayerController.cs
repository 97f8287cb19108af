/*
 * Receives packets through HandleMessage and exposes three parameterless queue operations.
 */
using Core;
namespace Network
{
	public interface IPlayerController
	{
		void HandleMessage(Packet packet);

		void FlushPending();

		void FlushAll();

		void ClearQueue();
	}
}
