/*
 * A dialog of drum-pattern buttons for the measure at curMeasure. When a button gains focus, any
 * preview is stopped and a short name sound plays. A worker thread then waits for that name to end
 * and plays the pattern file in curWav. Clicking a button builds a Clip for it, appends the Clip
 * to measures[curMeasure], repaints the shared DisplayPanel and closes the form. soundBuffer and
 * soundThread are shared between the UI thread and the worker, and killSound must abort the worker
 * before it disposes the buffer.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;
using System.Threading;

namespace Bluebird
{
	public class drumChoices : System.Windows.Forms.Form
	{
		private Device ApplicationDevice = null;
		/// <summary>
		/// The caller's list of Measure objects, held by reference. Clips are added to it directly,
		/// and DisplayPanel is handed the same list.
		/// </summary>
		private ArrayList measures;
		private DisplayPanel myDisplayPanel;
		private int curMeasure = 0;
		/// <summary>
		/// Cursor row, passed unchanged to DisplayPanel.
		/// </summary>
		private int curClip;
		private System.Windows.Forms.Button Clip1;
		private System.Windows.Forms.Button Clip4;
		private System.Windows.Forms.Button Clip3;
		private System.Windows.Forms.Button Clip2;
		/// <summary>
		/// The buffer now previewing. It holds the name sound first, then the pattern once
		/// playSound swaps it in, and it is null after killSound.
		/// </summary>
		private SecondaryBuffer soundBuffer;
		/// <summary>
		/// clip1 to clip4 and cancelSound are only loaded in the constructor and released in
		/// Dispose.
		/// </summary>
		private SecondaryBuffer clip1 = null;
		private SecondaryBuffer clip2 = null;
		private SecondaryBuffer clip3 = null;
		private SecondaryBuffer clip4 = null;
		private SecondaryBuffer cancelSound = null;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button Clip8;
		private System.Windows.Forms.Button Clip7;
		private System.Windows.Forms.Button Clip6;
		private System.Windows.Forms.Button Clip5;
		private System.Windows.Forms.Button Clip10;
		private System.Windows.Forms.Button Clip9;
		
		/// <summary>
		/// Pattern file set for each button in Button_Enter and read by the worker after the name
		/// sound ends.
		/// </summary>
		private string curWav;
		private Thread soundThread = null;

		private System.ComponentModel.Container components = null;
		
		public drumChoices(int curM,ArrayList meas, DisplayPanel dp, int cc)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			myDisplayPanel = dp;
			curMeasure = curM;
			measures = meas;
			curClip = cc;

			//set up sound device and sound buffers
			ApplicationDevice = new Device();
			// Every buffer in this form, including those made in Button_Enter, is created on this
			// one device.
			ApplicationDevice.SetCooperativeLevel(this,CooperativeLevel.Priority); 

			// Starting with a loaded buffer gives the first killSound something to dispose.
			soundBuffer = new SecondaryBuffer("displayBlank.wav",ApplicationDevice);
			clip1 = new SecondaryBuffer("instrumentClip1.wav",ApplicationDevice);
			clip2 = new SecondaryBuffer("instrumentClip2.wav",ApplicationDevice);
			clip3 = new SecondaryBuffer("instrumentClip3.wav",ApplicationDevice);
			clip4 = new SecondaryBuffer("instrumentClip4.wav",ApplicationDevice);

			cancelSound = new SecondaryBuffer("instrumentCancel.wav",ApplicationDevice);
		}

		//
		// Clean up any resources being used
		//
		protected override void Dispose( bool disposing )
		{
			//stop any sound still playing
			killSound();
			//release the buffers made in the constructor
			clip1.Dispose();
			clip2.Dispose();
			clip3.Dispose();
			clip4.Dispose();
			cancelSound.Dispose();
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		//
		// default form init
		//
		private void InitializeComponent()
		{
			this.Cancel = new System.Windows.Forms.Button();
			this.Clip1 = new System.Windows.Forms.Button();
			this.Clip4 = new System.Windows.Forms.Button();
			this.Clip3 = new System.Windows.Forms.Button();
			this.Clip2 = new System.Windows.Forms.Button();
			this.Clip8 = new System.Windows.Forms.Button();
			this.Clip7 = new System.Windows.Forms.Button();
			this.Clip6 = new System.Windows.Forms.Button();
			this.Clip5 = new System.Windows.Forms.Button();
			this.Clip10 = new System.Windows.Forms.Button();
			this.Clip9 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// Cancel
			// 
			this.Cancel.AccessibleDescription = "cancel";
			this.Cancel.AccessibleName = "cancel";
			this.Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Cancel.Location = new System.Drawing.Point(440, 184);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(136, 80);
			this.Cancel.TabIndex = 11;
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.Button_Click);
			this.Cancel.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip1
			// 
			this.Clip1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip1.Location = new System.Drawing.Point(8, 8);
			this.Clip1.Name = "Clip1";
			this.Clip1.Size = new System.Drawing.Size(136, 80);
			this.Clip1.TabIndex = 1;
			this.Clip1.Text = "Drums Rock 1";
			this.Clip1.Click += new System.EventHandler(this.Button_Click);
			this.Clip1.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip4
			// 
			this.Clip4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip4.Location = new System.Drawing.Point(440, 8);
			this.Clip4.Name = "Clip4";
			this.Clip4.Size = new System.Drawing.Size(136, 80);
			this.Clip4.TabIndex = 4;
			this.Clip4.Text = "Drums Rock 4";
			this.Clip4.Click += new System.EventHandler(this.Button_Click);
			this.Clip4.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip3
			// 
			this.Clip3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip3.Location = new System.Drawing.Point(296, 8);
			this.Clip3.Name = "Clip3";
			this.Clip3.Size = new System.Drawing.Size(136, 80);
			this.Clip3.TabIndex = 3;
			this.Clip3.Text = "Drums Rock 3";
			this.Clip3.Click += new System.EventHandler(this.Button_Click);
			this.Clip3.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip2
			// 
			this.Clip2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip2.Location = new System.Drawing.Point(152, 8);
			this.Clip2.Name = "Clip2";
			this.Clip2.Size = new System.Drawing.Size(136, 80);
			this.Clip2.TabIndex = 2;
			this.Clip2.Text = "Drums Rock 2";
			this.Clip2.Click += new System.EventHandler(this.Button_Click);
			this.Clip2.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip8
			// 
			this.Clip8.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip8.Location = new System.Drawing.Point(440, 95);
			this.Clip8.Name = "Clip8";
			this.Clip8.Size = new System.Drawing.Size(136, 80);
			this.Clip8.TabIndex = 8;
			this.Clip8.Text = "Drums Beat Kick";
			this.Clip8.Click += new System.EventHandler(this.Button_Click);
			this.Clip8.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip7
			// 
			this.Clip7.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip7.Location = new System.Drawing.Point(296, 95);
			this.Clip7.Name = "Clip7";
			this.Clip7.Size = new System.Drawing.Size(136, 80);
			this.Clip7.TabIndex = 7;
			this.Clip7.Text = "Drums Beat 3";
			this.Clip7.Click += new System.EventHandler(this.Button_Click);
			this.Clip7.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip6
			// 
			this.Clip6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip6.Location = new System.Drawing.Point(152, 95);
			this.Clip6.Name = "Clip6";
			this.Clip6.Size = new System.Drawing.Size(136, 80);
			this.Clip6.TabIndex = 6;
			this.Clip6.Text = "Drums Beat 2";
			this.Clip6.Click += new System.EventHandler(this.Button_Click);
			this.Clip6.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip5
			// 
			this.Clip5.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip5.Location = new System.Drawing.Point(8, 95);
			this.Clip5.Name = "Clip5";
			this.Clip5.Size = new System.Drawing.Size(136, 80);
			this.Clip5.TabIndex = 5;
			this.Clip5.Text = "Drums Beat 1";
			this.Clip5.Click += new System.EventHandler(this.Button_Click);
			this.Clip5.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip10
			// 
			this.Clip10.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip10.Location = new System.Drawing.Point(152, 184);
			this.Clip10.Name = "Clip10";
			this.Clip10.Size = new System.Drawing.Size(136, 80);
			this.Clip10.TabIndex = 10;
			this.Clip10.Text = "Symbol Crash";
			this.Clip10.Click += new System.EventHandler(this.Button_Click);
			this.Clip10.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip9
			// 
			this.Clip9.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip9.Location = new System.Drawing.Point(8, 184);
			this.Clip9.Name = "Clip9";
			this.Clip9.Size = new System.Drawing.Size(136, 80);
			this.Clip9.TabIndex = 9;
			this.Clip9.Text = "Drums Pickup";
			this.Clip9.Click += new System.EventHandler(this.Button_Click);
			this.Clip9.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// drumChoices
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(584, 270);
			this.Controls.Add(this.Clip10);
			this.Controls.Add(this.Clip9);
			this.Controls.Add(this.Clip8);
			this.Controls.Add(this.Clip7);
			this.Controls.Add(this.Clip6);
			this.Controls.Add(this.Clip5);
			this.Controls.Add(this.Clip4);
			this.Controls.Add(this.Clip3);
			this.Controls.Add(this.Clip2);
			this.Controls.Add(this.Clip1);
			this.Controls.Add(this.Cancel);
			this.Name = "drumChoices";
			this.Text = "drumChoices";
			this.ResumeLayout(false);

		}
	
		//
		// Call refresh on display panel.
		//
		private void refresh()
		{
			// The new state is passed in before Invalidate so that the repaint shows the added
			// clip. Update then paints at once, before Close runs.
			myDisplayPanel.update(measures, curMeasure, curClip);
			myDisplayPanel.Invalidate();
			myDisplayPanel.Update();
		}

		//
		// This function specifies what should play when the mouse
		// passes over one of the clip buttons
		//
		private void Button_Enter(object sender, System.EventArgs e)
		{
			// Maps each button's Name to a case number and is rebuilt on every call. A name
			// missing from the table would look up null, and the (int) unboxing would throw.
			Hashtable enter = new Hashtable(22,.5f);
			enter.Add("Clip1",0);
			enter.Add("Clip2",1);
			enter.Add("Clip3",2);
			enter.Add("Clip4",3);
			enter.Add("Clip5",4);
			enter.Add("Clip6",5);
			enter.Add("Clip7",6);
			enter.Add("Clip8",7);
			enter.Add("Clip9",8);
			enter.Add("Clip10",9);

			enter.Add("Cancel",10);
			
			// Clears the old worker and buffer before the switch below replaces soundBuffer and
			// soundThread.
			killSound();
			// this will cut off the sound if one is already playing
			string writeBufferName=((System.Windows.Forms.Button)sender).Name;

			// For example, Clip8 maps to 7: clipBeatKick.wav plays now, and the worker follows
			// with drumsBeatKick.wav.
			switch ((int)enter[writeBufferName])
			{
				case 0:
					curWav = "drumsRock1.wav";
					//the clip's name plays now; the sound thread plays the clip itself once the name has finished
					soundBuffer=new SecondaryBuffer("clipRock.wav",ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case 1:
					curWav = "drumsRock2.wav";
					soundBuffer=new SecondaryBuffer("clipRock.wav",ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case 2:
					curWav = "drumsRock3.wav";
					soundBuffer=new SecondaryBuffer("clipRock.wav",ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case 3:
					curWav = "drumsRock4.wav";
					soundBuffer=new SecondaryBuffer("clipRock.wav",ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case 4:
					curWav = "drumsBeat1.wav";
					soundBuffer=new SecondaryBuffer("clipBeat.wav",ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case 5:
					curWav = "drumsBeat2.wav";
					soundBuffer=new SecondaryBuffer("clipBeat.wav",ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case 6:
					curWav = "drumsBeat3.wav";
					soundBuffer=new SecondaryBuffer("clipBeat.wav",ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case 7:
					curWav = "drumsBeatKick.wav";
					soundBuffer=new SecondaryBuffer("clipBeatKick.wav",ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case 8:
					curWav = "drumsPickup.wav";
					soundBuffer=new SecondaryBuffer("clipPickup.wav",ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case 9:
					curWav = "drumsSymbolCrash.wav";
					soundBuffer=new SecondaryBuffer("clipSymbolCrash.wav",ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				// Cancel plays its sound directly and creates no thread, so soundThread still
				// refers to the thread that killSound just aborted.
				case 10:
					soundBuffer=new SecondaryBuffer("instrumentCancel.wav",ApplicationDevice);
					break;
			}
			// The name is started before the thread, so the thread waits for it before the pattern.
			soundBuffer.Play(0, BufferPlayFlags.Default);
			// The Unstarted check keeps that aborted thread from being started again after Cancel.
			// A thread made in the switch is always Unstarted here.
			if (soundThread != null && soundThread.ThreadState == ThreadState.Unstarted)
			{
				soundThread.Start();
			}
		}

		//
		// This is the part of the playing of sound that occurs on a separate thread.
		// We had to do this on a separate thread to allow the cancel sound to interrupt.
		//
		private void playSound()
		{
			//wait for the previous sound to finish playing before continuing
			if (soundBuffer != null)
			{
				try
				{
					// Busy waits on the name buffer; killSound aborts this thread before it
					// disposes the buffer.
					while (soundBuffer.Status.Playing)
					{
					}
				}
					//it seems to blow up if you wait for it to finish playing when its going to be destroyed
				catch {}
			}
			// The name buffer is disposed and the pattern replaces it, so a later killSound
			// disposes the pattern.
			if (curWav != null)
			{
				//ready everything to play proper sounds after previous play dissolved
				soundBuffer.Dispose();
				// Reads curWav and ApplicationDevice, which the UI thread set. The pattern plays
				// until it ends or until killSound aborts the loop below.
				soundBuffer=new SecondaryBuffer(curWav,ApplicationDevice);
				//begin play
				soundBuffer.Play(0, BufferPlayFlags.Default);

				// wait until done 
				while (soundBuffer.Status.Playing) 
				{
				}
			}
		}
		


		//
		// Specify what to do when a button is clicked.
		//
		private void Button_Click(object sender, System.EventArgs e)
		{
			// Same name-to-number table as Button_Enter. Cancel (10) adds nothing but still
			// refreshes and closes.
			Hashtable clip = new Hashtable(22,.5f);
			clip.Add("Clip1",0);
			clip.Add("Clip2",1);
			clip.Add("Clip3",2);
			clip.Add("Clip4",3);
			clip.Add("Clip5",4);
			clip.Add("Clip6",5);
			clip.Add("Clip7",6);
			clip.Add("Clip8",7);
			clip.Add("Clip9",8);
			clip.Add("Clip10",9);

			clip.Add("Cancel",10);
			string clipName = ((System.Windows.Forms.Button)sender).Name;
			Clip cp;
			switch ((int)clip[clipName])
			{
				case 10:
					break;
				case 0:
					// Each clip gets the pattern file as its sound and the shared category file as
					// its name. measures[curMeasure] must hold a Measure, or the cast fails.
					cp = new Clip(ApplicationDevice, "Drums Rock 1", "drumsRock1.wav", "clipRock.wav");
					((Measure)measures[curMeasure]).addClip(cp);
					break;
				case 1:
					cp = new Clip(ApplicationDevice, "Drums Rock 2", "drumsRock2.wav", "clipRock.wav");
					((Measure)measures[curMeasure]).addClip(cp);
					break;
				case 2:
					cp = new Clip(ApplicationDevice, "Drums Rock 3", "drumsRock3.wav", "clipRock.wav");
					((Measure)measures[curMeasure]).addClip(cp);
					break;
				case 3:
					cp = new Clip(ApplicationDevice, "Drums Rock 4", "drumsRock4.wav", "clipRock.wav");
					((Measure)measures[curMeasure]).addClip(cp);
					break;
				case 4:
					cp = new Clip(ApplicationDevice, "Drums Beat 1", "drumsBeat1.wav", "clipBeat.wav");
					((Measure)measures[curMeasure]).addClip(cp);
					break;
				case 5:
					cp = new Clip(ApplicationDevice, "Drums Beat 2", "drumsBeat2.wav", "clipBeat.wav");
					((Measure)measures[curMeasure]).addClip(cp);
					break;
				case 6:
					cp = new Clip(ApplicationDevice, "Drums Beat 3", "drumsBeat3.wav", "clipBeat.wav");
					((Measure)measures[curMeasure]).addClip(cp);
					break;
				case 7:
					cp = new Clip(ApplicationDevice, "Drum Beat Kicks", "drumsBeatKick.wav", "clipBeatKick.wav");
					((Measure)measures[curMeasure]).addClip(cp);
					break;
				case 8:
					cp = new Clip(ApplicationDevice, "Drum Pickup", "drumsPickup.wav", "clipPickup.wav");
					((Measure)measures[curMeasure]).addClip(cp);
					break;
				case 9:
					cp = new Clip(ApplicationDevice, "Symbol Crash", "drumsSymbolCrash.wav", "clipSymbolCrash.wav");
					((Measure)measures[curMeasure]).addClip(cp);
					break;
			}
			// Runs after the switch, so the panel is repainted with the new clip before this form
			// closes.
			refresh();
			this.Close();
		}
		
		//
		// turn off the current sound
		//
		private void killSound()
		{
			if (soundThread!=null)
			{
				// Abort raises ThreadAbortException in the worker, which ends its busy-wait on the
				// buffer.
				soundThread.Abort();
				if (soundThread.ThreadState == ThreadState.Suspended)
				{
					soundThread.Abort();
				}
			}
			if (soundBuffer!=null)
			{
				// Disposing the buffer stops its sound; the thread is stopped first, so it never
				// polls a disposed buffer.
				soundBuffer.Dispose();
				// Setting the field to null lets a later killSound, such as the one in Dispose,
				// skip disposing it again.
				soundBuffer = null;
			}
		}
	}
}
