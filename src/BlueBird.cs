/*
 * Builds a song as a list of measures, each holding clips, and speaks every action aloud through
 * DirectSound so the window can be used by sound alone. The constructor creates the first measure,
 * the display panel that draws the list, the sound device and the preloaded spoken-number buffers,
 * and then starts the spoken instructions. Keys and button clicks move the shared `curMeasure` and
 * `curClip` cursors, and `refresh` pushes the list and both cursors to the panel. Whole-song
 * playback runs on `playThread`, which places a "blank" clip in each empty measure and removes
 * those clips afterwards. Measure numbers are spoken on `measureThread`.
 */
namespace Bluebird
{
	using System;
	using System.Threading;
	using System.Drawing; 
	using System.Windows.Forms;
	using System.ComponentModel;
	using Microsoft.DirectX;
	using Microsoft.DirectX.DirectSound;

	public class BlueBird : System.Windows.Forms.Form 
	{
		/// <summary>
		/// The same list object is handed to the display panel and to every instrument choice
		/// window. The constructor and StartOver fill it with STARTNUMMEASURES measures, and
		/// deleteMeasure adds one back when it empties.
		/// </summary>
		public System.Collections.ArrayList measures;
		/// <summary>
		/// Index into measures. Moving left or right resets curClip, the clip index within this
		/// measure, to 0.
		/// </summary>
		public int curMeasure=0;
		public int curClip=0;
		/// <summary>
		/// Set when Play or LoopPlay starts. While it is set, deleteMeasure does nothing, a second
		/// playback cannot start, and measure numbers are not spoken.
		/// </summary>
		bool isPlaying = false;
		int STARTNUMMEASURES = 1;
		string PathSoundFile = "";
		/// <summary>
		/// Spoken-number clips filled by initNumberBuffers. below20Buffers[n] says n for 0 to 19,
		/// tensBuffers[i] says (i + 2) * 10, and hundredsBuffers holds 100 and 200.
		/// </summary>
		SecondaryBuffer[] below20Buffers;
		SecondaryBuffer[] tensBuffers;
		SecondaryBuffer[] hundredsBuffers;
		SecondaryBuffer and;
		/// <summary>
		/// playThread runs Play or LoopPlay, and measureThread runs playNumbers.
		/// </summary>
		Thread playThread;
		Thread measureThread;
		/// <summary>
		/// One slot shared by control prompts and measure announcements. clearBuffer disposes the
		/// old buffer before either of them puts a new one here.
		/// </summary>
		SecondaryBuffer soundBuffer;
		SecondaryBuffer measureBuffer;
		SecondaryBuffer instructions;

		Device ApplicationDevice; // Represents the Direct Sound Device we need for the SecondaryBuffer

