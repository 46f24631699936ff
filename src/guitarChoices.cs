/*
 * Shows a dialog of four guitar clip buttons and a Cancel button. Giving a button focus previews
 * that choice, and clicking a clip adds it to the current measure. The caller passes the measure
 * list, the index of the measure to edit, a DisplayPanel and a clip index, and refresh hands these
 * back to the panel after a click. On focus, killSound stops any earlier preview, Button_Enter
 * plays an announcement buffer at once and starts soundThread, and playSound on that thread waits
 * for the announcement to end and then plays the file named in curWav. soundBuffer is shared by
 * the UI thread and that worker.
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
	/// Summary description for guitarChoices.
	/// </summary>
	public class guitarChoices : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button Clip1;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button Clip4;
		private System.Windows.Forms.Button Clip3;
		private System.Windows.Forms.Button Clip2;

		/// <summary>
		/// Holds the buffer currently in use: the blank sound at construction, then an
		/// announcement, then the preview that playSound loads on the worker thread.
		/// </summary>
		private SecondaryBuffer soundBuffer;
		/// <summary>
		/// A DirectSound device owned by this dialog, set to priority level for this form and also
		/// passed to each Clip built on click.
		/// </summary>
		private Device ApplicationDevice;

		private ArrayList measures;
		private DisplayPanel myDisplayPanel;

		private int curClip;
		private int curMeasure = 0;

		/// <summary>
		/// Names the preview file for the last clip button that gained focus; Cancel leaves it
		/// unchanged.
		/// </summary>
		String curWav;
		private Thread soundThread;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public guitarChoices(int curM, ArrayList meas, DisplayPanel dp, int cc)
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
			this.Clip1 = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.Clip4 = new System.Windows.Forms.Button();
			this.Clip3 = new System.Windows.Forms.Button();
			this.Clip2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// Clip1
			// 
			this.Clip1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Clip1.Location = new System.Drawing.Point(8, 8);
			this.Clip1.Name = "Clip1";
			this.Clip1.Size = new System.Drawing.Size(136, 80);
			this.Clip1.TabIndex = 1;
			this.Clip1.Text = "Guitar Funk 1";
			this.Clip1.Click += new System.EventHandler(this.Button_Click);
			this.Clip1.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Cancel
			// 
			this.Cancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Cancel.Location = new System.Drawing.Point(152, 184);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(136, 80);
			this.Cancel.TabIndex = 5;
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.Button_Click);
			this.Cancel.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip4
			// 
			this.Clip4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Clip4.Location = new System.Drawing.Point(152, 96);
			this.Clip4.Name = "Clip4";
			this.Clip4.Size = new System.Drawing.Size(136, 80);
			this.Clip4.TabIndex = 4;
			this.Clip4.Text = "Guitar Funk 4";
			this.Clip4.Click += new System.EventHandler(this.Button_Click);
			this.Clip4.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip3
			// 
			this.Clip3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.Clip3.Location = new System.Drawing.Point(8, 96);
			this.Clip3.Name = "Clip3";
			this.Clip3.Size = new System.Drawing.Size(136, 80);
			this.Clip3.TabIndex = 3;
			this.Clip3.Text = "Guitar Funk 3";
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
			this.Clip2.Text = "Guitar Funk 2";
			this.Clip2.Click += new System.EventHandler(this.Button_Click);
			this.Clip2.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// guitarChoices
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 270);
			this.Controls.Add(this.Clip4);
			this.Controls.Add(this.Clip3);
			this.Controls.Add(this.Clip2);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.Clip1);
			this.Name = "guitarChoices";
			this.Text = "guitarChoices";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Passes the measure list and the indices given at construction to the panel, then
		/// Invalidate followed by Update forces an immediate repaint instead of waiting for the
		/// next paint message.
		/// </summary>
		private void refresh()
		{
			myDisplayPanel.update(measures, curMeasure, curClip);
			myDisplayPanel.Invalidate();
			myDisplayPanel.Update();
		}

		/// <summary>
		/// Runs on soundThread. It polls until the announcement stops, then replaces it with a
		/// buffer for curWav, plays that and polls until it ends, so the thread stays alive for the
		/// whole preview.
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
			// Every clip case in Button_Enter sets curWav before it creates the thread, so this
			// branch runs on each start.
			if(curWav != null)  {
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
		/// Focus handler shared by all five buttons, which it tells apart by control Name. Each
		/// clip case sets the preview file, loads the shared announcement and creates a fresh
		/// thread that has not started; Cancel loads only its own announcement.
		/// </summary>
		private void Button_Enter(object sender, System.EventArgs e)
		{
			killSound();
			String b = ((Button)sender).Name;
			switch (b)
			{
				case "Clip1":
					curWav = "guitarFunk1.wav";
					soundBuffer = new SecondaryBuffer("clipFunk.wav", ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case "Clip2":
					curWav = "guitarFunk2.wav";
					soundBuffer = new SecondaryBuffer("clipFunk.wav", ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case "Clip3":
					curWav = "guitarFunk3.wav";
					soundBuffer = new SecondaryBuffer("clipFunk.wav", ApplicationDevice);
					soundThread = new Thread(new ThreadStart(playSound));
					break;
				case "Clip4":
					curWav = "guitarFunk4.wav";
					soundBuffer = new SecondaryBuffer("clipFunk.wav", ApplicationDevice);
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
		/// A clip button builds a Clip from the device, its display name, sample file and
		/// announcement file and appends it to the Measure at curMeasure. Cancel adds nothing, and
		/// every path then repaints the panel and closes the dialog.
		/// </summary>
		private void Button_Click(object sender, System.EventArgs e)
		{
			Clip c;
			String b = ((Button)sender).Name;
			switch (b)
			{
				case "Clip1":
					c = new Clip(ApplicationDevice, "Guitar Funk 1", "guitarFunk1.wav", "clipFunk.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip2":
					c = new Clip(ApplicationDevice, "Guitar Funk 2", "guitarFunk2.wav", "clipFunk.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip3":
					c = new Clip(ApplicationDevice, "Guitar Funk 3", "guitarFunk3.wav", "clipFunk.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip4":
					c = new Clip(ApplicationDevice, "Guitar Funk 4", "guitarFunk4.wav", "clipFunk.wav");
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
