// Stand-in for Managed DirectX's DirectSound: there is no sound device on this machine. It holds
// only the members the program calls. A buffer reads its .wav file's RIFF/WAVE header to learn how
// long the sound lasts, and each Play writes "play <file name>" to standard output in place of
// the sound, so a run shows in order what would be heard.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
	public enum CooperativeLevel
	{
		Priority
	}

	public enum BufferPlayFlags
	{
		Default
	}

	public struct BufferStatus
	{
		private bool playing;

		internal BufferStatus(bool playing)
		{
			this.playing = playing;
		}

		public bool Playing
		{
			get { return playing; }
		}
	}

	public class Device
	{
		public void SetCooperativeLevel(Control owner, CooperativeLevel level)
		{
		}
	}

	public class SecondaryBuffer : IDisposable
	{
		private string fileName;
		private long lengthTicks;
		private long playUntil;
		private bool disposed;

		/// <summary>
		/// Opens the named file, relative to the working directory; a missing file or one that is
		/// not a RIFF/WAVE file throws.
		/// </summary>
		public SecondaryBuffer(string fileName, Device device)
		{
			this.fileName = fileName;
			using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
			{
				if (readId(reader) != "RIFF")
					throw new InvalidDataException(fileName + " is not a RIFF file");
				reader.ReadInt32();
				if (readId(reader) != "WAVE")
					throw new InvalidDataException(fileName + " is not a WAVE file");
				int byteRate = 0;
				while (true)
				{
					string id = readId(reader);
					int size = reader.ReadInt32();
					if (id == "fmt ")
					{
						byte[] format = reader.ReadBytes(size);
						if (format.Length < 16)
							throw new EndOfStreamException(fileName + " has a short format chunk");
						byteRate = BitConverter.ToInt32(format, 8);
					}
					else if (id == "data")
					{
						if (byteRate <= 0)
							throw new InvalidDataException(fileName + " has no format before its data");
						lengthTicks = (long)((double)size / byteRate * Stopwatch.Frequency);
						return;
					}
					else
					{
						reader.BaseStream.Seek(size, SeekOrigin.Current);
					}
					if (size % 2 == 1)
						reader.BaseStream.Seek(1, SeekOrigin.Current);
				}
			}
		}

		private static string readId(BinaryReader reader)
		{
			byte[] id = reader.ReadBytes(4);
			if (id.Length < 4)
				throw new EndOfStreamException("the file ends inside its header");
			return Encoding.ASCII.GetString(id);
		}

		public BufferStatus Status
		{
			get
			{
				checkDisposed();
				return new BufferStatus(Stopwatch.GetTimestamp() < playUntil);
			}
		}

		/// <summary>
		/// Starts the sound from its beginning.
		/// </summary>
		public void Play(int priority, BufferPlayFlags flags)
		{
			checkDisposed();
			playUntil = Stopwatch.GetTimestamp() + lengthTicks;
			Console.WriteLine("play " + fileName);
		}

		public void Stop()
		{
			playUntil = 0;
		}

		public void Dispose()
		{
			disposed = true;
			playUntil = 0;
		}

		private void checkDisposed()
		{
			if (disposed)
				throw new ObjectDisposedException(fileName);
		}
	}
}
