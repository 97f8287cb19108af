/*
 * Plays music and sound effects and keeps a key/value table tied to clips stored on disk.
 * Initialize builds the Channels table of SoundChannel objects by numeric id, then LoadPairTable
 * reads the stored table and caches a clip for each key. Music goes through the single AudioSource
 * on Main.MainBehaviour, and effects go through the channels. Clips are cached in three parallel
 * lists of names, raw bytes and built AudioClips that share one index. Ids and keys with no clip,
 * or with values that differ from the stored table, are sent to the server through PacketSender4.
 */
using System ;
using System.Collections ;
using System.IO ;
using UnityEngine ;


namespace Core
{
	public class AudioManager
	{
		/// <summary>
		/// Keyed by the int ids from the Register methods. It stays null until Initialize runs on a
		/// compact device, so every method that reads it first checks isCompactDevice.
		/// </summary>
		public static Hashtable Channels ;

		public static bool StopRequested = false ;

		public static bool IsPlaying = false ;

		static int lastQueued = -1 ;

		/// <summary>
		/// The id of the clip last put on the AudioSource. PlayClip returns early when asked for
		/// this id again, and PlaySound sets it to -1 so the next PlayClip call restarts music.
		/// </summary>
		static int currentTrack = -1 ;

		public static int Mode = 0 ;

		public static int QueuedId ;

		public static bool Enabled = false ;

		/// <summary>
		/// The sum of the value column, summed by LoadPairTable. The += on a short narrows back to
		/// short, so a large sum wraps instead of throwing.
		/// </summary>
		public static short TotalWeight ;

		/// <summary>
		/// Each row is {key, value}. It is null when no stored table could be read.
		/// </summary>
		public static short[][] Pairs ;

		/// <summary>
		/// clipNames, clipBytes and clips grow together, so index i in each refers to the same
		/// clip.
		/// </summary>
		static ObjectList clipBytes = null ;

		static ObjectList clips ;

		static ObjectList clipNames ;

		/// <summary>
		/// Channels must be created before the Register calls, because Add on a null table throws.
		/// A new table is built on each call, so a repeat call does not hit duplicate keys.
		/// </summary>
		public static void Initialize ()
		{
			if (!Main.isCompactDevice)
				return ;
			Channels = new Hashtable () ;
			RegisterLoopGroup () ;
			RegisterFirstGroup () ;
			RegisterSecondGroup () ;
			RegisterLastGroup () ;
			LoadPairTable () ;
		}

		/// <summary>
		/// Sends the byte 1 when the given total differs from TotalWeight.
		/// </summary>
		public static void CheckTotalWeight (short total)
		{
			if (total != TotalWeight)
				Network.PacketSender4.GetInstance ().SendByteP (1) ;
		}

		/// <summary>
		/// Linear scan that returns the value of the first row with a matching key. For example,
		/// with {{5,10},{7,3}}, key 7 gives 3. It returns -1 when nothing matches or the table is
		/// null.
		/// </summary>
		public static short GetPairValue (short key)
		{
			if (Pairs == null)
				return -1 ;
			for (
			int
			index = 0; index < Pairs.Length; index++) {
				if (key == Pairs [index] [0])
					return Pairs [index] [1] ;
			}

			return -1 ;
		}

		/// <summary>
		/// Sends the key of each incoming row that is missing from the current Pairs or has a
		/// different value there, then replaces Pairs with the whole new array. For example, old
		/// {{1,2}} and new {{1,2},{3,4}} sends only 3. Keys are cast to sbyte, so values outside
		/// -128..127 wrap.
		/// </summary>
		public static void ApplyPairs (short[][] pairs)
		{
			for (
			int
			index = 0; index < pairs.Length; index++) {
				bool found = false ;
				if (Pairs != null) {
					for (
					int
					current = 0; current < Pairs.Length; current++) {
						if (pairs [index] [0] == Pairs [current] [0]) {
							found = true ;
							if (pairs [index] [1] == Pairs [current] [1])
								break ;
							Network.PacketSender4.GetInstance ().SendSbyteCompact ((sbyte)pairs [index] [0]) ;
							break ;
						}
					}
				}

				if (!found)
					Network.PacketSender4.GetInstance ().SendSbyteCompact ((sbyte)pairs [index] [0]) ;
			}

			Pairs = pairs ;
		}

