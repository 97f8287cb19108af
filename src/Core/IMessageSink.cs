/*
 * Declares one callback, Invoke, which receives a URL string.
 */
namespace Core
{
	public interface IMessageSink
	{
		void Invoke(string url);
	}
}