		public System.Windows.Forms.Button Guitar;
		private System.Windows.Forms.Button Bass;
		private System.Windows.Forms.Button Vocals;
		private System.Windows.Forms.Button Keyboard;
		private System.Windows.Forms.GroupBox Instruments;
		private System.Windows.Forms.Button PlayStop;
		private System.Windows.Forms.Button Insert;
		private System.Windows.Forms.Button Last;
		private System.Windows.Forms.Button PlaySingle;
		private System.Windows.Forms.GroupBox ControlsGroup;
		private System.Windows.Forms.GroupBox Measures;
		private System.Windows.Forms.Button Drum;
		private System.Windows.Forms.Button First;
		DisplayPanel myDisplayPanel;
		private System.Windows.Forms.Button StartOver;
		private System.Windows.Forms.Button Quit;
		private System.Windows.Forms.Button Delete;
		private System.Windows.Forms.Button Loop;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The order of steps matters: measures must exist before the display panel is built over
		/// them, and InitializeComponent must create the Measures group box before the panel is
		/// added to it. The device must exist before any SecondaryBuffer is created.
		/// </summary>
		public BlueBird()
		{
			// start main class code additions
			measures = new System.Collections.ArrayList(STARTNUMMEASURES);
			for (int i = 0; i < STARTNUMMEASURES; i++)
			{
				Measure m = new Measure();
				measures.Insert(i, m);
			}

			InitializeComponent();
			Application.AddMessageFilter (new TestMessageFilter (this));
      
			// ensure we are accessible
      
			this.IsAccessible = true;
			
			// Only the form's direct children are visited, which are the three group boxes; the
			// buttons inside them are not.
			foreach (Control c in this.Controls)
			{
				c.IsAccessible = true;
			}

			myDisplayPanel = new DisplayPanel(measures, curMeasure);
			this.Measures.Controls.Add(this.myDisplayPanel);
			this.myDisplayPanel.Location = new System.Drawing.Point(16, 24);
			this.myDisplayPanel.Name = "myDisplayPanel";
			this.myDisplayPanel.Size = new System.Drawing.Size(824, 168);
			this.myDisplayPanel.TabIndex = 0;
			
			ApplicationDevice = new Device();
			// Priority cooperative level ties the sound device to this window.
			ApplicationDevice.SetCooperativeLevel(this, CooperativeLevel.Priority);

			soundBuffer = new SecondaryBuffer("displayBlank.wav", ApplicationDevice); //0-20, tens, 100, 200, and
			
			// There are twenty entries for 0 to 19, eight for twenty through ninety, and two for
			// one hundred and two hundred.
			below20Buffers = new SecondaryBuffer[20];
			tensBuffers = new SecondaryBuffer[8];
			hundredsBuffers = new SecondaryBuffer[2];

			initNumberBuffers();
			and = new SecondaryBuffer("numberAnd.wav", ApplicationDevice);

			measureBuffer = new SecondaryBuffer("displayMeasure.wav", ApplicationDevice);
			instructions = new SecondaryBuffer("Instructions.wav", ApplicationDevice);

			instructions.Play(0, BufferPlayFlags.Default);
			
		  // end main class additions
			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The playback thread is stopped before the components are disposed, so it no longer
			// calls back into the form. measureThread is not aborted here.
			if (playThread != null)
			{
				playThread.Abort();
			}

			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		//Parses key data and does switch case to determine what keyboard command 
		//to follow, or allow it to run normally otherwise.
		public bool HandleKeys(Keys keyData)
		{	
			// True means the key was handled here. Keys with no command fall through to
			// base.IsInputKey, and the listed letters take that same default path.
			bool value = true;
			switch (keyData)
			{
				case Keys.Up:
					shiftUp();
					break;
				case Keys.Down:
					shiftDown();
					break;
				case Keys.Left:
					shiftLeft();
					break;
				case Keys.Right:
					shiftRight();
					break;
				case Keys.Enter:
					deleteClip();
					break;
				// Escape silences both the current control prompt and any instructions that are
				// playing. A measure announcement is stopped before its buffer is disposed.
				case Keys.Escape:
					if (measureThread != null)
						measureThread.Abort();
					clearBuffer();
					clearInstructions();
					break;
				case Keys.J:
					jPressed();
					break;
				case Keys.S:
					playStop();
					break;
				case Keys.I:
					readInstructions();
					break;
				case Keys.D:
					deleteMeasure();
					break;
				case Keys.Q:
					// Q closes the window in the same way as the Quit button.
					this.Dispose();
					break;
				case Keys.H:
					shortCuts();
					break;
				case Keys.C:
					playCur();
					break;
					
				case Keys.E:
				case Keys.F:
				case Keys.G:
				case Keys.K:
				case Keys.L:
				case Keys.M:
				case Keys.N:
				case Keys.O:
				case Keys.P:
				case Keys.R:
				case Keys.T:
				case Keys.U:
				case Keys.V:
				case Keys.W:
				case Keys.X:
				case Keys.Y:
				case Keys.Z:
				default:
				{
					value = base.IsInputKey(keyData);
				}break;
			}
			return value;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BlueBird));
			this.Guitar = new System.Windows.Forms.Button();
			this.Bass = new System.Windows.Forms.Button();
			this.Keyboard = new System.Windows.Forms.Button();
			this.Vocals = new System.Windows.Forms.Button();
			this.Instruments = new System.Windows.Forms.GroupBox();
			this.Drum = new System.Windows.Forms.Button();
			this.ControlsGroup = new System.Windows.Forms.GroupBox();
			this.Loop = new System.Windows.Forms.Button();
			this.Quit = new System.Windows.Forms.Button();
			this.Delete = new System.Windows.Forms.Button();
			this.StartOver = new System.Windows.Forms.Button();
			this.PlaySingle = new System.Windows.Forms.Button();
			this.Last = new System.Windows.Forms.Button();
			this.Insert = new System.Windows.Forms.Button();
			this.PlayStop = new System.Windows.Forms.Button();
			this.First = new System.Windows.Forms.Button();
			this.Measures = new System.Windows.Forms.GroupBox();
			this.Instruments.SuspendLayout();
			this.ControlsGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// Guitar
			// 
			this.Guitar.AccessibleDescription = "Guitar";
			this.Guitar.AccessibleName = "Guitar";
			this.Guitar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Guitar.Location = new System.Drawing.Point(16, 24);
			this.Guitar.Name = "Guitar";
			this.Guitar.Size = new System.Drawing.Size(168, 168);
			this.Guitar.TabIndex = 0;
			this.Guitar.Text = "Guitar";
			this.Guitar.Click += new System.EventHandler(this.Instrument_Click);
			this.Guitar.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Bass
			// 
			this.Bass.AccessibleDescription = "Bass";
			this.Bass.AccessibleName = "Bass";
			this.Bass.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Bass.Location = new System.Drawing.Point(184, 24);
			this.Bass.Name = "Bass";
			this.Bass.Size = new System.Drawing.Size(168, 168);
			this.Bass.TabIndex = 1;
			this.Bass.Text = "Bass";
			this.Bass.Click += new System.EventHandler(this.Instrument_Click);
			this.Bass.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Keyboard
			// 
			this.Keyboard.AccessibleDescription = "Keyboard";
			this.Keyboard.AccessibleName = "Keyboard";
			this.Keyboard.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Keyboard.Location = new System.Drawing.Point(520, 24);
			this.Keyboard.Name = "Keyboard";
			this.Keyboard.Size = new System.Drawing.Size(168, 168);
			this.Keyboard.TabIndex = 3;
			this.Keyboard.Text = "Keyboard";
			this.Keyboard.Click += new System.EventHandler(this.Instrument_Click);
			this.Keyboard.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Vocals
			// 
			this.Vocals.AccessibleDescription = "Vocals";
			this.Vocals.AccessibleName = "Vocals";
			this.Vocals.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Vocals.Location = new System.Drawing.Point(688, 24);
			this.Vocals.Name = "Vocals";
			this.Vocals.Size = new System.Drawing.Size(160, 168);
			this.Vocals.TabIndex = 4;
			this.Vocals.Text = "Misc";
			this.Vocals.Click += new System.EventHandler(this.Instrument_Click);
			this.Vocals.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Instruments
			// 
			this.Instruments.AccessibleDescription = "Here are the selections for the various sounds you can make!";
			this.Instruments.AccessibleName = "Instruments";
			this.Instruments.Controls.Add(this.Drum);
			this.Instruments.Controls.Add(this.Guitar);
			this.Instruments.Controls.Add(this.Vocals);
			this.Instruments.Controls.Add(this.Bass);
			this.Instruments.Controls.Add(this.Keyboard);
			this.Instruments.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Instruments.Location = new System.Drawing.Point(16, 16);
			this.Instruments.Name = "Instruments";
			this.Instruments.Size = new System.Drawing.Size(864, 208);
			this.Instruments.TabIndex = 5;
			this.Instruments.TabStop = false;
			this.Instruments.Text = "Instruments";
			// 
			// Drum
			// 
			this.Drum.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Drum.Location = new System.Drawing.Point(352, 24);
			this.Drum.Name = "Drum";
			this.Drum.Size = new System.Drawing.Size(168, 168);
			this.Drum.TabIndex = 2;
			this.Drum.Text = "Drums";
			this.Drum.Click += new System.EventHandler(this.Instrument_Click);
			this.Drum.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// ControlsGroup
			// 
			this.ControlsGroup.Controls.Add(this.Loop);
			this.ControlsGroup.Controls.Add(this.Quit);
			this.ControlsGroup.Controls.Add(this.Delete);
			this.ControlsGroup.Controls.Add(this.StartOver);
			this.ControlsGroup.Controls.Add(this.PlaySingle);
			this.ControlsGroup.Controls.Add(this.Last);
			this.ControlsGroup.Controls.Add(this.Insert);
			this.ControlsGroup.Controls.Add(this.PlayStop);
			this.ControlsGroup.Controls.Add(this.First);
			this.ControlsGroup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ControlsGroup.Location = new System.Drawing.Point(16, 240);
			this.ControlsGroup.Name = "ControlsGroup";
			this.ControlsGroup.Size = new System.Drawing.Size(864, 136);
			this.ControlsGroup.TabIndex = 6;
			this.ControlsGroup.TabStop = false;
			this.ControlsGroup.Text = "Controls";
			// 
			// Loop
			// 
			this.Loop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Loop.Location = new System.Drawing.Point(192, 24);
			this.Loop.Name = "Loop";
			this.Loop.Size = new System.Drawing.Size(152, 40);
			this.Loop.TabIndex = 7;
			this.Loop.Text = "Loop";
			this.Loop.Click += new System.EventHandler(this.Loop_Click);
			this.Loop.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Quit
			// 
			this.Quit.AccessibleDescription = "Quit Button";
			this.Quit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Quit.Location = new System.Drawing.Point(648, 80);
			this.Quit.Name = "Quit";
			this.Quit.Size = new System.Drawing.Size(192, 40);
			this.Quit.TabIndex = 14;
			this.Quit.Text = "Quit";
			this.Quit.Click += new System.EventHandler(this.Quit_Click);
			this.Quit.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Delete
			// 
			this.Delete.AccessibleDescription = "Delete Single Measure";
			this.Delete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Delete.Location = new System.Drawing.Point(696, 24);
			this.Delete.Name = "Delete";
			this.Delete.Size = new System.Drawing.Size(144, 40);
			this.Delete.TabIndex = 10;
			this.Delete.Text = "Delete Single Measure";
			this.Delete.Click += new System.EventHandler(this.Delete_Click);
			this.Delete.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// StartOver
			// 
			this.StartOver.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.StartOver.Location = new System.Drawing.Point(440, 80);
			this.StartOver.Name = "StartOver";
			this.StartOver.Size = new System.Drawing.Size(192, 40);
			this.StartOver.TabIndex = 13;
			this.StartOver.Text = "Start Over";
			this.StartOver.Click += new System.EventHandler(this.StartOver_Click);
			this.StartOver.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// PlaySingle
			// 
			this.PlaySingle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.PlaySingle.Location = new System.Drawing.Point(360, 24);
			this.PlaySingle.Name = "PlaySingle";
			this.PlaySingle.Size = new System.Drawing.Size(152, 40);
			this.PlaySingle.TabIndex = 8;
			this.PlaySingle.Text = "Play Single Measure";
			this.PlaySingle.Click += new System.EventHandler(this.PlaySingle_Click);
			this.PlaySingle.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Last
			// 
			this.Last.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Last.Location = new System.Drawing.Point(232, 80);
			this.Last.Name = "Last";
			this.Last.Size = new System.Drawing.Size(192, 40);
			this.Last.TabIndex = 12;
			this.Last.Text = "Go to Last Measure";
			this.Last.Click += new System.EventHandler(this.Last_Click);
			this.Last.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Insert
			// 
			this.Insert.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Insert.Location = new System.Drawing.Point(528, 24);
			this.Insert.Name = "Insert";
			this.Insert.Size = new System.Drawing.Size(152, 40);
			this.Insert.TabIndex = 9;
			this.Insert.Text = "Insert Single Measure";
			this.Insert.Click += new System.EventHandler(this.Insert_Click);
			this.Insert.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// PlayStop
			// 
			this.PlayStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.PlayStop.Location = new System.Drawing.Point(24, 24);
			this.PlayStop.Name = "PlayStop";
			this.PlayStop.Size = new System.Drawing.Size(152, 40);
			this.PlayStop.TabIndex = 6;
			this.PlayStop.Text = "Play";
			this.PlayStop.Click += new System.EventHandler(this.PlayStop_Click);
			this.PlayStop.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// First
			// 
			this.First.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.First.Location = new System.Drawing.Point(24, 80);
			this.First.Name = "First";
			this.First.Size = new System.Drawing.Size(192, 40);
			this.First.TabIndex = 11;
			this.First.Text = "Go to First Measure";
			this.First.Click += new System.EventHandler(this.First_Click);
			this.First.Enter += new System.EventHandler(this.Button_Enter);
			// 
			// Measures
			// 
			this.Measures.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.Measures.Location = new System.Drawing.Point(16, 392);
			this.Measures.Name = "Measures";
			this.Measures.Size = new System.Drawing.Size(864, 208);
			this.Measures.TabIndex = 7;
			this.Measures.TabStop = false;
			this.Measures.Text = "Measures";
			// 
			// BlueBird
			// 
			this.AccessibleDescription = "Main";
			this.AccessibleName = "Main";
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(896, 616);
			this.Controls.Add(this.Measures);
			this.Controls.Add(this.ControlsGroup);
			this.Controls.Add(this.Instruments);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "BlueBird";
			this.Text = "BlueBird";
			this.Instruments.ResumeLayout(false);
			this.ControlsGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Windows Forms needs the single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.EnableVisualStyles();
			Application.DoEvents();
			Application.Run(new BlueBird());	
    }			