		/// <summary>
		/// Same comparison as ApplyPairs, but the full short key is sent through SendShortLogged,
		/// so no narrowing happens.
		/// </summary>
		public static void ApplyPairsDirect (short[][] pairs)
		{
			for (
			int
			index = 0; index < pairs.Length; index++) {
				bool found = false ;
				if (Pairs != null) {
					for (
					int
					current = 0; current < Pairs.Length; current++) {
						if (pairs [index] [0] == Pairs [current] [0]) {
							found = true ;
							if (pairs [index] [1] == Pairs [current] [1])
								break ;
							Network.PacketSender4.GetInstance ().SendShortLogged (pairs [index] [0]) ;
							break ;
						}
					}
				}

				if (!found)
					Network.PacketSender4.GetInstance ().SendShortLogged (pairs [index] [0]) ;
			}

			Pairs = pairs ;
		}

		/// <summary>
		/// The clip is found by id as text. When neither the cache nor disk has it, the id goes to
		/// the server and nothing plays. The loop setting of the AudioSource is left as the last
		/// call set it.
		/// </summary>
		public static void PlayStoredClip (string name, sbyte id)
		{
			if (!Main.isCompactDevice)
				return ;
			if (App.Dialogs.OptionsScreen.GetInstance ().settings [2] == 1)
				return ;
			int
			index = FindClipIndex ("" + id) ;
			if (index == -1) {
				Network.PacketSender4.GetInstance ().SendSbyteCompact (id) ;
				return ;
			}

			PlayClip ((byte[])clipBytes.GetAt (index), (int)id) ;
		}

		/// <summary>
		/// The stored format is an int count followed by count pairs of shorts, key then value.
		/// Each key's bytes are loaded from Logger. When they are missing, all of PrefsStorage is
		/// cleared and caching is skipped, but the row stays in Pairs and its value still counts
		/// toward TotalWeight.
		/// </summary>
		public static void LoadPairTable ()
		{
			TotalWeight = 0 ;
			Pairs = null ;
			ResourceReader reader = Network.ItemCatalog.GetReader (App.Localization.StringResources.GetString134 ()) ;
			if (reader == null)
				return ;
			int
			count = reader.ReadInt () ;
			Pairs = new short[count][] ;
			for (
			int
			index = 0; index < count; index++) {
				short
				key = reader.ReadShort () ;
				Pairs [index] = new short[] {
					key,
					reader.ReadShort ()
				}
				;
				TotalWeight += Pairs [index] [1] ;
				byte[]
				data = Logger.LoadBytes ("" + key, false) ;
				if (data == null) {
					PrefsStorage.DeleteAll () ;
					continue ;
				}

				CacheClip (data, (sbyte)key) ;
			}
		}

		/// <summary>
		/// Rewrites the stored table. Every row with a matching key gets the new value, or a new
		/// row is appended when none matches. Then the table is saved and the clip bytes are
		/// written under the key. For example, stored {{1,2}} and StorePair(3,4,…) saves count 2
		/// with rows {1,2},{3,4}. With no stored table, count is 0 and only the new row is written.
		/// The in-memory Pairs is not changed here.
		/// </summary>
		public static void StorePair (short key, short value, byte[] data)
		{
			Game.SbyteReader
			writer = new Game.SbyteReader () ;
			bool
			found = false ;
			int
			count = 0 ;
			short[][]
			table = null ;
			ResourceReader reader = Network.ItemCatalog.GetReader (App.Localization.StringResources.GetString134 ()) ;
			if (reader != null) {
				count = reader.ReadInt () ;
				table = new short[count][] ;
				for (
				int
				index = 0; index < count; index++) {
					short
					storedKey = reader.ReadShort () ;
					short
					storedValue = reader.ReadShort () ;
					if (key == storedKey) {
						storedValue = value ;
						found = true ;
					}

					table [index] = new short[] {
						storedKey,
						storedValue
					}
					;
				}
			}

			if (found) {
				writer.WriteInt32 (count) ;
				for (
				int
				index = 0; index < count; index++) {
					writer.WriteInt16 (table [index] [0]) ;
					writer.WriteInt16 (table [index] [1]) ;
				}
			} else {
				writer.WriteInt32 (count + 1) ;
				for (int index = 0; index < count; index++) {
					writer.WriteInt16 (table [index] [0]) ;
					writer.WriteInt16 (table [index] [1]) ;
				}

				writer.WriteInt16 (key) ;
				writer.WriteInt16 (value) ;
			}

			PrefsStorage.Save (App.Localization.StringResources.GetString134 (), writer.ReadSbytes ()) ;
			Logger.SaveBytes ("" + key, data) ;
		}


