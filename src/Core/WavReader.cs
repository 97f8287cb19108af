/*
 * Parses a WAV byte array of 16-bit little-endian PCM into float arrays, one for the left or mono
 * channel and one for the right channel when stereo. The constructor reads fixed header offsets,
 * walks the chunks to find the sample data and converts each sample pair of bytes into a float.
 */
using System ;
using System.IO ;
using UnityEngine ;

namespace Core
{
	[Serializable]
	public class TrackSetting
	{
		public string TrackName ;

		public int Priority ;
	}

	public class WavReader
	{
		private float[] _left ;

		private float[] _right ;

		private int _channels ;

		private int _frameCount ;

		private int _sampleRate ;
        
		/// <summary>
		/// Joins the two bytes into a signed 16-bit value and scales it. For example, 0x00,0x80
		/// gives -32768, which is -1.0, and 0xFF,0x7F gives 32767/32768, about 0.99997.
		/// </summary>
		private static float ToSample (byte low, byte high)
		{
			return (float)((short)((int)high << 8 | (int)low)) / 32768f ;
		}

		/// <summary>
		/// Reads four bytes as a little-endian int starting at offset.
		/// </summary>
		private static int ReadInt32 (byte[] data, int offset = 0)
		{
			int
			value = 0 ;
			for (
			int
			index = 0; index < 4; index++) {
				value |= (int)data [offset + index] << index * 8 ;
			}

			return value ;
		}

		private static byte[] ReadFile (string path)
		{
			return File.ReadAllBytes (path) ;
		}

		public WavReader (string path) : this(WavReader.ReadFile (path))
		{
		}

		public WavReader (byte[] data)
		{
			// Channel count and sample rate are read at fixed offsets, which assumes the format
			// chunk sits right after the 12-byte RIFF header.
			this._channels = (int)data [22] ;
			this._sampleRate = WavReader.ReadInt32 (data, 24) ;
			int
			position = 12 ;
			// Starting at byte 12, each chunk whose id does not match is skipped by its
			// little-endian size. The loop runs until the id at position matches.
			while (data [position] != 100 || data [position + 1] != 97 || data [position + 2] != 116 || data [position + 3] != 97) {
				position += 4 ;
				int
				chunkSize = ((int)data [position] + (int)data [position + 1] * 256 + (int)data [position + 2] * 65536 + (int)data [position + 3] * 16777216) ;
				position += 4 + chunkSize ;
			}

			position += 4 ;
			int
			dataSize = WavReader.ReadInt32 (data, position) ;
			position += 4 ;
			// A negative size, or one running past the array, is clamped to the end. For example,
			// with 1000 bytes, samples starting at 44 and a stated size of 2000, 956 bytes are
			// read, giving 478 samples or 239 stereo frames.
			int
			dataEnd = (dataSize < 0 || dataSize > data.Length - position) ? data.Length : position + dataSize ;
			// Two bytes per sample, and stereo halves the count, so an odd trailing sample is
			// dropped.
			this._frameCount = (dataEnd - position) / 2 ;
			if (this._channels == 2) {
				this._frameCount /= 2 ;
			}

			this._left = new float[this._frameCount] ;
			if (this._channels == 2) {
				this._right = new float[this._frameCount] ;
			} else {
				this._right = null ;
			}

			int
			frame = 0 ;
			// For stereo the left and right samples alternate in the data, so position advances by
			// 4 per frame.
			while (frame < this._frameCount) {
				this._left [frame] = WavReader.ToSample (data [position], data [position + 1]) ;
				position += 2 ;
				if (this._channels == 2) {
					this._right [frame] = WavReader.ToSample (data [position], data [position + 1]) ;
					position += 2 ;
				}

				frame++ ;
			}
		}

		public override string ToString ()
		{
			return string.Format (App.Localization.StringResources.GetString189 (), new object[] {
				this._left,
				this._right,
				this._channels,
				this._frameCount,
				this._sampleRate
			}) ;
		}

		public float[] GetLeft ()
		{
			return this._left ;
		}

		internal void SetLeft (float[] value)
		{
			this._left = value ;
		}

		public float[] GetRight ()
		{
			return this._right ;
		}

		internal void SetRight (float[] value)
		{
			this._right = value ;
		}

		public int GetChannels ()
		{
			return this._channels ;
		}

		internal void SetChannels (int value)
		{
			this._channels = value ;
		}

		public int GetFrameCount ()
		{
			return this._frameCount ;
		}

		internal void SetFrameCount (int value)
		{
			this._frameCount = value ;
		}

		public int GetSampleRate ()
		{
			return this._sampleRate ;
		}

		internal void SetSampleRate (int value)
		{
			this._sampleRate = value ;
		}
	}
}