		// start additional methods
	
		private void Instrument_Click(object sender, System.EventArgs e)
		{
			// Dispatch uses the button's Name, not its Text, so the button labeled "Misc" arrives
			// here as "Vocals".
			string tag = ((Button) sender).Name;
			switch (tag)
			{
				case "Guitar":
					guitarChoices g = new guitarChoices(curMeasure, measures, myDisplayPanel, curClip);
					// Show is not modal, so the repaint below runs at once, before any choice is
					// made in the new window.
					g.Show();
					break;
				case "Bass":
					bassChoices b = new bassChoices(curMeasure, measures, myDisplayPanel, curClip);
					b.Show();
					break;
				case "Drum":
					drumChoices d = new drumChoices(curMeasure, measures, myDisplayPanel, curClip);
					d.Show();
					break;
				case "Keyboard":
					keyboardChoices k = new keyboardChoices(curMeasure, measures, myDisplayPanel, curClip);
					k.Show();
					break;
				case "Vocals":
					miscChoices m = new miscChoices(curMeasure, measures, myDisplayPanel, curClip);
					m.Show();
					break;
				default:
					break;
			}
			myDisplayPanel.Invalidate();
			myDisplayPanel.Update();
		}

		private void First_Click(object sender, System.EventArgs e)
		{
			// curClip is left unchanged by this jump.
			curMeasure=0;
			refresh();
		}

