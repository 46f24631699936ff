using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Bluebird
{
	public class DisplayPanel : System.Windows.Forms.Panel
	{
		private ArrayList measures;
		private int curMeasure;
		/// <summary>
		/// The strip shows four measure slots, so three dividing lines are drawn between them.
		/// </summary>
		private int NUM_MEASURES = 4;
		private int ARROWOFFSET = 150;
		private int curClip;

		public DisplayPanel(ArrayList measures, int curMeasure)
		{
			this.measures = measures;
			this.curMeasure = curMeasure;
			curClip = 0;
		}

		//
		// Update all the pieces necessary to display the display panel
		//
		public void update(ArrayList m, int c, int cp)
		{
			measures = m;
			curMeasure = c;
			curClip = cp;

		}

		//
		// This is the method called by the Invalidate
		// on all of the panels.
		//
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphicsObj = e.Graphics;
			SolidBrush drawBrush;

			//Draw backround of panel
			drawBrush = new SolidBrush(Color.BlueViolet);
			graphicsObj.FillRectangle(drawBrush,0,0,this.Width,this.Height);

			//Create lines demarcating each measure
			Pen demarcatingPen = new Pen(Color.Black, 10);
			// Each slot is 200 pixels wide plus a 6 pixel divider, so the lines fall at x = 206,
			// 412 and 618.
			int location = 200 + 6;
			int i;
			for (i=0; i<NUM_MEASURES-1; i++)
			{
				graphicsObj.DrawLine(demarcatingPen,location,0,location,this.Height);
				drawBrush.Dispose();
				drawBrush = new SolidBrush(Color.FloralWhite);
				// From measure 2 on the current measure sits in the third or fourth slot, so slots
				// 2 and up are highlighted together with the current one.
				if ((curMeasure == i && curMeasure > 0)||(curMeasure >= 2 && i >= 2))
				{//create background hightlight on current Measure
					graphicsObj.FillRectangle(drawBrush,location-200-1,0,200-4,this.Height);
				}
				location += 200 + 6;
			}
			//current Measure specific highlight for beginning of song
			if (curMeasure == 0)
			{
				// Slot 0 gets its highlight here because the loop above only fills the slot to the
				// left of each divider when the measure index is above zero.
				graphicsObj.FillRectangle(drawBrush,0,0,200+1,this.Height);
			}

			//Create legends and measure contents for neighboring measures
			int labelX = 0;
			int labelY = 0;
			int labelWidth = 200;
			int labelHeight = 20;


			int curLocMeasure;
			// The window starts two measures before the current one, clamped to measure 0, so for
			// measure 5 it shows measures 3 to 6.
			if (curMeasure <= 2)
			{
				curLocMeasure = 0;
			}
			else
			{
				curLocMeasure = curMeasure - 2;
			}
			int lastLocMeasure;
			
			// When there is no later measure the window ends at the current one and the next
			// number is drawn on its own below.
			if ((curMeasure + 1) >= measures.Count)
			{
				lastLocMeasure = curMeasure;
			}
			else if (curMeasure <= 2)
			{
				lastLocMeasure = 3;
			}
			else
			{
				lastLocMeasure = curMeasure + 1;
			}

			int indexCounter = 0;
			drawBrush.Dispose();
			drawBrush = new SolidBrush(Color.Black);
			Font panelBoldFont = new Font("serif",10);

			//make legends and content for the Measures
			for (i=curLocMeasure; i<=lastLocMeasure; i++)
			{//for every displayed location of measure in panel
				graphicsObj.DrawString(i.ToString(),panelBoldFont,drawBrush,new RectangleF(labelX + indexCounter*(200+11), this.Height - labelHeight, labelWidth + indexCounter*(200+13), this.Height - labelHeight));
				Measure m = null;
				// The range check leaves slots past the end of the list empty, showing only their
				// number.
				if (i>=0 && i<measures.Count)
				{
					m = (Measure)measures[i];
				}
				if (m!=null)
				{
					for (int j=0;j<m.getNumClips();j++)
					{//for each of showing clips display string matching instrument name
						string outString = m.getClip(j).getName();
						// Each clip name goes on its own 11 pixel row, so clip j sits at y = 11 *
						// j.
						graphicsObj.DrawString(outString,panelBoldFont,drawBrush,new RectangleF(labelX + indexCounter * (200+7), labelY + j*11, labelWidth + indexCounter*(200+7), labelHeight + j*11));
					}
				}
				indexCounter++;
			}
			//draw separate final measure if necessary
			int endLoc = lastLocMeasure + 1;
			if (lastLocMeasure == curMeasure)
			{//outside of that displayed in the final position
				graphicsObj.DrawString(endLoc.ToString(),panelBoldFont,drawBrush,new RectangleF(labelX + indexCounter * (200+11), this.Height - labelHeight, labelWidth + indexCounter*(200+13), this.Height - labelHeight));
			}

			//draw cursor after content already drawn
			if (!((Measure)measures[curMeasure]).isEmpty())
			{//don't draw cursor if shouldn't and is instead for future clips
				drawArrow(graphicsObj,curClip,curMeasure);
			}
			drawBrush.Dispose();
			demarcatingPen.Dispose();
			panelBoldFont.Dispose();
		}

		//
		// This function draws the cursor arrow that is used to specify clip location
		//
		private void drawArrow(Graphics graphicsObject, int curClip, int curLocMeasure)
		{
			SolidBrush arrowBrush = new SolidBrush(Color.Red);
			// From measure 2 on the current measure is drawn in the third slot, so the arrow slot
			// is clamped to 2.
			if (curLocMeasure > 2)
			{//clamp to the rightmost displayed measure position
				curLocMeasure = 2;
			}
			// For measure 1 the arrow x is 150 + 206 = 356; the modulo keeps it inside the 824
			// pixel strip, and the 11 pixel row step matches the clip name rows.
			graphicsObject.FillRectangle(arrowBrush, (ARROWOFFSET + curLocMeasure * (200+6)) % 824, 7 + curClip *(11),40,5);
			arrowBrush.Dispose();
		}
	}
}
