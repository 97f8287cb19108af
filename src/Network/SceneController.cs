namespace Network
{
	using Core;

	public class SceneController
	{
		public class ReturnToMainCallback : IResettable
		{
			public void Execute()
			{
				new App.Dialogs.LoginScreen.ResetSessionAction().Execute();
			}
		}
	}
}
