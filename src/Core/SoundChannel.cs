using UnityEngine;

namespace Core
{
	public class SoundChannel
	{
		public string Name;

		public bool IsLoop;

		public bool Preload;

		public bool Disabled;

		public float ElapsedTime;

		private AudioSource source;

		public SoundChannel(string name) : this(name, false, false)
		{
		}

		public SoundChannel(string name, bool isLoop, bool preload)
		{
			Name = name;
			IsLoop = isLoop;
			Preload = preload;
			if (preload)
			{
				Load();
			}
		}

		private void Load()
		{
			if (source == null)
			{
				source = Main.MainBehaviour.gameObject.AddComponent<AudioSource>();
				source.clip = (AudioClip)Resources.Load(Name, typeof(AudioClip));
				source.loop = IsLoop;
			}
		}

		public bool IsBusy()
		{
			return source != null && source.isPlaying;
		}

		public void Play()
		{
			if (Disabled)
			{
				return;
			}
			Load();
			ElapsedTime = 0;
			source.Play();
		}

		public void Stop()
		{
			if (source != null)
			{
				source.Stop();
			}
		}
	}
}
