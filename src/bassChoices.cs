/*
 * A Windows Forms dialog lets the user pick one of eight bass clips for one measure and previews
 * each clip when its button gets focus. On focus, the dialog stops any running preview and plays a
 * style intro (funk or rock) through DirectSound. It then starts a worker thread that waits for
 * the intro to end and plays the clip's loop. A click builds a Clip, adds it to the measure at
 * curMeasure, redraws the display panel and closes. soundBuffer, curWav and soundThread are shared
 * between the UI thread and the worker, and killSound runs before Button_Enter replaces them and
 * when the form is disposed.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using Microsoft.DirectX.DirectSound;

namespace Bluebird
{
	public class bassChoices : System.Windows.Forms.Form
	{
		/// <summary>
		/// Created in the constructor with this form as its cooperative window; every preview
		/// buffer and every Clip built here uses it.
		/// </summary>
		private Device ApplicationDevice;
		/// <summary>
		/// Holds the intro when set on the UI thread, the loop when set by the worker, and null
		/// after killSound.
		/// </summary>
		private SecondaryBuffer soundBuffer;
		/// <summary>
		/// The caller's own list, indexed by curMeasure and cast to Measure, so a clip added here
		/// is visible to the caller after the dialog closes.
		/// </summary>
		private ArrayList measures;
		private DisplayPanel myDisplayPanel;
		/// <summary>
		/// curMeasure selects the measure that receives the clip; curClip is only passed on to the
		/// display panel.
		/// </summary>
		private int curMeasure = 0, curClip;
		private Button Cancel;
		private Button Clip1;
        private Button Clip2;
		private Button Clip3;
		private Button Clip4;
		private Button Clip5;
		private Button Clip6;
		private Button Clip7;
		private Button Clip8;
		private Thread soundThread;
        /// <summary>
        /// Assigned only by the eight clip cases of Button_Enter; the worker loads it once the
        /// intro has finished.
        /// </summary>
        private string curWav;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public bassChoices(int curM, ArrayList meas, DisplayPanel dp, int cc)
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
			// Priority level is set once, before any buffer is created on this device.
			ApplicationDevice.SetCooperativeLevel(this, CooperativeLevel.Priority);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Called before the disposing check, so the preview is stopped on every Dispose call.
			killSound();
			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.Clip1 = new System.Windows.Forms.Button();
            this.Clip2 = new System.Windows.Forms.Button();
            this.Clip3 = new System.Windows.Forms.Button();
            this.Clip4 = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.Clip8 = new System.Windows.Forms.Button();
            this.Clip7 = new System.Windows.Forms.Button();
            this.Clip6 = new System.Windows.Forms.Button();
            this.Clip5 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Clip1
            // 
            this.Clip1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Clip1.Location = new System.Drawing.Point(8, 8);
            this.Clip1.Name = "Clip1";
            this.Clip1.Size = new System.Drawing.Size(136, 80);
            this.Clip1.TabIndex = 1;
            this.Clip1.Text = "Bass Funk 1";
            this.Clip1.Click += new System.EventHandler(this.Button_Click);
            this.Clip1.Enter += new System.EventHandler(this.Button_Enter);
            // 
            // Clip2
            // 
            this.Clip2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Clip2.Location = new System.Drawing.Point(152, 8);
            this.Clip2.Name = "Clip2";
            this.Clip2.Size = new System.Drawing.Size(136, 80);
            this.Clip2.TabIndex = 2;
            this.Clip2.Text = "Bass Funk 2";
            this.Clip2.Click += new System.EventHandler(this.Button_Click);
            this.Clip2.Enter += new System.EventHandler(this.Button_Enter);
            // 
            // Clip3
            // 
            this.Clip3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Clip3.Location = new System.Drawing.Point(296, 8);
            this.Clip3.Name = "Clip3";
            this.Clip3.Size = new System.Drawing.Size(136, 80);
            this.Clip3.TabIndex = 3;
            this.Clip3.Text = "Bass Funk 3";
            this.Clip3.Click += new System.EventHandler(this.Button_Click);
            this.Clip3.Enter += new System.EventHandler(this.Button_Enter);
            // 
            // Clip4
            // 
            this.Clip4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Clip4.Location = new System.Drawing.Point(440, 8);
            this.Clip4.Name = "Clip4";
            this.Clip4.Size = new System.Drawing.Size(136, 80);
            this.Clip4.TabIndex = 4;
            this.Clip4.Text = "Bass Funk 4";
            this.Clip4.Click += new System.EventHandler(this.Button_Click);
            this.Clip4.Enter += new System.EventHandler(this.Button_Enter);
            // 
            // Cancel
            // 
            this.Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Cancel.Location = new System.Drawing.Point(440, 184);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(136, 80);
            this.Cancel.TabIndex = 9;
            this.Cancel.Text = "Cancel";
            this.Cancel.Click += new System.EventHandler(this.Button_Click);
            this.Cancel.Enter += new System.EventHandler(this.Button_Enter);
            // 
            // Clip8
            // 
            this.Clip8.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Clip8.Location = new System.Drawing.Point(440, 96);
            this.Clip8.Name = "Clip8";
            this.Clip8.Size = new System.Drawing.Size(136, 80);
            this.Clip8.TabIndex = 8;
            this.Clip8.Text = "Bass Rock 4";
            this.Clip8.Click += new System.EventHandler(this.Button_Click);
            this.Clip8.Enter += new System.EventHandler(this.Button_Enter);
            // 
            // Clip7
            // 
            this.Clip7.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Clip7.Location = new System.Drawing.Point(296, 96);
            this.Clip7.Name = "Clip7";
            this.Clip7.Size = new System.Drawing.Size(136, 80);
            this.Clip7.TabIndex = 7;
            this.Clip7.Text = "Bass Rock 3";
            this.Clip7.Click += new System.EventHandler(this.Button_Click);
            this.Clip7.Enter += new System.EventHandler(this.Button_Enter);
            // 
            // Clip6
            // 
            this.Clip6.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Clip6.Location = new System.Drawing.Point(152, 96);
            this.Clip6.Name = "Clip6";
            this.Clip6.Size = new System.Drawing.Size(136, 80);
            this.Clip6.TabIndex = 6;
            this.Clip6.Text = "Bass Rock 2";
            this.Clip6.Click += new System.EventHandler(this.Button_Click);
            this.Clip6.Enter += new System.EventHandler(this.Button_Enter);
            // 
            // Clip5
            // 
            this.Clip5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Clip5.Location = new System.Drawing.Point(8, 96);
            this.Clip5.Name = "Clip5";
            this.Clip5.Size = new System.Drawing.Size(136, 80);
            this.Clip5.TabIndex = 5;
            this.Clip5.Text = "Bass Rock 1";
            this.Clip5.Click += new System.EventHandler(this.Button_Click);
            this.Clip5.Enter += new System.EventHandler(this.Button_Enter);
            // 
            // bassChoices
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(584, 270);
            this.Controls.Add(this.Clip8);
            this.Controls.Add(this.Clip7);
            this.Controls.Add(this.Clip6);
            this.Controls.Add(this.Clip5);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.Clip4);
            this.Controls.Add(this.Clip3);
            this.Controls.Add(this.Clip2);
            this.Controls.Add(this.Clip1);
            this.Name = "bassChoices";
            this.Text = "BassChoices";
            this.ResumeLayout(false);

        }
		#endregion

		private void Button_Click(object sender, System.EventArgs e)
		{
			Clip newClip;
			// Matches on the control Name set in InitializeComponent, so renaming a button there
			// stops its case from matching. Each case passes a display name, a loop file and an
			// intro file to Clip; Cancel falls to default and adds nothing.
			switch(((Button) sender).Name)
			{
				case "Clip1" :	newClip = new Clip(ApplicationDevice, "Bass Funk 1", "bassFunk1.wav", "clipFunk.wav");
                                ((Measure)measures[curMeasure]).addClip(newClip);
								break;
				case "Clip2" :	newClip = new Clip(ApplicationDevice, "Bass Funk 2", "bassFunk2.wav", "clipFunk.wav");
                                ((Measure)measures[curMeasure]).addClip(newClip);
								break;
				case "Clip3" :	newClip = new Clip(ApplicationDevice, "Bass Funk 3", "bassFunk3.wav", "clipFunk.wav");
                                ((Measure)measures[curMeasure]).addClip(newClip);
								break;
				case "Clip4" :	newClip = new Clip(ApplicationDevice, "Bass Funk 4", "bassFunk4.wav", "clipFunk.wav");
                                ((Measure)measures[curMeasure]).addClip(newClip);
								break;
				case "Clip5" :	newClip = new Clip(ApplicationDevice, "Bass Rock 1", "bassRock01.wav", "clipRock.wav");
                                ((Measure)measures[curMeasure]).addClip(newClip);
								break;
				case "Clip6" :	newClip = new Clip(ApplicationDevice, "Bass Rock 2", "bassRock02.wav", "clipRock.wav");
                                ((Measure)measures[curMeasure]).addClip(newClip);
								break;
				case "Clip7" :	newClip = new Clip(ApplicationDevice, "Bass Rock 3", "bassRock03.wav", "clipRock.wav");
                                ((Measure)measures[curMeasure]).addClip(newClip);
								break;
				// Clips 5 to 8 use the rock intro and clips 1 to 4 the funk intro.
				case "Clip8" :	newClip = new Clip(ApplicationDevice, "Bass Rock 4", "bassRock04.wav", "clipRock.wav");
                                ((Measure)measures[curMeasure]).addClip(newClip);
								break;
				default			: break;
			}
			// Runs for Cancel as well, so the panel is redrawn whether or not a clip was added.
			refresh();
			this.Close();
		}

		private void Button_Enter(object sender, System.EventArgs e)
		{
            // Stops the previous preview before its buffer and thread fields are overwritten, so
            // the old worker cannot replace the new buffer with its own loop.
            killSound();
			switch(((Button) sender).Name)
			{
                // Each clip case records the loop, loads the style intro and creates, but does not
                // start, the worker thread.
                case "Clip1": curWav = "bassFunk1.wav";
                              soundBuffer = new SecondaryBuffer("clipFunk.wav", ApplicationDevice);
                              soundThread = new Thread(new ThreadStart(this.playSound));
                              break;

                case "Clip2": curWav = "bassFunk2.wav";
                              soundBuffer = new SecondaryBuffer("clipFunk.wav", ApplicationDevice);
                              soundThread = new Thread(new ThreadStart(this.playSound));
                              break;

                case "Clip3": curWav = "bassFunk3.wav";
                              soundBuffer = new SecondaryBuffer("clipFunk.wav", ApplicationDevice);
                              soundThread = new Thread(new ThreadStart(this.playSound));
                              break;

                case "Clip4": curWav = "bassFunk4.wav";
                              soundBuffer = new SecondaryBuffer("clipFunk.wav", ApplicationDevice);
                              soundThread = new Thread(new ThreadStart(this.playSound));
                              break;

                case "Clip5": curWav = "bassRock01.wav";
                              soundBuffer = new SecondaryBuffer("clipRock.wav", ApplicationDevice);
                              soundThread = new Thread(new ThreadStart(this.playSound));
                              break;

                case "Clip6": curWav = "bassRock02.wav";
                              soundBuffer = new SecondaryBuffer("clipRock.wav", ApplicationDevice);
                              soundThread = new Thread(new ThreadStart(this.playSound));
                              break;

                case "Clip7": curWav = "bassRock03.wav";
                              soundBuffer = new SecondaryBuffer("clipRock.wav", ApplicationDevice);
                              soundThread = new Thread(new ThreadStart(this.playSound));
                              break;

                case "Clip8": curWav = "bassRock04.wav";
                              soundBuffer = new SecondaryBuffer("clipRock.wav", ApplicationDevice);
                              soundThread = new Thread(new ThreadStart(this.playSound));
                              break;

                // Builds no new thread; soundThread still refers to an earlier thread whose state
                // is not Unstarted, so only the cue plays.
                case "Cancel": soundBuffer = new SecondaryBuffer("instrumentCancel.wav", ApplicationDevice);
								break;

                default: break;
			}
			// Starts the intro for the focused clip, or the cancel cue for Cancel. The preview
			// thread started below polls this same buffer and waits for it to stop playing before
			// it loads the loop.
			soundBuffer.Play(0, BufferPlayFlags.Default);
			// Start on a thread that has already run throws ThreadStateException; checking for
			// Unstarted restricts Start to the thread created in this call.
			if (soundThread != null && soundThread.ThreadState == System.Threading.ThreadState.Unstarted)
				soundThread.Start();
		}

        /// <summary>
        /// Runs on its own thread. It first busy-waits while the style intro buffer plays, then
        /// loads curWav into soundBuffer and busy-waits again until that loop finishes. Any
        /// exception while polling the intro is swallowed; killSound aborts this thread before it
        /// disposes the buffer, so the poll never meets a disposed one.
        /// </summary>
        private void playSound()
        {
            if (soundBuffer != null)
            {
                try
                {
                    do
                    {
                        } while (soundBuffer.Status.Playing == true) ;
                }
                catch
                {

                }
            }
            // After the intro has stopped, this swaps in the loop on the same shared field, which
            // killSound will dispose.
            if (curWav != null)
            {
                this.soundBuffer.Dispose();
                this.soundBuffer = new SecondaryBuffer(this.curWav, this.ApplicationDevice);
                this.soundBuffer.Play(0, BufferPlayFlags.Default);
                // Keeps the worker alive while the loop plays; the thread ends by itself when the
                // loop stops.
                do
                {

                } while (soundBuffer.Status.Playing == true);
            }
        }

        /// <summary>
        /// Pushes the measures and indexes to the panel, marks it for repaint, then Update paints
        /// it at once, before Close.
        /// </summary>
        private void refresh()
		{
			myDisplayPanel.update(measures, curMeasure, curClip);
			myDisplayPanel.Invalidate();
			myDisplayPanel.Update();
		}

		/// <summary>
		/// Aborts the preview thread, then disposes and nulls the shared buffer, so the thread never
		/// polls a disposed buffer nor starts a new one on top of a newly focused one. Aborting the
		/// thread also ends its busy-wait loops.
		/// </summary>
		private void killSound()
		{
			if(soundThread != null)
			{
				soundThread.Abort();
				if(soundThread.ThreadState == System.Threading.ThreadState.Suspended)
					soundThread.Abort();
			}
			if(soundBuffer != null)
			{
				// Setting the field to null after Dispose keeps a later killSound from disposing
				// the same buffer again.
				soundBuffer.Dispose();
				soundBuffer = null;
			}
		}
	}
}