		private void Last_Click(object sender, System.EventArgs e)
		{
			curMeasure = measures.Count - 1;
			refresh();
		}

		private void PlayStop_Click(object sender, System.EventArgs e)
		{
			// The button text doubles as the playback state. Play starts only if no playback is
			// running, so a running Loop blocks it.
			if (this.PlayStop.Text.Equals("Play"))
			{
				if (!isPlaying)
				{
					this.PlayStop.Text = "Stop";
					playThread = new Thread(new ThreadStart(this.Play));
					playThread.Start();
					isPlaying = true;
				}
			}
			else if (this.PlayStop.Text.Equals("Stop"))
			{
				// After the thread is aborted, every clip buffer is disposed and the placeholder
				// "blank" clips are removed from empty measures.
				playThread.Abort();
				disposeBuffers();
				this.PlayStop.Text = "Play";
				isPlaying = false;
				deleteBlanks();
			}
		}

		private void playStop()
		{
			// This is the same toggle as PlayStop_Click, run from the S key, except that isPlaying
			// is cleared before the buffers are disposed.
			if (this.PlayStop.Text.Equals("Play"))
			{
				if (!isPlaying)
				{
					this.PlayStop.Text = "Stop";
					playThread = new Thread(new ThreadStart(this.Play));
					playThread.Start();
					isPlaying = true;
				}
			}
			else if (this.PlayStop.Text.Equals("Stop"))
			{
				playThread.Abort();
				isPlaying= false;
				disposeBuffers();
				this.PlayStop.Text = "Play";
				deleteBlanks();
			}
		}
		private void Insert_Click(object sender, System.EventArgs e)
		{
			insertMeasure();
		}