		/// <summary>
		/// Linear search by name, falling back to loading from disk. The name must parse as an
		/// sbyte, so sbyte.Parse throws for ids above 127 or below -128.
		/// </summary>
		public static int FindClipIndex (string name)
		{
			if (clipNames == null)
				clipNames = new ObjectList () ;
			for (
			int
			index = 0; index < clipNames.GetCount (); index++) {
				if (((string)clipNames.GetAt (index)).Equals (name))
					return index ;
			}

			// On a miss the list lengths grow only if the file exists, so the returned index is
			// either -1 or the new last slot.
			return LoadClipFromDisk (sbyte.Parse (name)) ;
		}

		/// <summary>
		/// Reads a file named by the id under persistentDataPath. It appends the name, bytes and
		/// built clip to the three lists and returns the new last index, or -1 when the file is
		/// absent.
		/// </summary>
		public static int LoadClipFromDisk (sbyte id)
		{
			if (clipBytes == null) {
				clipBytes = new ObjectList () ;
				clipNames = new ObjectList () ;
				clips = new ObjectList () ;
			}

			string
			path = Path.Combine (Application.persistentDataPath, "" + id) ;
			if (File.Exists (path)) {
				clipNames.Add ("" + id) ;
				WWW
				request = new WWW (App.Localization.StringResources.GetString135 () + path) ;
				// Spins until the request finishes, so the calling frame is held until the bytes
				// are available.
				for (; !request.isDone; )
					;
				clipBytes.Add (request.bytes) ;
				clips.Add (ToClip (new WavReader (request.bytes), "" + id)) ;
				return clipNames.GetCount () - 1 ;
			}

			return -1 ;
		}

		/// <summary>
		/// Appends without checking for an existing name. A repeated id adds a second entry, but
		/// FindClipIndex still returns the first one. The clip is built from the bytes passed in.
		/// </summary>
		public static void CacheClip (byte[] data, sbyte id)
		{
			if (clipBytes == null) {
				clipBytes = new ObjectList () ;
				clipNames = new ObjectList () ;
				clips = new ObjectList () ;
			}

			clipNames.Add ("" + id) ;
			clipBytes.Add (data) ;
			string
			path = Path.Combine (Application.persistentDataPath, "" + id) ;
			WWW
			request = new WWW (App.Localization.StringResources.GetString135 () + path) ;
			for (; !request.isDone; )
				;
			clips.Add (ToClip (new WavReader (data), "" + id)) ;
		}

		// a clip the server sent (-69), read by WavReader: its samples, the channels interleaved
		static AudioClip ToClip (WavReader wav, string name)
		{
			// For example, with 2 channels, frame 3's left sample lands at index 6 and its right
			// sample at index 7. With 1 channel, only index frame is written.
			float[] samples = new float[wav.GetFrameCount () * wav.GetChannels ()] ;
			for (int frame = 0; frame < wav.GetFrameCount (); frame++) {
				samples [frame * wav.GetChannels ()] = wav.GetLeft () [frame] ;
				if (wav.GetChannels () == 2)
					samples [frame * 2 + 1] = wav.GetRight () [frame] ;
			}
			// The length passed to Create is the frame count per channel, not the total sample
			// count. With the last argument false, the clip is created all at once rather than
			// streamed.
			AudioClip clip = AudioClip.Create (name, wav.GetFrameCount (), wav.GetChannels (), wav.GetSampleRate (), false) ;
			clip.SetData (samples, 0) ;
			return clip ;
		}

