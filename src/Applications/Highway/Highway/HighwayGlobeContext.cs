/*
 * Projects flat device points into the highway perspective. A point on the bottom row stays
 * unchanged. A point on the top row lands on the horizon (cy) with its offset from centre halved.
 * Points past that are pulled onto the horizon.
 */
using System;
using System.Drawing; // Point, Size, 2D
using System.Drawing.Drawing2D; // Matrix

using Torrimex.Navsuite.UI;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Navsuite.Common.Themes;

using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.Applications.Highway
{
	public partial class HighwayGlobeContext : GdiSmallAreaContext
	{
		private HighwayCanvas _Canvas;

		public HighwayGlobeContext(Graphics graphics, HighwayCanvas canvas) : base(graphics) 
		{
			_Canvas = canvas;
			this.Font = new Font("Courier New", 10);
		}
		
		public override Point ToDev(GlobePoint pos)
		{
			if(_Canvas == null || _Canvas.Height == 0) 
				return base.ToDev(pos);

			int width = _Canvas.Size.Width;
			int height = _Canvas.Size.Height;
			int cx = width >> 1;
			int cy = height >> 1; // aka horizon
			
			Point pt = base.ToDev(pos);
			if(pt.Y == 2*height) // a point level with the eye has no projection: take it a pixel nearer
				pt.Y--;

			// These are integer divisions, truncated before the result becomes a double. For
			// height 100 and cx 146, point (246, -100) gives x = 33 and y = 66, so (179, 34).
			double x = (pt.X >= cx) ? (height*(pt.X-cx))/(2*height-pt.Y) : (height*(cx-pt.X))/(2*height-pt.Y);
			double y = (height*(height-pt.Y))/(2*height-pt.Y);

			int X = (pt.X >= cx) ? Convert.ToInt32(cx+x) : Convert.ToInt32(cx-x);
			int Y = Convert.ToInt32(height-y);

			// Continuing the example, Y 34 is above cy 50, so the offset is scaled by 50/66.0 and
			// the point becomes (171, 50).
			if(Y < cy) 
			{
				X = cx + Convert.ToInt32((X-cx)*(cy/y));
				Y = cy;
			}

			return new Point(X, Y);
		}

		/// <summary>
		/// Screen points are converted back with the flat base mapping, not the perspective.
		/// </summary>
		public override GlobePoint ToGlobe(Point Px)
		{
			return base.ToGlobe(Px);
		}

		
	}
}