		private void PlaySingle_Click(object sender, System.EventArgs e)
		{
			playCur();
		}

		private void StartOver_Click(object sender, System.EventArgs e)
		{
			// Any playback is stopped and its buffers are released before the list is replaced.
			// The display panel receives the new list through refresh.
			isPlaying = false;
			if (playThread != null)
			{
				playThread.Abort();
			}
			disposeBuffers();
			curMeasure=0;
			measures = new System.Collections.ArrayList(STARTNUMMEASURES);
			for (int i = 0; i < STARTNUMMEASURES; i++)
			{
				Measure m = new Measure();
				measures.Insert(i, m);
			}
			if (this.PlayStop.Text.Equals("Stop"))
			{
				this.PlayStop.Text = "Play";
			}
			if (this.Loop.Text.Equals("Stop"))
			{
				this.Loop.Text = "Loop";
			}
			refresh();
		}

		private void shiftLeft()
		{
			curClip = 0;
			// Stops at the first measure, and then speaks the measure number.
			if (curMeasure != 0)
				curMeasure--;
			refresh();
			playMeasureName();		
		}

		private void shiftRight()
		{
			curClip = 0;
			
			// Moving past the last measure appends an empty one. For example, with 3 measures and
			// curMeasure 2, curMeasure becomes 3, which equals Count, so a fourth measure is
			// added.
			if (curMeasure <= measures.Count)
				curMeasure++;

			if (curMeasure == measures.Count)
			{
				Measure m = new Measure();
				measures.Add(m);
			}
			
			refresh();
			playMeasureName();		
		}

		private void shiftUp()
		{
			// Stops at clip 0. The clip's name is spoken only if getClip returns an object.
			if (curClip > 0)
				curClip--;

			if(((Measure)measures[curMeasure]).getClip(curClip) != null)
				((Measure)measures[curMeasure]).getClip(curClip).playName();
			refresh();
		}

		private void shiftDown()
		{
			// Moves down only while a later clip exists. With 0 clips the test is -1 > 0, so
			// curClip stays 0.
			if (((Measure)measures[curMeasure]).getNumClips() - 1> curClip )
				curClip++;

			if(((Measure)measures[curMeasure]).getClip(curClip) != null)
				((Measure)measures[curMeasure]).getClip(curClip).playName();
			refresh();
		}

		private void deleteClip()
		{
				if(!((Measure)measures[curMeasure]).isEmpty())
				{
					((Measure)measures[curMeasure]).deleteClip(curClip);

					// If the deleted clip was the last one, the cursor steps up. For example, with
					// 3 clips and curClip 2, one delete leaves 2 clips, curClip equals 2, and
					// shiftUp moves it to 1.
					if (curClip == ((Measure)measures[curMeasure]).getNumClips())
					{
						shiftUp();
					}
				}
				refresh();
				System.Console.WriteLine(((Measure) measures[curMeasure]).getNumClips());
				System.Console.WriteLine(curClip);
		}

		private void insertMeasure()
		{
			Measure m = new Measure();
			// The new empty measure takes the current index, so the cursor now points at it and
			// the old current measure moves one place right.
			measures.Insert(curMeasure, m);
			refresh();
		}

		private void deleteMeasure()
		{
			if (!isPlaying)
			{
				// lastIndex ends as the index of the last non-empty measure, or 0 if every measure
				// is empty.
				int lastIndex = 0 ;
				for (int i = 0; i < measures.Count; i++)
				{
					if (!((Measure)measures[i]).isEmpty())
					{
						lastIndex = i;
					}
				}

				//ensure 1 measure
				if (((Measure)measures[curMeasure]).getNumClips()> 0)
				{
					((Measure)measures[curMeasure]).deleteAllClips();
				}

				measures.RemoveAt(curMeasure);

				// If the removed measure was the last filled one or the final entry, the cursor
				// steps left, which also speaks the number. For example, removing index 2 from 3
				// measures leaves Count 2 = curMeasure, so the cursor moves to 1.
				if ((curMeasure == lastIndex && curMeasure > 0) || (curMeasure == measures.Count && curMeasure > 0))
				{
					shiftLeft();
				} else if (measures.Count == 0)
				{
					// The list is never left empty; a fresh measure is inserted at index 0.
					insertMeasure();
				}
				refresh();
			}
		}
		public int getCurMeasure()
		{
			return curMeasure;
		}

		private void refresh()
		{
			// The panel gets the current list and both cursors, and is then repainted at once.
			myDisplayPanel.update(measures, curMeasure, curClip);
			myDisplayPanel.Invalidate();
			myDisplayPanel.Update();
		}


		//Plays sound file selected
		private void jPressed()
		{
			// Nothing plays when the current measure has no clips.
			if(!((Measure)measures[curMeasure]).isEmpty())
				((Measure)measures[curMeasure]).getClip(curClip).playSound();
		}

		private void playMeasureName()
		{
			// Nothing is announced while a song plays, so the shiftRight calls made during
			// playback stay silent.
			if (!isPlaying)
			{
				if (measureThread != null)
				{
					measureThread.Abort();
					try 
					{
						if (measureThread.ThreadState == System.Threading.ThreadState.Aborted)
						{
							measureThread.Abort();
						}
					} catch (ThreadStateException e) {
						System.Console.WriteLine(e.StackTrace); 
					}

				}

				// The announcement runs on its own thread because playNumbers waits in loops until
				// each clip ends, and that waiting would block the window.
				measureThread =new Thread(new ThreadStart(this.playNumbers));
				measureThread.Start();
			}
		}

