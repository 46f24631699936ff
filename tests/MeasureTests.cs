/*
 * Tests one measure's clip list (order, bounds, deletion and clearing) and checks that disposing
 * its buffers stops playback without preventing a later play. xUnit builds a fresh instance per
 * test, so every test starts from the same three clips.
 */
using System;
using Microsoft.DirectX.DirectSound;
using Xunit;

namespace Bluebird.Tests
{
	public class MeasureTests
	{
		private readonly Device device = new Device();
		private readonly Measure measure = new Measure();

		public MeasureTests()
		{
			// Each clip's name is its file name without .wav.
			foreach (string name in new[] { "guitarFunk1", "bassFunk1", "drumsRock1" })
				measure.addClip(new Clip(device, name, name + ".wav", "clipRock.wav"));
		}

		private string[] Names()
		{
			string[] names = new string[measure.getNumClips()];
			for (int i = 0; i < names.Length; i++)
				names[i] = measure.getClip(i).getName();
			return names;
		}

		[Fact]
		public void ClipsKeepTheirOrderAndAnIndexPastTheEndGivesNull()
		{
			Assert.Equal(new[] { "guitarFunk1", "bassFunk1", "drumsRock1" }, Names());
			// getClip answers an index one past the end with null instead of throwing.
			Assert.Null(measure.getClip(3));
			Assert.False(measure.isEmpty());
		}

		[Fact]
		public void DeletingAClipMovesTheLaterOnesUp()
		{
			measure.deleteClip(1);
			Assert.Equal(new[] { "guitarFunk1", "drumsRock1" }, Names());
			// Unlike getClip, deleteClip throws on an index past the end and leaves the count
			// unchanged.
			Assert.Throws<ArgumentOutOfRangeException>(() => measure.deleteClip(2));
			Assert.Equal(2, measure.getNumClips());
		}

		[Fact]
		public void DeleteAllClipsEmptiesTheMeasure()
		{
			measure.deleteAllClips();
			Assert.True(measure.isEmpty());
			Assert.Null(measure.getClip(0));
			measure.addClip(new Clip(device, "again", "keyboardRock1.wav", "clipRock.wav"));
			Assert.Equal(new[] { "again" }, Names());
		}

		[Fact]
		public void AStoppedMeasureStaysPlayable()
		{
			measure.play();
			Assert.True(measure.stillPlaying());
			// Disposing the buffers stops playback, and a later play works again.
			measure.disposeAllBuffers();
			Assert.False(measure.stillPlaying());
			measure.play();
			Assert.True(measure.stillPlaying());
		}
	}
}
