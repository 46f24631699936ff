/*
 * Pairs a display name with two DirectSound secondary buffers, each loaded from a wave file on a
 * shared device. One buffer holds the clip's sound and the other a spoken name. The sound buffer
 * can be played, stopped, polled and reloaded, while the name buffer can only be played.
 */
using Microsoft.DirectX.DirectSound;

namespace Bluebird
{
	public class Clip
	{
		private string name;
		private string soundfile;
		private string namefile;
		private SecondaryBuffer soundBuf;
		private SecondaryBuffer nameBuf;
		private Device AppDevice;

		//
		// default no-args used to create a null clip
		//
		public Clip()
		{
			name = null;
			soundfile = null;
			namefile = null;
			soundBuf = null;
		}

		// 
		// Full-parameter constructor initializes all data for the clip
		//                            
		public Clip(Device AppDevice, string name, string soundfile, string namefile)
		{
			this.name = name;
			this.soundfile = soundfile;
			this.namefile = namefile;
			this.AppDevice = AppDevice;
			// Both buffers are loaded here, so each clip keeps its own copies of both files on the
			// given device.
			soundBuf = new SecondaryBuffer(soundfile,AppDevice);
			nameBuf = new SecondaryBuffer(namefile,AppDevice);
		}
		public string getName()
		{
			return name;
		}

		public void playSound()
		{
			soundBuf.Play(0,BufferPlayFlags.Default);

		}
		public void playName()
		{
			nameBuf.Play(0,BufferPlayFlags.Default);
		}
		public void stop()
		{
			soundBuf.Stop();
		}
		public bool stillPlaying()
		{
			return soundBuf.Status.Playing;
		}
		public void disposeBuffer()
		{
			if (soundBuf != null)
			{
				soundBuf.Dispose();
				soundBuf=null;
			}
			// Reloading from soundfile leaves a fresh buffer ready, so later playSound calls start
			// from the beginning.
			soundBuf = new SecondaryBuffer(soundfile, AppDevice);
		}
	}
}
