/*
 * Loads, plays and stops audio clips in 20 fixed slots. Each slot pairs a clip with a GameObject
 * that carries an AudioSource. Calls from the thread named Main.mainThreadName act at once. Calls
 * from other threads post one request into shared static fields and poll until ProcessPending,
 * running on the main thread, carries it out and resets the operation code to 0. Load, play and
 * stop share one pending slot, so a second caller is logged and dropped.
 */
using System.Threading;
using App.Localization;
using UnityEngine;
namespace Core
{
	public class AudioPlayer
	{
		/// <summary>
		/// Posts a load as operation 2 and waits up to 100 sleeps of 5 ms each. If the main thread
		/// clears the code by the third check, i is 2 and the log reports 10 ms.
		/// </summary>
		private static void QueueLoad(string path, int index)
		{
			if (AudioPlayer.pendingOp != 0)
			{
				Debug.LogError(StringResources.GetString30() + path + StringResources.GetString31() + AudioPlayer.pendingPath);
				return;
			}
			AudioPlayer.pendingPath = path;
			AudioPlayer.pendingIndex = index;
			AudioPlayer.pendingOp = 2;
			int i;
			for (i = 0; i < 100; i++)
			{
				Thread.Sleep(5);
				if (AudioPlayer.pendingOp == 0)
				{
					break;
				}
			}
			if (i == 100)
			{
				Debug.LogError(StringResources.GetString32() + path);
				return;
			}
			Debug.Log(StringResources.GetString33() + path + StringResources.GetString34() + i * 5 + StringResources.GetString35());
		}
		private static void LoadClip(string path, int index)
		{
			AudioPlayer.Clips[index] = (AudioClip)Resources.Load(path, typeof(AudioClip));
			GameObject gameObject = new GameObject();
			// The parent object found by name must exist, because the lookup's result is
			// dereferenced directly.
			gameObject.transform.SetParent(GameObject.Find(StringResources.GetString36()).transform);
			gameObject.AddComponent<AudioSource>();
			AudioPlayer.Sources[index] = gameObject;
		}
		public static void Play(float volume, int index)
		{
			if (Thread.CurrentThread.Name == Main.mainThreadName)
			{
				AudioPlayer.PlayClip(volume, index);
				return;
			}
			AudioPlayer.QueuePlay(volume, index);
		}
		public static void QueuePlay(float volume, int index)
		{
			if (AudioPlayer.pendingOp != 0)
			{
				Debug.LogError(StringResources.GetString37());
				return;
			}
			AudioPlayer.pendingVolume = volume;
			AudioPlayer.pendingIndex = index;
			AudioPlayer.pendingOp = 3;
			int i;
			for (i = 0; i < 100; i++)
			{
				Thread.Sleep(5);
				if (AudioPlayer.pendingOp == 0)
				{
					break;
				}
			}
			if (i == 100)
			{
				Debug.LogError(StringResources.GetString38());
				return;
			}
			Debug.Log(StringResources.GetString39() + i * 5 + StringResources.GetString35());
		}
		/// <summary>
		/// Throws if the slot was never loaded, since its source entry stays null until LoadClip
		/// fills it; StopClip, by contrast, skips empty slots.
		/// </summary>
		public static void PlayClip(float volume, int index)
		{
			AudioPlayer.Sources[index].GetComponent<AudioSource>().PlayOneShot(AudioPlayer.Clips[index], volume);
		}
		public static void Stop2(int index)
		{
			if (Thread.CurrentThread.Name == Main.mainThreadName)
			{
				AudioPlayer.StopClip(index);
				return;
			}
			AudioPlayer.QueueStop(index);
		}
		public static void QueueStop(int index)
		{
			if (AudioPlayer.pendingOp != 0)
			{
				Debug.LogError(StringResources.GetString40());
				return;
			}
			AudioPlayer.pendingIndex = index;
			AudioPlayer.pendingOp = 4;
			int i;
			for (i = 0; i < 100; i++)
			{
				Thread.Sleep(5);
				if (AudioPlayer.pendingOp == 0)
				{
					break;
				}
			}
			if (i == 100)
			{
				Debug.LogError(StringResources.GetString41());
				return;
			}
			Debug.Log(StringResources.GetString42() + i * 5 + StringResources.GetString35());
		}
		public static void StopClip(int index)
		{
			if (AudioPlayer.Sources[index] != null)
			{
				AudioPlayer.Sources[index].GetComponent<AudioSource>().Stop();
			}
		}
		/// <summary>
		/// Operation codes are 0 idle, 1 running, 2 load, 3 play and 4 stop. Setting 1 first keeps
		/// the waiting thread polling until the work returns. Each branch ends at 0, so only one
		/// request runs per call.
		/// </summary>
		public static void ProcessPending()
		{
			if (AudioPlayer.pendingOp == 2)
			{
				AudioPlayer.pendingOp = 1;
				AudioPlayer.LoadClip(AudioPlayer.pendingPath, AudioPlayer.pendingIndex);
				AudioPlayer.pendingOp = 0;
			}
			if (AudioPlayer.pendingOp == 3)
			{
				AudioPlayer.pendingOp = 1;
				AudioPlayer.PlayClip(AudioPlayer.pendingVolume, AudioPlayer.pendingIndex);
				AudioPlayer.pendingOp = 0;
			}
			if (AudioPlayer.pendingOp == 4)
			{
				AudioPlayer.pendingOp = 1;
				AudioPlayer.StopClip(AudioPlayer.pendingIndex);
				AudioPlayer.pendingOp = 0;
			}
		}
		/// <summary>
		/// Despite its name, this overload only loads the clip and creates its source; sound starts
		/// only through Play(float,int) afterwards.
		/// </summary>
		public static void Play(string path, int index)
		{
			if (Thread.CurrentThread.Name == Main.mainThreadName)
			{
				AudioPlayer.LoadClip(path, index);
				return;
			}
			AudioPlayer.QueueLoad(path, index);
		}
		public static AudioClip[] Clips = new AudioClip[20];
		public static GameObject[] Sources = new GameObject[20];
		private const int SleepMillis = 5;
		private const int MaxTries = 100;
		private static int pendingOp;
		private static int pendingIndex;
		private static string pendingPath;
		private static float pendingVolume;
	}
}