		/// <summary>
		/// Skipped when settings[2] is 1. The bytes come from Logger under the id, and a loop value
		/// of 1 makes the track repeat.
		/// </summary>
		public static void PlayMusic (short id, int loop)
		{
			if (App.Dialogs.OptionsScreen.GetInstance ().settings [2] == 1)
				return ;
			PlayClip (Logger.LoadBytes ("" + id, false), (int)id, loop) ;
		}

		/// <summary>
		/// Calling again with the current id does nothing, so music is not restarted. ResetChannels
		/// stops the source and zeroes the loop channels before the new clip is set. GetClip can
		/// return null when no clip is found, and that null is assigned to the source.
		/// </summary>
		static void PlayClip (byte[] data, int id, int loop)
		{
			if (currentTrack == id)
				return ;
			currentTrack = id ;
			ResetChannels () ;
			Main.MainBehaviour.GetComponent <AudioSource> ().clip = GetClip (data, id) ;
			if (loop == 1)
				Main.MainBehaviour.GetComponent <AudioSource> ().loop = true ;
			else
				Main.MainBehaviour.GetComponent <AudioSource> ().loop = false ;
			Main.MainBehaviour.GetComponent <AudioSource> ().Play () ;
			IsPlaying = true ;
		}

		
		/// <summary>
		/// Same as the three-argument form, but it leaves AudioSource.loop unchanged.
		/// </summary>
		static void PlayClip (byte[] data, int id)
		{
			if (currentTrack == id)
				return ;
			currentTrack = id ;
			ResetChannels () ;
			Main.MainBehaviour.GetComponent <AudioSource> ().clip = GetClip (data, id) ;
			Main.MainBehaviour.GetComponent <AudioSource> ().Play () ;
			IsPlaying = true ;
		}

		/// <summary>
		/// The lookup goes through FindClipIndex by id, which may load from disk. It returns null
		/// when the id has no clip.
		/// </summary>
		public static AudioClip GetClip (byte[] data, int id)
		{
			int index = FindClipIndex ("" + id) ;
			if (index == -1)
				return null ;
			return (AudioClip)clips.GetAt (index) ;
		}
		
		/// <summary>
		/// Treats the input as 4-byte big-endian floats. On little-endian hosts each group is
		/// reversed in place, so the caller's array is changed. Each value is divided by about
		/// 2^31. A length that is not a multiple of 4 drops the trailing bytes.
		/// </summary>
		static float[] ToFloatSamples (byte[] data)
		{
			float[]
			samples = new float[data.Length / 4] ;
			for (
			int
			index = 0; index < samples.Length; index++) {
				if (BitConverter.IsLittleEndian)
					Array.Reverse (data, index * 4, 4) ;
				samples [index] = BitConverter.ToSingle (data, index * 4) / 2.1474836e+09f ;
			}

			return samples ;
		}

		/// <summary>
		/// Skipped when settings[3] is 1. An unknown id or a channel that reports busy plays
		/// nothing.
		/// </summary>
		public static void TriggerChannel (int id)
		{
			if (!Main.isCompactDevice)
				return ;
			if (App.Dialogs.OptionsScreen.GetInstance ().settings [3] == 1)
				return ;
			SoundChannel
			channel = (SoundChannel)Channels [id] ;
			if (channel == null || channel.IsBusy ())
				return ;
			channel.Play () ;
		}

		public static void SetVolume (float volume)
		{
			Main.MainBehaviour.GetComponent <AudioSource> ().volume = volume ;
		}

		/// <summary>
		/// Only sets the two flags and does not touch the AudioSource itself.
		/// </summary>
		public static void RequestStop ()
		{
			StopRequested = true ;
			IsPlaying = false ;
		}

