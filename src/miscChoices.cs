/*
 * A form for choosing one of four flute clips to add to the current measure. When a button gains
 * focus, it stops any preview and plays a cue sound. For a clip button, it also starts a thread
 * that waits for the cue to finish and then plays that clip's own sound. Clicking a clip button
 * adds a new Clip to measures[curMeasure], redraws the display panel and closes the form. The UI
 * thread and the preview thread share soundBuffer and soundThread, so killSound runs before either
 * field is replaced.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;

namespace Bluebird
{
	/// <summary>
	/// Summary description for miscChoices.
	/// </summary>
	public class miscChoices : System.Windows.Forms.Form
	{
		/// <summary>
		/// Index into measures of the measure that receives the chosen clip; it must be in range
		/// when a clip button is clicked.
		/// </summary>
		private int curMeasure=0;
		private Microsoft.DirectX.DirectSound.SecondaryBuffer soundBuffer;
		private Microsoft.DirectX.DirectSound.Device ApplicationDevice;
		private ArrayList measures;
		private DisplayPanel myDisplayPanel;
		/// <summary>
		/// Passed through unchanged to DisplayPanel.update on refresh.
		/// </summary>
		private int curClip;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.Button Clip1;
		private System.Windows.Forms.Button Clip4;
		private System.Windows.Forms.Button Clip2;
		private System.Windows.Forms.Button Clip3;
		/// <summary>
		/// Sound the preview thread plays after the cue. Only clip buttons set it, and Cancel
		/// leaves it unchanged.
		/// </summary>
		private string curWav;
		private System.Threading.Thread soundThread;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public miscChoices( int curM, ArrayList meas, DisplayPanel dp, int cc)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			curMeasure=curM;
			measures=meas;
			myDisplayPanel=dp;
			curClip=cc;
			ApplicationDevice = new Microsoft.DirectX.DirectSound.Device();
			// Buffers are created against this device, which uses this form as its owner window.
			ApplicationDevice.SetCooperativeLevel( this, CooperativeLevel.Priority );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Stops the preview thread and frees its buffer before the form's own resources go.
			killSound();
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.Cancel = new System.Windows.Forms.Button();
			this.Clip1 = new System.Windows.Forms.Button();
			this.Clip4 = new System.Windows.Forms.Button();
			this.Clip3 = new System.Windows.Forms.Button();
			this.Clip2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// Cancel
			// 
			this.Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Cancel.Location = new System.Drawing.Point(152, 184);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(136, 80);
			this.Cancel.TabIndex = 5;
			this.Cancel.Text = "Cancel";
			this.Cancel.Click += new System.EventHandler(this.Button_Click);
			this.Cancel.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip1
			// 
			this.Clip1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip1.Location = new System.Drawing.Point(6, 8);
			this.Clip1.Name = "Clip1";
			this.Clip1.Size = new System.Drawing.Size(136, 80);
			this.Clip1.TabIndex = 1;
			this.Clip1.Text = "Flute 1";
			this.Clip1.Click += new System.EventHandler(this.Button_Click);
			this.Clip1.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip4
			// 
			this.Clip4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip4.Location = new System.Drawing.Point(150, 96);
			this.Clip4.Name = "Clip4";
			this.Clip4.Size = new System.Drawing.Size(136, 80);
			this.Clip4.TabIndex = 4;
			this.Clip4.Text = "Flute 4";
			this.Clip4.Click += new System.EventHandler(this.Button_Click);
			this.Clip4.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip3
			// 
			this.Clip3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip3.Location = new System.Drawing.Point(6, 96);
			this.Clip3.Name = "Clip3";
			this.Clip3.Size = new System.Drawing.Size(136, 80);
			this.Clip3.TabIndex = 3;
			this.Clip3.Text = "Flute 3";
			this.Clip3.Click += new System.EventHandler(this.Button_Click);
			this.Clip3.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Clip2
			// 
			this.Clip2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Clip2.Location = new System.Drawing.Point(150, 8);
			this.Clip2.Name = "Clip2";
			this.Clip2.Size = new System.Drawing.Size(136, 80);
			this.Clip2.TabIndex = 2;
			this.Clip2.Text = "Flute 2";
			this.Clip2.Click += new System.EventHandler(this.Button_Click);
			this.Clip2.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// miscChoices
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 270);
			this.Controls.Add(this.Clip4);
			this.Controls.Add(this.Clip3);
			this.Controls.Add(this.Clip2);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.Clip1);
			this.Name = "miscChoices";
			this.Text = "miscChoices";
			this.ResumeLayout(false);

		}
		#endregion
		private void refresh()
		{
			// Invalidate followed by Update forces the panel to repaint at once, before the form
			// closes.
			myDisplayPanel.update(measures,curMeasure,curClip);
			myDisplayPanel.Invalidate();
			myDisplayPanel.Update();
		}
		private void Button_Enter(object sender, System.EventArgs e)
		{
			killSound();
			// Cases match the Name values set in InitializeComponent, so renaming a button changes
			// its behaviour.
			switch(((Button)sender).Name)
			{
				case "Clip1":
					curWav="miscFlute1.wav";
					// All four clip buttons share this cue; the distinct sound comes from curWav
					// on the thread.
					soundBuffer = new SecondaryBuffer("clipFlute.wav",ApplicationDevice);	
					soundThread = new System.Threading.Thread(new System.Threading.ThreadStart(playSound));
					break;
				case "Clip2":
					curWav="miscFlute2.wav";
					soundBuffer = new SecondaryBuffer("clipFlute.wav",ApplicationDevice);	
					soundThread = new System.Threading.Thread(new System.Threading.ThreadStart(playSound));
					break;
				case "Clip3":
					curWav="miscFlute3.wav";
					soundBuffer = new SecondaryBuffer("clipFlute.wav",ApplicationDevice);	
					soundThread = new System.Threading.Thread(new System.Threading.ThreadStart(playSound));
					break;
				case "Clip4":
					curWav="miscFlute4.wav";
					soundBuffer = new SecondaryBuffer("clipFlute.wav",ApplicationDevice);	
					soundThread = new System.Threading.Thread(new System.Threading.ThreadStart(playSound));
					break;
				case "Cancel":
					soundBuffer = new SecondaryBuffer("instrumentCancel.wav",ApplicationDevice);	
					break;
			}
			soundBuffer.Play(0,BufferPlayFlags.Default);				
			// For Cancel, soundThread still holds the thread that killSound aborted, so this state
			// check keeps it from being started again.
			if(soundThread!=null && soundThread.ThreadState==System.Threading.ThreadState.Unstarted)
				soundThread.Start();
		}
		private void playSound()
		{
			if(soundBuffer!=null){
				// killSound aborts this thread before it disposes the buffer; any other error
				// from Status ends the wait instead of the thread.
				try{
					// Busy-waits until the cue stops playing.
					do{}
					while(soundBuffer.Status.Playing == true);
				}
					//idle
				catch{}
			}
			if(curWav!=null){
				soundBuffer.Dispose();
				// Stored in the shared field so that killSound can dispose this buffer too.
				soundBuffer = new SecondaryBuffer(curWav,ApplicationDevice);	
				soundBuffer.Play(0,BufferPlayFlags.Default);				
				do{}
				while(soundBuffer.Status.Playing == true);
			}
		}
		/// <summary>
		/// Cancel adds nothing, but it still refreshes the panel and closes the form, as clip
		/// buttons do.
		/// </summary>
		private void Button_Click(object sender, System.EventArgs e)
		{
			Clip c;
			switch(((Button)sender).Name)
			{
				case "Clip1":
					// Arguments are the display name, the clip sound and the cue sound, matching
					// the preview in Button_Enter.
					c =new Clip(ApplicationDevice,"Flute 1","miscFlute1.wav","clipFlute.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip2":
					c =new Clip(ApplicationDevice,"Flute 2","miscFlute2.wav","clipFlute.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip3":
					c =new Clip(ApplicationDevice,"Flute 3","miscFlute3.wav","clipFlute.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
				case "Clip4":
					c =new Clip(ApplicationDevice,"Flute 4","miscFlute4.wav","clipFlute.wav");
					((Measure)measures[curMeasure]).addClip(c);
					break;
			
				case "Cancel":
					break;
			}
			refresh();
			this.Close();				
		}
		/// <summary>
		/// Called on every focus change and from Dispose; the thread is aborted before the buffer
		/// is disposed, so the polling loop in playSound never reads a disposed buffer.
		/// </summary>
		private void killSound(){
		//clean up sound	
			if(soundThread!=null){
				soundThread.Abort();
				// Abort only raises an exception in the target thread, so a request that is still
				// pending is repeated once.
				if(soundThread.ThreadState==System.Threading.ThreadState.AbortRequested)
					soundThread.Abort();
			}	
			if(soundBuffer!=null){
				soundBuffer.Dispose();
				// Nulling lets later killSound calls and the check in playSound skip the disposed
				// buffer.
				soundBuffer=null;
			}	
		}																			
	}
}