		private void Button_Enter(object sender, System.EventArgs e)
		{
			// A measure announcement is stopped and the previous prompt disposed first, so moving
			// focus quickly cuts off the old announcement.
			if (measureThread != null)
				measureThread.Abort();
			clearBuffer();
			string tag = ((Button) sender).Name;
			// Names with no case here, such as Delete, leave soundBuffer null after clearBuffer,
			// so the null check below skips playback.
			switch (tag)
			{
				case "Guitar":
					soundBuffer = new SecondaryBuffer("controlGuitarHighlighted.wav", ApplicationDevice);
					break;
				case "Bass":
					soundBuffer = new SecondaryBuffer("controlBassHighlighted.wav", ApplicationDevice);
					break;
				case "Vocals":
					soundBuffer = new SecondaryBuffer("controlMiscHighlighted.wav", ApplicationDevice);
					break;
				case "Keyboard":
					soundBuffer = new SecondaryBuffer("controlKeyboardsHighlighted.wav", ApplicationDevice);
					break;
				case "Drum":
					soundBuffer = new SecondaryBuffer("controlDrumsHighlighted.wav", ApplicationDevice);
					break;
				case "First":
					soundBuffer = new SecondaryBuffer("controlGotoFirstMeasure.wav", ApplicationDevice);
					break;
				case "Last":
					soundBuffer = new SecondaryBuffer("controlGotoLastMeasure.wav", ApplicationDevice);
					break;
				case "StartOver":
					soundBuffer = new SecondaryBuffer("controlStartOver.wav", ApplicationDevice);
					break;
				case "PlayStop":
					// The prompt follows the button's current text, so it says "stop" while a song
					// is playing.
					if (this.PlayStop.Text.Equals("Play"))
					{
						soundBuffer = new SecondaryBuffer("controlPlay.wav", ApplicationDevice);
					}
					else
					{
						soundBuffer = new SecondaryBuffer("controlStop.wav", ApplicationDevice);
					}
					break;
				case "Insert":
					soundBuffer = new SecondaryBuffer("controlInsertMeasure.wav", ApplicationDevice);
					break;
				case "PlaySingle":
					soundBuffer = new SecondaryBuffer("controlPlaySingleMeasure.wav", ApplicationDevice);
					break;
				case "Quit":
					soundBuffer = new SecondaryBuffer("controlQuit.wav", ApplicationDevice);
					break;
				case "Loop":
					soundBuffer = new SecondaryBuffer("controlLoop.wav", ApplicationDevice);
					break;
			}
			
			if (soundBuffer != null)
				soundBuffer.Play(0, BufferPlayFlags.Default);
		}

		private void clearBuffer()
		{
			if (soundBuffer != null)
			{
				soundBuffer.Dispose();
				// The field is set to null so the other callers can tell that no buffer is held.
				soundBuffer = null;
			}
		}

		private void clearInstructions()
		{
			if (instructions != null)
			{
				instructions.Dispose();
				instructions = null;
			}
		}
		private void Delete_Click(object sender, System.EventArgs e)
		{
			deleteMeasure();
		}

		private void Quit_Click(object sender, System.EventArgs e)
		{
			this.Dispose();
		}

		private void Loop_Click(object sender, System.EventArgs e)
		{
			// This is the same toggle as Play/Stop, using the Loop button's text and the LoopPlay
			// thread.
			if (this.Loop.Text.Equals("Loop"))
			{
				if (!isPlaying)
				{
					this.Loop.Text = "Stop";
					playThread = new Thread(new ThreadStart(this.LoopPlay));
					playThread.Start();
					isPlaying = true;
				}
			}
			else if (this.Loop.Text.Equals("Stop"))
			{
				playThread.Abort();
				disposeBuffers();
				isPlaying = false;
				this.Loop.Text = "Loop";
				deleteBlanks();
			}
		}

		private void Play()
		{
			// Runs on playThread; the display and the measure list are changed through the
			// window's own thread.
			curMeasure = 0;
			this.Invoke(new MethodInvoker(this.refresh));

			for (int i = 0; i < measures.Count; i++)
			{
				if (((Measure)measures[i]).isEmpty())
				{
					// An empty measure gets a placeholder clip so the song passes through it
					// instead of skipping it. deleteBlanks removes these placeholders when
					// playback ends.
					Clip c = new Clip(ApplicationDevice, "blank","displayBlank.wav","displayBlank.wav");
					((Measure)measures[i]).addClip(c);
				}

				((Measure)measures[i]).play();
				// Waits by polling until the measure reports it has finished.
				do 
				{
				} while (((Measure)measures[i]).stillPlaying());

				// The cursor advances only while a later measure exists, so shiftRight never
				// appends a measure at the end of the song.
				if (curMeasure < measures.Count-1)
				{
					this.Invoke(new MethodInvoker(this.shiftRight));
				}
				this.Invoke(new MethodInvoker(this.refresh));
			}
			this.Invoke(new MethodInvoker(delegate { this.PlayStop.Text = "Play"; }));
			this.Invoke(new MethodInvoker(this.deleteBlanks));
			// This flag is cleared only after the button text is reset and the blanks are removed.
			isPlaying = false;
		}

