namespace Game
{
	public class GameSession
	{
	}
}