		/// <summary>
		/// Skipped when settings[2] is 1, and when the channel is missing or busy.
		/// </summary>
		public static void PlaySound (int id)
		{
			if (!Main.isCompactDevice)
				return ;
			if (App.Dialogs.OptionsScreen.GetInstance ().settings [2] == 1)
				return ;
			SoundChannel
			channel = (SoundChannel)Channels [id] ;
			if (channel == null)
				return ;
			if (channel == null || channel.IsBusy ())
				return ;
			// While music plays, the first request for a new id is only queued and a stop is
			// requested. A later call with the same id, while music is still playing, skips this
			// branch and plays.
			if (Main.MainBehaviour.GetComponent <AudioSource> ().isPlaying == true && QueuedId != id) {
				QueuedId = id ;
				RequestStop () ;
				return ;
			}

			IsPlaying = true ;
			ResetChannels () ;
			// A full volume of 1 or more is dropped to 0 before the effect plays.
			if (Main.MainBehaviour.GetComponent <AudioSource> ().volume >= 1f)
				Main.MainBehaviour.GetComponent <AudioSource> ().volume = 0f ;
			channel.Play () ;
			QueuedId = -1 ;
			// Clearing currentTrack makes the next PlayClip call treat any id as new and start the
			// music again.
			currentTrack = -1 ;
		}

		/// <summary>
		/// Relies on RegisterLoopGroup having added ids 80 to 89. A missing key gives null from the
		/// Hashtable indexer, and the member access then throws.
		/// </summary>
		public static void ResetChannels ()
		{
			if (!Main.isCompactDevice)
				return ;
			Main.MainBehaviour.GetComponent <AudioSource> ().Stop () ;
            ((SoundChannel)Channels [80]).ElapsedTime = 0;
            ((SoundChannel)Channels [82]).ElapsedTime = 0;
            ((SoundChannel)Channels [84]).ElapsedTime = 0;
            ((SoundChannel)Channels [83]).ElapsedTime = 0;
            ((SoundChannel)Channels [81]).ElapsedTime = 0;
            ((SoundChannel)Channels [85]).ElapsedTime = 0;
            ((SoundChannel)Channels [87]).ElapsedTime = 0;
            ((SoundChannel)Channels [88]).ElapsedTime = 0;
            ((SoundChannel)Channels [86]).ElapsedTime = 0;
            ((SoundChannel)Channels [89]).ElapsedTime = 0;
		}

		/// <summary>
		/// A state of 1 disables, stops and rewinds every loop channel. Any other value only clears
		/// Disabled and does not start them.
		/// </summary>
		public static void SetLoopState (int state)
		{
			if (!Main.isCompactDevice)
				return ;
			foreach (SoundChannel channel in Channels.Values) {
				if (!channel.IsLoop)
					continue ;
				channel.Disabled = state == 1 ;
				if (channel.Disabled) {
					channel.Stop () ;
                    channel.ElapsedTime = 0;
                }
			}
		}

		/// <summary>
		/// Same as SetLoopState, but for the channels that are not looping.
		/// </summary>
		public static void SetOneShotState (int state)
		{
			if (!Main.isCompactDevice)
				return ;
			foreach (SoundChannel channel in Channels.Values) {
				if (channel.IsLoop)
					continue ;
				channel.Disabled = state == 1 ;
				if (channel.Disabled) {
					channel.Stop () ;
                    channel.ElapsedTime = 0;
                }
			}
		}