		private void LoopPlay()
		{
			curMeasure = 0;
			this.Invoke(new MethodInvoker(this.refresh));
			// curIndex tracks the measure being played, apart from the display cursor.
			int curIndex = 0;
			// The loop never exits on its own; it ends only when the Loop toggle, StartOver or
			// Dispose aborts the thread.
			while (true)
			{
				if (((Measure)measures[curIndex]).isEmpty())
				{
					Clip c = new Clip(ApplicationDevice, "blank","displayBlank.wav","displayBlank.wav");
					((Measure)measures[curIndex]).addClip(c);
				}

				((Measure)measures[curIndex]).play();
				do 
				{
				} while (((Measure)measures[curIndex]).stillPlaying());

				if (curMeasure < measures.Count-1)
				{
					this.Invoke(new MethodInvoker(this.shiftRight));
				}
				this.Invoke(new MethodInvoker(this.refresh));
				curIndex++;
				// After the final measure, the placeholders are removed and both indexes go back
				// to 0 before the next pass.
				if (curIndex == measures.Count)
				{
					this.Invoke(new MethodInvoker(this.deleteBlanks));
					curIndex = 0;
					curMeasure = 0;
					this.Invoke(new MethodInvoker(this.refresh));
				}
			}
		}

		private void disposeBuffers()
		{
			// Only measures that hold clips have their clips' buffers disposed.
			for (int i=0; i < measures.Count; i++)
			{
				if (!((Measure)measures[i]).isEmpty())
				{
					((Measure) measures[i]).disposeAllBuffers();
				}
			}
		}

		private void shortCuts()
		{
			// The old instructions are disposed first, so only one set plays at a time.
			clearInstructions();
			instructions = new SecondaryBuffer("shortcutInstructions.wav", ApplicationDevice);
			instructions.Play(0, BufferPlayFlags.Default);
		}

		private void readInstructions()
		{
			clearInstructions();
			instructions = new SecondaryBuffer("Instructions.wav", ApplicationDevice);
			instructions.Play(0, BufferPlayFlags.Default);
		}

		private void deleteBlanks()
		{
			for (int i =0; i < measures.Count;i++)
			{
				// Only clip 0 is checked. A placeholder is added only to a measure that was empty,
				// so it is that measure's sole clip.
				if ((!((Measure)measures[i]).isEmpty()) && ((Measure) measures[i]).getClip(0).getName().Equals("blank"))
				{
					((Measure) measures[i]).deleteClip(0);
				}
				refresh();
			}
		}

		private void initNumberBuffers()
		{
			// In below20Buffers the index equals the spoken number.
			below20Buffers[0]= new SecondaryBuffer("numberZero.wav", ApplicationDevice);
			below20Buffers[1]= new SecondaryBuffer("numberOne.wav", ApplicationDevice);
			below20Buffers[2]= new SecondaryBuffer("numberTwo.wav", ApplicationDevice);
			below20Buffers[3]= new SecondaryBuffer("numberThree.wav", ApplicationDevice);
			below20Buffers[4]= new SecondaryBuffer("numberFour.wav", ApplicationDevice);
			below20Buffers[5]= new SecondaryBuffer("numberFive.wav", ApplicationDevice);
			below20Buffers[6]= new SecondaryBuffer("numberSix.wav", ApplicationDevice);
			below20Buffers[7]= new SecondaryBuffer("numberSeven.wav", ApplicationDevice);
			below20Buffers[8]= new SecondaryBuffer("numberEight.wav", ApplicationDevice);
			below20Buffers[9]= new SecondaryBuffer("numberNine.wav", ApplicationDevice);

			below20Buffers[10]= new SecondaryBuffer("numberTen.wav", ApplicationDevice);
			below20Buffers[11]= new SecondaryBuffer("numberEleven.wav", ApplicationDevice);
			below20Buffers[12]= new SecondaryBuffer("numberTwelve.wav", ApplicationDevice);
			below20Buffers[13]= new SecondaryBuffer("numberThirteen.wav", ApplicationDevice);
			below20Buffers[14]= new SecondaryBuffer("numberFourteen.wav", ApplicationDevice);
			below20Buffers[15]= new SecondaryBuffer("numberFifteen.wav", ApplicationDevice);
			below20Buffers[16]= new SecondaryBuffer("numberSixteen.wav", ApplicationDevice);
			below20Buffers[17]= new SecondaryBuffer("numberSeventeen.wav", ApplicationDevice);
			below20Buffers[18]= new SecondaryBuffer("numberEighteen.wav", ApplicationDevice);
			below20Buffers[19]= new SecondaryBuffer("numberNineteen.wav", ApplicationDevice);

			// A tens buffer sits at the tens digit minus 2. For example, forty is tensBuffers[2].
			tensBuffers[0]= new SecondaryBuffer("numberTwenty.wav", ApplicationDevice);
			tensBuffers[1]= new SecondaryBuffer("numberThirty.wav", ApplicationDevice);
			tensBuffers[2]= new SecondaryBuffer("numberForty.wav", ApplicationDevice);
			tensBuffers[3]= new SecondaryBuffer("numberFifty.wav", ApplicationDevice);
			tensBuffers[4]= new SecondaryBuffer("numberSixty.wav", ApplicationDevice);
			tensBuffers[5]= new SecondaryBuffer("numberSeventy.wav", ApplicationDevice);
			tensBuffers[6]= new SecondaryBuffer("numberEighty.wav", ApplicationDevice);
			tensBuffers[7]= new SecondaryBuffer("numberNinety.wav", ApplicationDevice);

			hundredsBuffers[0]= new SecondaryBuffer("numberOneHundred.wav", ApplicationDevice);
			hundredsBuffers[1]= new SecondaryBuffer("numberTwoHundred.wav", ApplicationDevice);
		}

