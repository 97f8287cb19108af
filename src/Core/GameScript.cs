namespace Core
{
	public interface GameScript
	{
		void OnResponse(string response);
	}
}
