/*
 * Declares one parameterless Execute operation for implementers to provide.
 */
namespace Core
{
	public interface IResettable
	{
		void Execute();
	}
}
