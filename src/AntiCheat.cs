/*
 * Catches game-speed and position tampering. CheckTimeSpeed compares frame time summed from
 * Time.deltaTime with counted wall-clock second changes, and CheckMovement compares the start
 * point with the current position. Both share the reported flag and call ReportCheat once per run
 * of failed checks.
 */
using UnityEngine;

public class AntiCheat : MonoBehaviour 
{
	public static int timeDiff ;

	private static int lastSecond;

	private static int secondCount ;

	private static float elapsedTime ;

	private static bool reported = false;

	private const int CheatTimeSpeed = 0;

	private const int CheatMovement = 1;

	private const int CheatOther = 2;




	void Start () 
	{
		lastSecond = System.DateTime.Now.Second;
		elapsedTime = 1f;
	}

	public static void CheckTimeSpeed()
	{
		if(lastSecond != System.DateTime.Now.Second)
		{
			secondCount++;
			// elapsedTime starts at 1, so at normal speed timeDiff stays near 1. For example,
			// after 5 second changes with 8.4 s of frame time summed, (int)9.4 - 5 = 4, which is
			// over 2 and is reported.
			timeDiff = (int)elapsedTime - secondCount;
			if(timeDiff >2)
			{
				if(!reported)
				{
					reported=true;
					ReportCheat(CheatTimeSpeed);
				}
			}
			else
			{
				reported=false;
			}
			lastSecond = System.DateTime.Now.Second;
		}
		elapsedTime += Time.deltaTime;
		
	}

	//检测起点
	public static void CheckMovement()
	{
		if(App.Dialogs.OptionsScreen.soundEnabled&&Core.GameScreen.FrameCounter%10==1)
		{
			// The check runs on frames where FrameCounter % 10 == 1, and only while soundEnabled
			// is set.
			if((int)Vector2.Distance(new Vector2((float)Game.GameBootstrap.Connection.StartX,(float)Game.GameBootstrap.Connection.StartY),new Vector2((float)Game.GameBootstrap.Connection.PositionX,(float)Game.GameBootstrap.Connection.PositionY))>5)
			{
				if(!reported)
				{
					reported=true;
					ReportCheat(CheatMovement);
				}
			}
			else
			{
				reported=false;
			}
		}
	}

	public static void ReportCheat(int code)
	{
		Debug.LogError(code);
		Network.PacketSender4.GetInstance ().SendErrorCode ((byte)code);
	}


}
