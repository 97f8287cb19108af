namespace App.Core
{
	// a screen with a chat line: the chat box (EventBus) and the emoticon panel (ScrollPanel) hand it the text to send
	public interface IGameScreen
	{
		void Say(string text);
	}
}
