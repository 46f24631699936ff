using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;
using Xunit;

// The tests share the console and the message filters of one process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bluebird.Tests
{
	/// <summary>
	/// Records what the program writes to standard output, where every sound shows as "play <file>".
	/// </summary>
	public class Recorder : TextWriter
	{
		private readonly StringBuilder text = new StringBuilder();

		public override Encoding Encoding
		{
			get { return Encoding.UTF8; }
		}

		public override void Write(char value)
		{
			lock (text)
				text.Append(value);
		}

		public List<string> Played()
		{
			lock (text)
				return text.ToString().Split('\n').Where(l => l.StartsWith("play ")).Select(l => l.Substring(5).Trim()).ToList();
		}

		public void Clear()
		{
			lock (text)
				text.Clear();
		}
	}

	/// <summary>
	/// Opens the main window as the program does, with the console recorded, and disposes every
	/// form afterwards.
	/// </summary>
	public abstract class FormTest : IDisposable
	{
		protected readonly Recorder sound = new Recorder();
		private readonly TextWriter console = Console.Out;
		protected readonly Device device = new Device();
		protected readonly BlueBird form;
		/// <summary>
		/// What the window played while it opened; the recording then starts afresh.
		/// </summary>
		protected readonly List<string> opening;

		protected FormTest()
		{
			Console.SetOut(sound);
			// The program's threads may touch its controls only through the window's own thread.
			Control.CheckForIllegalCrossThreadCalls = true;
			form = new BlueBird();
			form.Show();
			Button("Guitar").Select();
			Application.DoEvents();
			opening = sound.Played();
			sound.Clear();
		}

		public void Dispose()
		{
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
				f.Dispose();
			form.Dispose();
			// Disposing the form does not stop a measure announcement, so it is waited out before the
			// console goes back.
			if (Field<Thread>("measureThread") != null)
				Join("measureThread");
			Console.SetOut(console);
		}

		protected Control Find(Control owner, string name)
		{
			return owner.Controls.Find(name, true).Single();
		}

		protected Button Button(string name)
		{
			return (Button)Find(form, name);
		}

		protected Measure Measure(int index)
		{
			return (Measure)form.measures[index];
		}

		/// <summary>
		/// Gives the song the named measures, each holding one clip whose sound is name + ".wav";
		/// a null name leaves its measure empty.
		/// </summary>
		protected void Song(params string[] names)
		{
			form.measures.Clear();
			foreach (string name in names)
			{
				Measure m = new Measure();
				if (name != null)
					m.addClip(new Clip(device, name, name + ".wav", "clipRock.wav"));
				form.measures.Add(m);
			}
		}

		protected void Key(Keys key)
		{
			Assert.True(form.HandleKeys(key));
		}

		protected void WaitFor(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(done());
		}

		/// <summary>
		/// Waits for one of the program's own threads, named by its field, to end, while the window
		/// runs what the thread hands it.
		/// </summary>
		protected void Join(string field)
		{
			Thread thread = Field<Thread>(field);
			WaitFor(() => !thread.IsAlive);
			Application.DoEvents();
		}

		/// <summary>
		/// Reads one of the main window's private fields.
		/// </summary>
		protected T Field<T>(string field)
		{
			return (T)typeof(BlueBird).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}
	}
}
