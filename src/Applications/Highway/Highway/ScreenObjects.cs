/*
 * Draws the vessel on the highway view as a polygon at its projected position, turned by its
 * heading relative to the canvas azimuth. When ground speed is above 0.5 knots it also draws a
 * predictor line with a dot for each whole minute. It draws only while On and only into a
 * HighwayGlobeContext.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using Torrimex.Navsuite.Common.Themes;
using Torrimex.Navsuite.Common.UnitConversion;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UI;

namespace Torrimex.Navsuite.Applications.Highway
{
	public class BoatSymbol : IShape, ISymbolOnOff
	{
		private bool _On;
		private HighwayCanvas _Canvas;

		/// <summary>
		/// The outline is in pixels around the vessel's position. The bow (0,-24) points up the
		/// screen and the stern is 10 wide at y = 30. The last point repeats the first.
		/// </summary>
		private static Point[] _Boat = new Point[]{
			new Point( 8, 0), new Point( 6,-14), new Point( 0,-24), new Point(-6,-14), new Point(-8, 0), new Point(-5, 30), new Point( 5, 30), new Point( 8,  0)
		};

		public BoatSymbol(Canvas canvas)
		{
			_Canvas = canvas as HighwayCanvas;
			_On = false;
		}

		public bool Contains(IGlobeContext g, GlobePoint p)
		{
			// The symbol is hit anywhere, but only while it is switched on.
			if (!On) 
				return false;
			return true;
		}

		public virtual string Label
		{
			get { return "BoatSymbol"; }
			set { }
		}

		public void Move(GlobePoint pos)
		{			
		}

		public void OnRemove()
		{
		}

		public void Draw(IGlobeContext g)
		{
			if (!_On) 
				return;

			HighwayGlobeContext gdiContext = g as HighwayGlobeContext;
			if (gdiContext == null)
				return;

			IGraphicsSettings state = g.Save();

			// Retrieving our voyage handler (and the current speed)

			VoyageHandler voyageHandler = SharedModuleManager.VoyageHandler;
			GlobePoint position = voyageHandler.Position;
			
			// Draw the Boat Symbol
			g.Pen = g.GetSharedPen((int) PenList.HighwayBoatPen);
			Point pt = gdiContext.ToDev(position);

			Matrix mat = new Matrix();
			// Translate comes first, then Rotate is prepended. The hull is therefore turned about
			// its own origin and then moved to pt. With heading 90 and azimuth 60 it turns 30
			// degrees clockwise, because screen Y points down.
			mat.Translate(pt.X, pt.Y);
			mat.Rotate((float) (voyageHandler.Heading.InDeg - _Canvas.Azimuth.InDeg));

			GraphicsPath path = new GraphicsPath(); 
			path.AddPolygon(_Boat);
			path.CloseFigure();
			path.Transform(mat);

			g.Graphics.FillPath(g.GetSharedBrush((int) BrushList.HighwayBoatBrush), path);
			g.Graphics.DrawPath(g.Pen, path);

			// Draw predictor symbols

			if (voyageHandler.Ground.Speed.InKnots > 0.5)
			{
				NavSettingsHandler navSettingsHandler = SharedModuleManager.NavSettingsHandler;

				Duration d = navSettingsHandler.PredictorLineTime; 

				IGlobeCalc globeCalc = GlobeCalc.Instance(Curve.Rhumb);
				// The end point is where a rhumb-line run at the current ground velocity ends
				// after the predictor time.
				GlobePoint p2 = globeCalc.Travel(position, voyageHandler.Ground, d);
			
				g.Pen = g.GetSharedPen((int) PenList.HighwayPredictorPen);
				g.DrawLine(position, p2, 0);			
				float x0, y0, x1, y1;
				Point p1 = gdiContext.ToDev(p2);
				x0 = pt.X;
				y0 = pt.Y;
				x1 = p1.X;
				y1 = p1.Y;

				float t = (float) d.InMinutes;
				// The dots are spaced evenly on screen between the projected ends, not by
				// perspective. With 6 minutes, pt (100,200) and p1 (100,80), ys is -20 and the
				// dots fall at y 180, 160, ..., 80.
				float xs = (x1-x0)/t;
				float ys = (y1-y0)/t;

				// Only whole minutes get a dot, so 6.5 minutes gives 6 dots at a 6.5-minute step.
				int wholeMinutes = (int) t;
				for (int i = 1; i <= wholeMinutes; i++) 
				{
					float x = x0 + i*xs;
					float y = y0 + i*ys;
					// Every fifth minute uses the marker brush so five-minute marks stand out.
					if (i%5 == 0)
					{
						g.Brush = g.GetSharedBrush((int) BrushList.HighwayPredictorMarkerBrush);
					}
					else
					{
						g.Brush = g.GetSharedBrush((int) BrushList.HighwayPredictorBrush);
					}
					// Each dot is a 3.5-pixel circle centred on its point.
					g.Graphics.FillEllipse(g.Brush, x - 1.75f, y - 1.75f, 3.5f, 3.5f);
					g.Graphics.DrawEllipse(g.Pen, x - 1.75f, y - 1.75f, 3.5f, 3.5f);
				}
			}

			g.Restore(state);
			g.Restore(state);

		}

		public bool On
		{
			get { return _On; }
			set { _On = value; }
		}
	}

}