		/// <summary>
		/// Hashtable.Add throws on a duplicate key, so ids must stay distinct across all four
		/// Register methods.
		/// </summary>
		public static void RegisterFirstGroup ()
		{
			Channels.Add (0, new SoundChannel (App.Localization.StringResources.GetString136 ())) ;
			Channels.Add (1, new SoundChannel (App.Localization.StringResources.GetString137 ())) ;
			Channels.Add (2, new SoundChannel (App.Localization.StringResources.GetString138 ())) ;
			Channels.Add (3, new SoundChannel (App.Localization.StringResources.GetString139 ())) ;
			Channels.Add (4, new SoundChannel (App.Localization.StringResources.GetString140 ())) ;
			Channels.Add (5, new SoundChannel (App.Localization.StringResources.GetString141 ())) ;
			Channels.Add (6, new SoundChannel (App.Localization.StringResources.GetString142 ())) ;
			Channels.Add (7, new SoundChannel (App.Localization.StringResources.GetString143 ())) ;
			Channels.Add (8, new SoundChannel (App.Localization.StringResources.GetString144 ())) ;
			Channels.Add (9, new SoundChannel (App.Localization.StringResources.GetString145 ())) ;
			Channels.Add (10, new SoundChannel (App.Localization.StringResources.GetString146 ())) ;
			Channels.Add (11, new SoundChannel (App.Localization.StringResources.GetString147 ())) ;
			Channels.Add (12, new SoundChannel (App.Localization.StringResources.GetString148 ())) ;
		}

		/// <summary>
		/// Ids 55 and 57 are not registered, so PlaySound and TriggerChannel with them do nothing.
		/// </summary>
		public static void RegisterSecondGroup ()
		{
			Channels.Add (30, new SoundChannel (App.Localization.StringResources.GetString149 ())) ;
			Channels.Add (31, new SoundChannel (App.Localization.StringResources.GetString150 ())) ;
			Channels.Add (32, new SoundChannel (App.Localization.StringResources.GetString151 ())) ;
			Channels.Add (33, new SoundChannel (App.Localization.StringResources.GetString152 ())) ;
			Channels.Add (34, new SoundChannel (App.Localization.StringResources.GetString153 ())) ;
			Channels.Add (35, new SoundChannel (App.Localization.StringResources.GetString154 ())) ;
			Channels.Add (36, new SoundChannel (App.Localization.StringResources.GetString155 ())) ;
			Channels.Add (37, new SoundChannel (App.Localization.StringResources.GetString156 ())) ;
			Channels.Add (38, new SoundChannel (App.Localization.StringResources.GetString157 ())) ;
			Channels.Add (39, new SoundChannel (App.Localization.StringResources.GetString158 ())) ;
			Channels.Add (40, new SoundChannel (App.Localization.StringResources.GetString159 ())) ;
			Channels.Add (41, new SoundChannel (App.Localization.StringResources.GetString160 ())) ;
			Channels.Add (42, new SoundChannel (App.Localization.StringResources.GetString161 ())) ;
			Channels.Add (43, new SoundChannel (App.Localization.StringResources.GetString162 ())) ;
			Channels.Add (44, new SoundChannel (App.Localization.StringResources.GetString163 ())) ;
			Channels.Add (45, new SoundChannel (App.Localization.StringResources.GetString164 ())) ;
			Channels.Add (46, new SoundChannel (App.Localization.StringResources.GetString165 ())) ;
			Channels.Add (47, new SoundChannel (App.Localization.StringResources.GetString166 ())) ;
			Channels.Add (48, new SoundChannel (App.Localization.StringResources.GetString167 ())) ;
			Channels.Add (49, new SoundChannel (App.Localization.StringResources.GetString168 ())) ;
			Channels.Add (50, new SoundChannel (App.Localization.StringResources.GetString169 ())) ;
			Channels.Add (51, new SoundChannel (App.Localization.StringResources.GetString170 ())) ;
			Channels.Add (52, new SoundChannel (App.Localization.StringResources.GetString171 ())) ;
			Channels.Add (53, new SoundChannel (App.Localization.StringResources.GetString172 ())) ;
			Channels.Add (54, new SoundChannel (App.Localization.StringResources.GetString173 ())) ;
			Channels.Add (56, new SoundChannel (App.Localization.StringResources.GetString174 ())) ;
		}

