/*
 * Shows a dialog of eight keyboard clip buttons and a Cancel button. Giving a button focus
 * previews that choice, and clicking a clip adds it to the current measure. Clip1 to Clip4 share
 * the clipRock.wav announcement, and Clip5 to Clip8 share clipStarship.wav. On focus, killSound
 * stops any earlier preview, Button_Enter plays the announcement at once and starts soundThread,
 * and playSound on that thread waits for the announcement and then plays the file named in curWav.
 * soundBuffer is shared by the UI thread and that worker, and refresh passes the caller's measure
 * list, measure index and clip index back to the DisplayPanel after a click.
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
	/// <summary>
	/// Summary description for keyboardChoices.
	/// </summary>
	public class keyboardChoices : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button Cancel;
		/// <summary>
		/// Holds the buffer currently in use: the blank sound, then an announcement, then the
		/// preview that playSound swaps in on the worker.
		/// </summary>
		private SecondaryBuffer soundBuffer;
		/// <summary>
		/// A DirectSound device owned by this dialog, set to priority level for this form and also
		/// handed to every Clip built on click.
		/// </summary>
		private Device ApplicationDevice;
		private System.Windows.Forms.Button Clip1;
		private System.Windows.Forms.Button Clip4;
		private System.Windows.Forms.Button Clip3;
		private System.Windows.Forms.Button Clip2;
		private System.Windows.Forms.Button Clip8;
		private System.Windows.Forms.Button Clip7;
		private System.Windows.Forms.Button Clip6;
		private System.Windows.Forms.Button Clip5;
		private ArrayList measures;
		private DisplayPanel myDisplayPanel;

		/// <summary>
		/// curClip is only forwarded to the panel in refresh, while curMeasure picks the Measure in
		/// measures that receives the new clip.
		/// </summary>
		private int curClip;
		private int curMeasure = 0;
		/// <summary>
		/// Names the preview file for the last clip button that gained focus; Cancel leaves it as
		/// it was.
		/// </summary>
		String curWav;
		private Thread soundThread;


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public keyboardChoices(int curM, ArrayList meas, DisplayPanel dp, int cc)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			curMeasure = curM;
			measures = meas;
			myDisplayPanel = dp;
			curClip = cc;

			ApplicationDevice = new Device();
			ApplicationDevice.SetCooperativeLevel(this, CooperativeLevel.Priority);
			// Loads a blank sound so soundBuffer already holds a buffer before any button gains
			// focus.
			soundBuffer = new SecondaryBuffer("displayBlank.wav", ApplicationDevice);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Stops the preview thread and releases soundBuffer before the designer components are
			// disposed.
			killSound();
			
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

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
			this.SuspendLayout();
			// 
			// Cancel
			// 
			this.Cancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Cancel.Location = new System.Drawing.Point(440, 184);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(136, 80);
			this.Cancel.TabIndex = 9;
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.Button_Click);
			this.Cancel.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip1
			// 
			this.Clip1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Clip1.Location = new System.Drawing.Point(8, 8);
			this.Clip1.Name = "Clip1";
			this.Clip1.Size = new System.Drawing.Size(136, 80);
			this.Clip1.TabIndex = 1;
			this.Clip1.Text = "Keyboard Rock 1";
			this.Clip1.Click += new System.EventHandler(this.Button_Click);
			this.Clip1.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip4
			// 
			this.Clip4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Clip4.Location = new System.Drawing.Point(440, 8);
			this.Clip4.Name = "Clip4";
			this.Clip4.Size = new System.Drawing.Size(136, 80);
			this.Clip4.TabIndex = 4;
			this.Clip4.Text = "Keyboard Rock 4";
			this.Clip4.Click += new System.EventHandler(this.Button_Click);
			this.Clip4.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip3
			// 
			this.Clip3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Clip3.Location = new System.Drawing.Point(296, 8);
			this.Clip3.Name = "Clip3";
			this.Clip3.Size = new System.Drawing.Size(136, 80);
			this.Clip3.TabIndex = 3;
			this.Clip3.Text = "Keyboard Rock 3";
			this.Clip3.Click += new System.EventHandler(this.Button_Click);
			this.Clip3.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip2
			// 
			this.Clip2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Clip2.Location = new System.Drawing.Point(152, 8);
			this.Clip2.Name = "Clip2";
			this.Clip2.Size = new System.Drawing.Size(136, 80);
			this.Clip2.TabIndex = 2;
			this.Clip2.Text = "Keyboard Rock 2";
			this.Clip2.Click += new System.EventHandler(this.Button_Click);
			this.Clip2.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip8
			// 
			this.Clip8.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Clip8.Location = new System.Drawing.Point(440, 95);
			this.Clip8.Name = "Clip8";
			this.Clip8.Size = new System.Drawing.Size(136, 80);
			this.Clip8.TabIndex = 8;
			this.Clip8.Text = "Keyboard Starship 4";
			this.Clip8.Click += new System.EventHandler(this.Button_Click);
			this.Clip8.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip7
			// 
			this.Clip7.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Clip7.Location = new System.Drawing.Point(296, 95);
			this.Clip7.Name = "Clip7";
			this.Clip7.Size = new System.Drawing.Size(136, 80);
			this.Clip7.TabIndex = 7;
			this.Clip7.Text = "Keyboard Starship 3";
			this.Clip7.Click += new System.EventHandler(this.Button_Click);
			this.Clip7.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip6
			// 
			this.Clip6.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Clip6.Location = new System.Drawing.Point(152, 95);
			this.Clip6.Name = "Clip6";
			this.Clip6.Size = new System.Drawing.Size(136, 80);
			this.Clip6.TabIndex = 6;
			this.Clip6.Text = "Keyboard Starship 2";
			this.Clip6.Click += new System.EventHandler(this.Button_Click);
			this.Clip6.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip5
			// 
			this.Clip5.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Clip5.Location = new System.Drawing.Point(8, 95);
			this.Clip5.Name = "Clip5";
			this.Clip5.Size = new System.Drawing.Size(136, 80);
			this.Clip5.TabIndex = 5;
			this.Clip5.Text = "Keyboard Starship 1";
			this.Clip5.Click += new System.EventHandler(this.Button_Click);
			this.Clip5.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// keyboardChoices
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(584, 270);
			this.Controls.Add(this.Clip8);
			this.Controls.Add(this.Clip7);
			this.Controls.Add(this.Clip6);
			this.Controls.Add(this.Clip5);
			this.Controls.Add(this.Clip4);
			this.Controls.Add(this.Clip3);
			this.Controls.Add(this.Clip2);
			this.Controls.Add(this.Clip1);
			this.Controls.Add(this.Cancel);
			this.Name = "keyboardChoices";
			this.Text = "keyboardChoices";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Passes the measure list and indices to the panel, then Invalidate followed by Update
		/// repaints it at once instead of waiting for the next paint message.
		/// </summary>
		private void refresh()
		{
			myDisplayPanel.update(measures, curMeasure, curClip);
			myDisplayPanel.Invalidate();
			myDisplayPanel.Update();
		}

		/// <summary>
		/// Focus handler shared by all nine buttons, which it tells apart by control Name. For
		/// example, focusing Clip6 sets curWav to keyboardStarship1b.wav, plays clipStarship.wav
		/// now and creates a thread that will play the sample afterwards. Cancel loads only
		/// instrumentCancel.wav and creates no thread.
		/// </summary>
		private void Button_Enter(object sender, System.EventArgs e)
		{
			killSound();
			String b = ((Button)sender).Name;
			switch (b)
			{
				case "Clip1":
					curWav = "keyboardRock1.wav";
					soundBuffer = new SecondaryBuffer("clipRock.wav", ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case "Clip2":
					curWav = "keyboardRock2.wav";
					soundBuffer = new SecondaryBuffer("clipRock.wav", ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case "Clip3":
					curWav = "keyboardRock3.wav";
					soundBuffer = new SecondaryBuffer("clipRock.wav", ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case "Clip4":
					curWav = "keyboardRock4.wav";
					soundBuffer = new SecondaryBuffer("clipRock.wav", ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case "Clip5":
					curWav = "keyboardStarship1a.wav";
					soundBuffer = new SecondaryBuffer("clipStarship.wav", ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case "Clip6":
					curWav = "keyboardStarship1b.wav";
					soundBuffer = new SecondaryBuffer("clipStarship.wav", ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case "Clip7":
					curWav = "keyboardStarship1c.wav";
					soundBuffer = new SecondaryBuffer("clipStarship.wav", ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case "Clip8":
					curWav = "keyboardStarship1d.wav";
					soundBuffer = new SecondaryBuffer("clipStarship.wav", ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case "Cancel":
					soundBuffer = new SecondaryBuffer("instrumentCancel.wav", ApplicationDevice);
					break;
			}
			// The announcement starts here on the UI thread before soundThread, so playSound waits
			// for it before the preview plays.
			soundBuffer.Play(0, BufferPlayFlags.Default);
			// Starts only a newly created thread. For Cancel, soundThread is null or still points
			// at the thread killSound aborted, so nothing starts.
			if(soundThread != null && soundThread.ThreadState == System.Threading.ThreadState.Unstarted)
				soundThread.Start();
		}

		/// <summary>
		/// Runs on soundThread. It polls until the announcement stops, then loads and plays curWav
		/// and polls again until the preview ends.
		/// </summary>
		private void playSound() {
			BufferStatus status;
			
			if(soundBuffer != null) {
				// killSound aborts this thread before it disposes the announcement buffer, so
				// this loop never polls a disposed one; any exception is still swallowed.
				try {
					do {
						status = soundBuffer.Status;
					}while(status.Playing);
				}catch(Exception) {
				}
			}
			if(curWav != null)  {
				// From this point soundBuffer refers to the preview, so a later killSound disposes
				// that buffer instead of the announcement.
				soundBuffer.Dispose();
				soundBuffer = new SecondaryBuffer(curWav, 
							  ApplicationDevice);
				soundBuffer.Play(0, BufferPlayFlags.Default);
				do {
					status = soundBuffer.Status;
				}while(status.Playing);
			}
		}

		/// <summary>
		/// A clip button builds a Clip from the device, display name, sample file and announcement
		/// file, then appends it to the Measure at curMeasure. For example, Clip5 adds "Keyboard
		/// Starship 1" backed by keyboardStarship1a.wav. Cancel adds nothing, and every path
		/// repaints the panel and closes the dialog.
		/// </summary>
		private void Button_Click(object sender, System.EventArgs e)
		{
			Clip c;
			String b = ((Button)sender).Name;
			switch (b)
			{
				case "Clip1":
					c = new Clip(ApplicationDevice, "Keyboard Rock 1", "keyboardRock1.wav", "clipRock.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip2":
					c = new Clip(ApplicationDevice, "Keyboard Rock 2", "keyboardRock2.wav", "clipRock.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip3":
					c = new Clip(ApplicationDevice, "Keyboard Rock 3", "keyboardRock3.wav", "clipRock.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip4":
					c = new Clip(ApplicationDevice, "Keyboard Rock 4", "keyboardRock4.wav", "clipRock.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip5":
					c= new Clip(ApplicationDevice, "Keyboard Starship 1", "keyboardStarship1a.wav", "clipStarship.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip6":
					c = new Clip(ApplicationDevice, "Keyboard Starship 2", "keyboardStarship1b.wav", "clipStarship.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip7":
					c = new Clip(ApplicationDevice, "Keyboard Starship 3", "keyboardStarship1c.wav", "clipStarship.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip8":
					c = new Clip(ApplicationDevice, "Keyboard Starship 4", "keyboardStarship1d.wav", "clipStarship.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
			}
			refresh();
			Close();
		}	

		/// <summary>
		/// The worker is aborted first, and then the buffer is disposed and set to null so the next
		/// handler starts from an empty field.
		/// </summary>
		private void killSound() {
			// A second Abort is sent if the first one is still pending when the state is checked.
			// The thread is stopped before its buffer is disposed, so it never polls a disposed one.
			if(soundThread != null) {
				soundThread.Abort();
				if(soundThread.ThreadState == System.Threading.ThreadState.AbortRequested)
					soundThread.Abort();
			}
			if(soundBuffer != null) {
				soundBuffer.Dispose();
				soundBuffer = null;
			}
		}
	}
}
