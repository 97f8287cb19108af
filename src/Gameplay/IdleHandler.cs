/*
 * Gives GameMessageRouter a handler for sub-kind 3 that does nothing, so those messages are
 * consumed without effect.
 */
namespace Gameplay
{
	using Network;
	public class IdleHandler : App.Core.GameMessageRouter
	{
		private static IdleHandler instance;
		public static IdleHandler GetInstance2()
		{
			if (instance != null)
			{
				return instance;
			}
			return instance = new IdleHandler();
		}
		public new void HandleNoop(Packet packet)
		{
		}
	}
}
