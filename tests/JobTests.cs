/*
 * Drives the main form through keys, button clicks and focus changes, then checks the measures,
 * the cursor positions and the order of sound files reported by sound.Played(). Each test starts
 * from the state the base fixture builds and simulates input with Key, Select or PerformClick.
 * Song builds one measure per argument, where a clip name gives a measure holding that clip and
 * null gives an empty measure. Measure(i) reads a measure back. Any key that starts a measure
 * announcement or playback must be followed by Join or WaitFor before asserting, or the assertions
 * race the background thread.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;
using Xunit;

namespace Bluebird.Tests
{
	public class JobTests : FormTest
	{
		[Fact]
		public void StartOpensOneEmptyMeasureAndPlaysInstructions()
		{
			// This is the launch state every other test builds on: one empty measure with the
			// cursor on it, and opening holding the instructions followed by the highlighted
			// guitar button announcement.
			Assert.Single(form.measures);
			Assert.True(Measure(0).isEmpty());
			Assert.Equal(0, form.curMeasure);
			Assert.Equal(new[] { "Instructions.wav", "controlGuitarHighlighted.wav" }, opening);
		}

		[Fact]
		public void KeyDownReachesTheProgramThroughTheMessageFilter()
		{
			TestMessageFilter filter = new TestMessageFilter(form);
			// 0x100 and 0x101 are the Win32 WM_KEYDOWN and WM_KEYUP codes, and the key travels in
			// wParam.
			Message right = Message.Create(IntPtr.Zero, 0x100, (IntPtr)Keys.Right, IntPtr.Zero);
			Message a = Message.Create(IntPtr.Zero, 0x100, (IntPtr)Keys.A, IntPtr.Zero);
			Message keyUp = Message.Create(IntPtr.Zero, 0x101, (IntPtr)Keys.Right, IntPtr.Zero);

			// A handled shortcut returns true so the message is consumed; here Right moves the
			// cursor from measure 0 to measure 1.
			Assert.True(filter.PreFilterMessage(ref right));
			Assert.Equal(1, form.curMeasure);
			// A key that is not handled, and any key-up, pass through with false and leave the
			// cursor where it was.
			Assert.False(filter.PreFilterMessage(ref a));
			Assert.False(filter.PreFilterMessage(ref keyUp));
			Assert.Equal(1, form.curMeasure);
		}

		[Fact]
		public void FocusSpeaksTheButton()
		{
			Button("Bass").Select();
			Button("First").Select();
			Button("PlayStop").Select();
			Button("Loop").Select();
			// Setting the caption to Stop before focusing shows that the spoken file follows the
			// button's current text, not just its name.
			Button("PlayStop").Text = "Stop";
			Button("PlayStop").Select();

			Assert.Equal(new[] { "controlBassHighlighted.wav", "controlGotoFirstMeasure.wav", "controlPlay.wav", "controlLoop.wav", "controlStop.wav" },
				sound.Played());
		}

		[Theory]
		[InlineData("Guitar", "guitarChoices", "Clip2", "Guitar Funk 2", "clipFunk.wav", "guitarFunk2.wav")]
		[InlineData("Bass", "bassChoices", "Clip8", "Bass Rock 4", "clipRock.wav", "bassRock04.wav")]
		[InlineData("Drum", "drumChoices", "Clip8", "Drum Beat Kicks", "clipBeatKick.wav", "drumsBeatKick.wav")]
		[InlineData("Keyboard", "keyboardChoices", "Clip5", "Keyboard Starship 1", "clipStarship.wav", "keyboardStarship1a.wav")]
		[InlineData("Vocals", "miscChoices", "Clip3", "Flute 3", "clipFlute.wav", "miscFlute3.wav")]
		public void InstrumentDialogPreviewsAndAddsAClip(string instrument, string dialogName, string clip, string name, string intro, string wav)
		{
			// The clip goes into measure 1, so the cursor moves there first, and the announcement
			// thread must finish before the sounds are cleared.
			Key(Keys.Right);
			Join("measureThread");

			Form dialog = Open(instrument, dialogName);
			// Moving on while a preview waits stops it without harm.
			for (int i = 0; i < 20; i++)
			{
				Find(dialog, clip).Select();
				Find(dialog, "Cancel").Select();
			}
			// Cleared only after the churn, so the assertion counts just the final preview: the
			// intro file, then the clip itself.
			sound.Clear();
			Find(dialog, clip).Select();
			// The preview plays asynchronously, so the test polls until both files are recorded.
			WaitFor(() => sound.Played().Count == 2);
			Assert.Equal(new[] { intro, wav }, sound.Played());

			((Button)Find(dialog, clip)).PerformClick();
			// Clicking a clip button adds it to the current measure and also closes the dialog.
			Assert.True(dialog.IsDisposed);
			Assert.Equal(1, Measure(1).getNumClips());
			Assert.Equal(name, Measure(1).getClip(0).getName());
			sound.Clear();
			// J plays the selected clip, which shows that the added clip is the one selected in
			// measure 1.
			Key(Keys.J);
			Assert.Equal(new[] { wav }, sound.Played());

			// Reopening and cancelling must close the dialog without touching either measure.
			dialog = Open(instrument, dialogName);
			((Button)Find(dialog, "Cancel")).PerformClick();
			Assert.True(dialog.IsDisposed);
			Assert.Equal(1, Measure(1).getNumClips());
			Assert.True(Measure(0).isEmpty());
		}

		private Form Open(string instrument, string dialogName)
		{
			// Events are pumped after the click so the dialog is created and listed in
			// Application.OpenForms before it is looked up by name; Single throws if zero or
			// several forms match.
			Button(instrument).PerformClick();
			Application.DoEvents();
			return Application.OpenForms.Cast<Form>().Single(f => f.Name == dialogName);
		}

		[Fact]
		public void ArrowsMoveBetweenMeasuresAndSpeakTheNumber()
		{
			// Right from the last measure appends a new one, while Left at index 0 neither goes
			// below 0 nor removes anything, yet still repeats the announcement.
			Key(Keys.Right);
			Join("measureThread");
			Assert.Equal(2, form.measures.Count);
			Assert.Equal(1, form.curMeasure);
			Key(Keys.Left);
			Join("measureThread");
			Key(Keys.Left);
			Join("measureThread");
			Assert.Equal(0, form.curMeasure);
			Assert.Equal(2, form.measures.Count);
			// Each move speaks displayMeasure and then the index as a number word, so indices are
			// zero-based: 1, 0, 0.
			Assert.Equal(new[] { "displayMeasure.wav", "numberOne.wav", "displayMeasure.wav", "numberZero.wav", "displayMeasure.wav", "numberZero.wav" },
				sound.Played());
		}

		[Fact]
		public void EscapeAndFocusCutOffTheMeasureNumber()
		{
			// Each cut comes while "measure" is spoken; no number word may follow it.
			for (int i = 0; i < 20; i++)
			{
				sound.Clear();
				Key(Keys.Right);
				// Waits until displayMeasure, the first word, is recorded, then cuts in before the
				// number can follow.
				WaitFor(() => sound.Played().Count == 1);
				// Even passes press Escape, and odd passes focus Bass (i = 1, 5, 9...) or Drum (i
				// = 3, 7...), so both cut-off paths are exercised.
				if (i % 2 == 0)
					Key(Keys.Escape);
				else
					Button(i % 4 == 1 ? "Bass" : "Drum").Select();
				Join("measureThread");
				// A focus cut may add the button's own file, so only the absence of number words
				// is checked.
				Assert.DoesNotContain(sound.Played(), w => w.StartsWith("number"));
			}
		}

		[Theory]
		[InlineData(0, "numberZero")]
		[InlineData(13, "numberThirteen")]
		[InlineData(40, "numberForty")]
		[InlineData(21, "numberTwenty numberOne")]
		[InlineData(47, "numberForty numberSeven")]
		[InlineData(105, "numberOneHundred numberAnd numberFive")]
		[InlineData(230, "numberTwoHundred numberThirty")]
		public void MeasureNumbersAreSpokenInWords(int number, string words)
		{
			// Adds number + 1 measures to the existing one and puts the cursor on the last, so
			// Left lands on index number; for 21, that is 23 measures, cursor 22, then 21, spoken
			// as numberTwenty numberOne.
			for (int i = 1; i < number + 2; i++)
				form.measures.Add(new Measure());
			form.curMeasure = number + 1;
			Key(Keys.Left);
			Join("measureThread");
			// The expected list is the words split on spaces with .wav appended; for example, 105
			// becomes numberOneHundred, numberAnd, numberFive.
			Assert.Equal(("displayMeasure " + words).Split(' ').Select(w => w + ".wav"), sound.Played());
		}

		[Fact]
		public void FirstAndLastMeasureButtons()
		{
			// With three empty measures, Last goes to index 2 and First goes back to 0.
			Song(null, null, null);
			Button("Last").PerformClick();
			Assert.Equal(2, form.curMeasure);
			Button("First").PerformClick();
			Assert.Equal(0, form.curMeasure);
		}

		[Fact]
		public void UpAndDownMoveBetweenClipsAndSpeakTheirIntro()
		{
			// The clips are added straight to the model, so nothing is spoken until a key moves
			// the clip cursor.
			Measure(0).addClip(new Clip(device, "a", "guitarFunk1.wav", "clipFunk.wav"));
			Measure(0).addClip(new Clip(device, "b", "bassRock01.wav", "clipRock.wav"));
			// Down past the last clip stays on index 1 and Up past the first stays on 0, but every
			// press still speaks the intro of the clip it ends on.
			Key(Keys.Down);
			Assert.Equal(1, form.curClip);
			Key(Keys.Down);
			Assert.Equal(1, form.curClip);
			Key(Keys.Up);
			Key(Keys.Up);
			Assert.Equal(0, form.curClip);
			Assert.Equal(new[] { "clipRock.wav", "clipRock.wav", "clipFunk.wav", "clipFunk.wav" }, sound.Played());
		}

		[Fact]
		public void JPlaysTheClipAndCOrPlaySinglePlaysTheMeasure()
		{
			Song("guitarFunk1", null);
			Measure(0).addClip(new Clip(device, "b", "bassFunk1.wav", "clipFunk.wav"));
			form.curClip = 1;
			// J plays only the selected bassFunk1; C and PlaySingle each play the whole measure in
			// clip order; the final J, on the empty measure 1, adds nothing.
			Key(Keys.J);
			Key(Keys.C);
			Button("PlaySingle").PerformClick();
			form.curMeasure = 1;
			Key(Keys.J);
			Assert.Equal(new[] { "bassFunk1.wav", "guitarFunk1.wav", "bassFunk1.wav", "guitarFunk1.wav", "bassFunk1.wav" }, sound.Played());
		}

		[Fact]
		public void EnterDeletesTheSelectedClip()
		{
			Song("guitarFunk1");
			Measure(0).addClip(new Clip(device, "b", "bassFunk1.wav", "clipFunk.wav"));
			Measure(0).addClip(new Clip(device, "c", "drumsRock1.wav", "clipRock.wav"));
			// Enter deletes the clip at curClip, here 0, and the later clips shift up.
			Key(Keys.Enter);
			Assert.Equal(new[] { "b", "c" }, new[] { Measure(0).getClip(0).getName(), Measure(0).getClip(1).getName() });
			form.curClip = 1;
			// Deleting the last clip moves curClip back onto the new last clip, index 0.
			Key(Keys.Enter);
			Assert.Equal(1, Measure(0).getNumClips());
			Assert.Equal("b", Measure(0).getClip(0).getName());
			Assert.Equal(0, form.curClip);
		}

		[Fact]
		public void PlayButtonPlaysTheSongInOrder()
		{
			Song("guitarFunk1", null, "bassFunk1");
			// The caption flips to Stop while playing and returns to Play when the play thread
			// ends.
			Button("PlayStop").PerformClick();
			Assert.Equal("Stop", Button("PlayStop").Text);
			Join("playThread");
			// The empty middle measure is heard as displayBlank, yet it is empty again once
			// playback ends, with the cursor left on the last measure.
			Assert.Equal(new[] { "guitarFunk1.wav", "displayBlank.wav", "bassFunk1.wav" }, sound.Played());
			Assert.Equal("Play", Button("PlayStop").Text);
			Assert.True(Measure(1).isEmpty());
			Assert.Equal(2, form.curMeasure);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void StoppingPlaybackRemovesTheBlanks(bool key)
		{
			Song(null, "guitarFunk1");
			Key(Keys.S);
			// Stops while measure 0's blank is sounding, so guitarFunk1 in measure 1 must never
			// play; S and PlayStop both act as toggles.
			WaitFor(() => sound.Played().Contains("displayBlank.wav"));
			if (key)
				Key(Keys.S);
			else
				Button("PlayStop").PerformClick();
			Join("playThread");
			Assert.Equal(new[] { "displayBlank.wav" }, sound.Played());
			Assert.Equal("Play", Button("PlayStop").Text);
			Assert.True(Measure(0).isEmpty());
		}

		[Fact]
		public void LoopRepeatsTheSongUntilStopped()
		{
			Song("guitarFunk1", null);
			Button("Loop").PerformClick();
			// Waiting for a second guitarFunk1 proves the loop wrapped back to measure 0; only the
			// first three files are compared because the stop can land anywhere in the second
			// pass.
			WaitFor(() => sound.Played().Count(p => p == "guitarFunk1.wav") == 2);
			Button("Loop").PerformClick();
			Join("playThread");
			Assert.Equal(new[] { "guitarFunk1.wav", "displayBlank.wav", "guitarFunk1.wav" }, sound.Played().Take(3));
			Assert.Equal("Loop", Button("Loop").Text);
			Assert.True(Measure(1).isEmpty());
		}

		[Fact]
		public void InsertPutsAnEmptyMeasureAtTheCurrentIndex()
		{
			// Inserting at index 1 pushes the old measure to index 2 as the same object.
			Song("guitarFunk1", "bassFunk1");
			Measure old = Measure(1);
			form.curMeasure = 1;
			Button("Insert").PerformClick();
			Assert.Equal(3, form.measures.Count);
			Assert.True(Measure(1).isEmpty());
			Assert.Same(old, Measure(2));
		}

		[Fact]
		public void DeleteRemovesTheMeasureUnlessPlaying()
		{
			Song("guitarFunk1", "bassFunk1", "drumsRock1");
			form.curMeasure = 2;
			// D removes the current measure, here the last, and moves the cursor to the one before
			// it.
			Key(Keys.D);
			Join("measureThread");
			Assert.Equal(2, form.measures.Count);
			Assert.Equal(1, form.curMeasure);
			Button("Delete").PerformClick();
			Join("measureThread");
			// Deleting the only remaining measure leaves one measure that is cleared rather than
			// removed.
			Key(Keys.D);
			Assert.Single(form.measures);
			Assert.True(Measure(0).isEmpty());
			Assert.Equal(0, form.curMeasure);

			// While playback runs, D is ignored and both measures remain.
			Song("guitarFunk1", null);
			Button("PlayStop").PerformClick();
			Key(Keys.D);
			Assert.Equal(2, form.measures.Count);
		}

		[Fact]
		public void StartOverLeavesOneEmptyMeasureAndStopsPlayback()
		{
			Song("guitarFunk1", "bassFunk1");
			Button("Loop").PerformClick();
			WaitFor(() => sound.Played().Contains("guitarFunk1.wav"));
			// StartOver during loop playback must end the play thread and reset both captions as
			// well as the measures.
			Button("StartOver").PerformClick();
			Join("playThread");
			Assert.Single(form.measures);
			Assert.True(Measure(0).isEmpty());
			Assert.Equal(0, form.curMeasure);
			Assert.Equal("Loop", Button("Loop").Text);
			Assert.Equal("Play", Button("PlayStop").Text);
		}

		[Fact]
		public void InstructionsPlayAndEscapeSilencesThem()
		{
			// Each instructions key disposes the previous buffer before starting a new one; a
			// disposed buffer is detected by Status throwing ObjectDisposedException.
			Key(Keys.I);
			SecondaryBuffer first = Field<SecondaryBuffer>("instructions");
			Key(Keys.H);
			Assert.Equal(new[] { "Instructions.wav", "shortcutInstructions.wav" }, sound.Played());
			Assert.Throws<ObjectDisposedException>(() => first.Status);
			SecondaryBuffer second = Field<SecondaryBuffer>("instructions");
			Assert.True(second.Status.Playing);
			// Escape disposes the buffer that is currently playing.
			Key(Keys.Escape);
			Assert.Throws<ObjectDisposedException>(() => second.Status);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void QuitDisposesTheForm(bool key)
		{
			if (key)
				Key(Keys.Q);
			else
				Button("Quit").PerformClick();
			// Both paths close the form, which disposes it.
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void DisplayHighlightsTheCurrentMeasure()
		{
			// After Last, the current measure is index 6, yet the third sampled slot is the
			// highlighted one, so the panel shows a later run of measures.
			Song(null, null, null, null, null, null, null);
			Assert.Equal(new[] { true, false, false }, Highlighted());
			Button("Last").PerformClick();
			Assert.Equal(new[] { false, false, true }, Highlighted());
		}

		/// <summary>
		/// Paints the measures panel and tells which of its first three slots are highlighted.
		/// </summary>
		private bool[] Highlighted()
		{
			Control panel = Find(form, "myDisplayPanel");
			using (Bitmap bitmap = new Bitmap(panel.Width, panel.Height))
			{
				panel.DrawToBitmap(bitmap, new Rectangle(0, 0, panel.Width, panel.Height));
				// Takes one pixel per slot at height 80; a slot counts as highlighted when that
				// pixel is painted FloralWhite.
				return new[] { 100, 306, 512 }.Select(x => bitmap.GetPixel(x, 80).ToArgb() == Color.FloralWhite.ToArgb()).ToArray();
			}
		}
	}
}