		/// <summary>
		/// The ten channels built with the two extra true flags are the ones ResetChannels rewinds
		/// and SetLoopState controls.
		/// </summary>
		public static void RegisterLoopGroup ()
		{
			Channels.Add (80, new SoundChannel (App.Localization.StringResources.GetString175 (), true, true)) ;
			Channels.Add (81, new SoundChannel (App.Localization.StringResources.GetString176 (), true, true)) ;
			Channels.Add (82, new SoundChannel (App.Localization.StringResources.GetString177 (), true, true)) ;
			Channels.Add (83, new SoundChannel (App.Localization.StringResources.GetString178 (), true, true)) ;
			Channels.Add (84, new SoundChannel (App.Localization.StringResources.GetString179 (), true, true)) ;
			Channels.Add (85, new SoundChannel (App.Localization.StringResources.GetString180 (), true, true)) ;
			Channels.Add (86, new SoundChannel (App.Localization.StringResources.GetString181 (), true, true)) ;
			Channels.Add (87, new SoundChannel (App.Localization.StringResources.GetString182 (), true, true)) ;
			Channels.Add (88, new SoundChannel (App.Localization.StringResources.GetString183 (), true, true)) ;
			Channels.Add (89, new SoundChannel (App.Localization.StringResources.GetString184 (), true, true)) ;
		}

		public static void RegisterLastGroup ()
		{
			Channels.Add (70, new SoundChannel (App.Localization.StringResources.GetString185 ())) ;
			Channels.Add (71, new SoundChannel (App.Localization.StringResources.GetString186 ())) ;
			Channels.Add (72, new SoundChannel (App.Localization.StringResources.GetString187 ())) ;
			Channels.Add (73, new SoundChannel (App.Localization.StringResources.GetString188 ())) ;
		}

		/// <summary>
		/// These constants mirror the channel ids used in the Register methods.
		/// </summary>
		public const int ClipSlot0 = 0 ;

		public const int ClipSlot1 = 1 ;

		public const int ClipSlot2 = 2 ;

		public const int ClipSlot3 = 3 ;

		public const int ClipSlot4 = 4 ;

		public const int ClipSlot5 = 5 ;

		public const int ClipSlot6 = 6 ;

		public const int ClipSlot7 = 7 ;

		public const int ClipSlot8 = 8 ;

		public const int ClipSlot9 = 9 ;

		public const int ClipSlot10 = 10 ;

		public const int ClipSlot11 = 11 ;

		public const int ClipSlot12 = 12 ;

		public const int ClipSlot30 = 30 ;

		public const int ClipSlot31 = 31 ;

		public const int ClipSlot32 = 32 ;

		public const int ClipSlot33 = 33 ;

		public const int ClipSlot34 = 34 ;

		public const int ClipSlot35 = 35 ;

		public const int ClipSlot36 = 36 ;

		public const int ClipSlot37 = 37 ;

		public const int ClipSlot38 = 38 ;

		public const int ClipSlot39 = 39 ;

		public const int ClipSlot40 = 40 ;

		public const int ClipSlot41 = 41 ;

		public const int ClipSlot42 = 42 ;

		public const int ClipSlot43 = 43 ;

		public const int ClipSlot44 = 44 ;

		public const int ClipSlot45 = 45 ;

		public const int ClipSlot46 = 46 ;

		public const int ClipSlot47 = 47 ;

		public const int ClipSlot48 = 48 ;

		public const int ClipSlot49 = 49 ;

		public const int ClipSlot50 = 50 ;

		public const int ClipSlot51 = 51 ;

		public const int ClipSlot52 = 52 ;

		public const int ClipSlot53 = 53 ;

		public const int ClipSlot54 = 54 ;

		public const int ClipSlot55 = 55 ;

		public const int ClipSlot56 = 56 ;

		public const int ClipSlot57 = 57 ;

		public const int ClipSlot70 = 70 ;

		public const int ClipSlot71 = 71 ;

		public const int ClipSlot72 = 72 ;

		public const int ClipSlot73 = 73 ;

		public const int ClipSlot80 = 80 ;

		public const int ClipSlot81 = 81 ;

		public const int ClipSlot82 = 82 ;

		public const int ClipSlot83 = 83 ;

		public const int ClipSlot84 = 84 ;

		public const int ClipSlot85 = 85 ;

		public const int ClipSlot86 = 86 ;

		public const int ClipSlot87 = 87 ;

		public const int ClipSlot88 = 88 ;

		public const int ClipSlot89 = 89 ;
		
	}
}