		private void playCur()
		{
			((Measure) measures[curMeasure]).play();
		}

		private void playNumbers()
		{
			// The word "measure" plays first and must finish before the number starts, because
			// every clip is polled until it stops.
			clearBuffer();
			soundBuffer = new SecondaryBuffer("displayMeasure.wav", ApplicationDevice);
			soundBuffer.Play(0, BufferPlayFlags.Default);
			BufferStatus status;
			do // measure
			{
				status = soundBuffer.Status;
			} while(status.Playing);

			// The number spoken is the zero-based index itself. For example, curMeasure 3 is said
			// as "three".
			int num = curMeasure;
			if (curMeasure >= 200)
			{
				// For 200 to 299, "two hundred" is said and the remainder is kept. "And" is added
				// when the remainder is 1 to 9, so 205 becomes "two hundred and five".
				num %= 200;
				hundredsBuffers[1].Play(0, BufferPlayFlags.Default);
				do 
				{
					status = hundredsBuffers[1].Status;
				} while(status.Playing);
				if ((num < 10) && (num >0))
				{
					soundBuffer = new SecondaryBuffer("numberAnd.wav", ApplicationDevice);
					soundBuffer.Play(0, BufferPlayFlags.Default);
					do 
					{
						status = soundBuffer.Status;
					} while(status.Playing);
				}
			}
			else if (curMeasure >= 100)
			{
				num %= 100;
				hundredsBuffers[0].Play(0, BufferPlayFlags.Default);
				do 
				{
					status = hundredsBuffers[0].Status;
				} while(status.Playing);
				if ((num < 10) && (num >0))
				{
					soundBuffer = new SecondaryBuffer("numberAnd.wav", ApplicationDevice);
					soundBuffer.Play(0, BufferPlayFlags.Default);
					do 
					{
						status = soundBuffer.Status;
					} while(status.Playing);
				}
			}

			if (num >= 20)
			{
				// Starts at i = 10 and steps down until num % (i*10) is below 10. For 45, i = 4
				// gives 45 % 40 = 5, so tensBuffers[2], "forty", plays.
				for (int i = (tensBuffers.Length +2); i >= 2; i-- )
				{
					if (((num%(i*10))== 0) || ((num%(i*10)) < 10))
					{
						tensBuffers[i-2].Play(0, BufferPlayFlags.Default);
						do 
						{
							status = tensBuffers[i-2].Status;
						} while(status.Playing);
						break;
					}
				}
			} else if (num > 9 && num <20)
			{
				// The first multiple of num at or above 10 is num itself. For 13, i = 13 and
				// below20Buffers[13] plays.
				for (int i=10; i < (below20Buffers.Length + 10); i++ )
				{
					if (i % num == 0)
					{
						below20Buffers[i].Play(0, BufferPlayFlags.Default);
						do 
						{
							status = below20Buffers[i].Status;
						} while(status.Playing);
						break;
					}
				}
			}

			// A units digit is spoken for 1 to 9 and for numbers above 20 whose last digit is not
			// zero. Numbers 10 to 20 and numbers ending in 0 get no units word.
			if ((num< 10 && (num%10) != 0) ||(num > 20 && (num%10) != 0))
			{

				for (int i = 9; i>=1; i--)
				{
					// For a last digit d from 2 to 9, the first i counting down from 9 that
					// divides d is d itself. For 45, d = 5 and "five" plays.
					if ((i>1) && ((curMeasure%10) % i == 0))
					{
						below20Buffers[i].Play(0, BufferPlayFlags.Default);
						do 
						{
							status = below20Buffers[i].Status;
						} while(status.Playing);
						break;
					}
				}

				if (curMeasure%10 != 0)
				{
					// A last digit of 1 has no divisor above 1 in the loop, so it is spoken here.
					// For 21 this gives "twenty one".
					if (curMeasure == 1 || (1%(curMeasure%10) == 0))
					{
						below20Buffers[1].Play(0, BufferPlayFlags.Default);
						do 
						{
							status = below20Buffers[1].Status;
						} while(status.Playing);
					}
				}
			}

			// Zero is spoken only for measure 0. A round number such as 100 ends after "one
			// hundred".
			if (curMeasure == 0)
			{
				below20Buffers[0].Play(0, BufferPlayFlags.Default);
				do 
				{
					status = below20Buffers[0].Status;
				} while(status.Playing);
			}
				

		}

		

	}
}
