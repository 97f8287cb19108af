namespace Core
{
	public interface GameScript
	{
		void __nabfbd10daf8965c8860b3582(string response);
	}
}
