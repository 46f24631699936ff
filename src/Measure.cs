/*
 * Keeps an ordered list of Clip objects for one measure, with numClips counting the entries that
 * play, stillPlaying and the dispose loops visit. Adding and deleting change that count and then
 * run compactClips. play starts every counted clip in index order, and stillPlaying reports
 * whether any of them has not finished.
 */
using System;
using System.Collections;
using Microsoft.DirectX.DirectSound;

namespace Bluebird
{
	/// <summary>
	/// Summary description for Measure.
	/// </summary>
	public class Measure
	{
		private ArrayList clips;
		/// <summary>
		/// numClips bounds every loop here instead of clips.Count; it rises on each add and falls
		/// on delete only while it is positive.
		/// </summary>
		private int numClips = 0;
		public Measure()
		{
			clips = new ArrayList(5);
			numClips = 0;
		}

		public void addClip(Clip clip) 
		{
			clips.Add(clip);
			numClips++;
			Console.Out.WriteLine("compacting from add");
			compactClips(0);
		}

		public void deleteClip(int clipNum)
		{
			clips.RemoveAt(clipNum);
			if(numClips > 0) {
				numClips--;
				compactClips(1);
			}
		}

		public void play()
		{
			for(int i = 0; i < numClips; i++) {
				((Clip)clips[i]).playSound();
			}
		}

		public Boolean stillPlaying()
		{
			for(int i = 0; i < numClips; i++)
				if(((Clip)clips[i]).stillPlaying()) 
					return true;
			return false;
		}

		/// <summary>
		/// Returns null instead of throwing when index is at or past the list's Count, e.g. index 3
		/// on a measure holding three clips.
		/// </summary>
		public Clip getClip(int index) {
			if(index < clips.Count) {
				return (Clip)clips[index];
			}
			else return null;
		}

		/// <summary>
		/// Copies a non-null entry into a null slot just before it, then steps i back to recheck
		/// the earlier pair.
		/// </summary>
		private void compactClips(int test) {
			for(int i = 1; i < numClips; i++) {
				while(clips[i-1] == null && clips[i] != null) {
					//we have a problem, so compact
					clips[i-1] = clips[i];
					i--;
					if(i == 0)
						break;
				}
			}
		}

		public int getNumClips() {
			return numClips;
		}

		public void deleteAllClips() {
			// Walks from the end so that RemoveAt never shifts an entry that has not been visited
			// yet.
			for(int i = numClips - 1 ; i >= 0; i--) {
				if(clips[i] != null) {
					clips.RemoveAt(i);
				}
			}
			numClips = 0;
		}

		public Boolean isEmpty() {
			return (numClips == 0);
		}

		public void playClip(int curClip) {
			((Clip)clips[curClip]).playSound();
		}

		public void disposeAllBuffers() {
			for(int i = numClips - 1 ; i >= 0; i--) {
				if(clips[i] != null) {
					((Clip)clips[i]).disposeBuffer();
				}
			}

		}
	}
}
