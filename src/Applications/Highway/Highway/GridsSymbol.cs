/*
 * Draws the highway view's perspective grid: a fan of lines meeting at a vanishing point, the
 * horizon, a centre line, a baseline and a scale bracket labelled with the distance of one grid
 * unit. Draw reads the unit size, perspective factor and unit count from the canvas on every call,
 * so canvas changes show on the next repaint. Nothing is drawn while On is false. Graphics
 * settings are saved before drawing and restored at the end.
 */
using System;
using System.Drawing;

using Torrimex.Navsuite.Common.Themes;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.Common.UnitConversion;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UI;

namespace Torrimex.Navsuite.Applications.Highway
{

	public class GridsSymbol : IShape, ISymbolOnOff
	{
		private int _NumberOfYLines = 6;

		private Font _Font = new Font("Verdana", 8);

		private HighwayCanvas _Canvas;

		private double _PerspectiveFactor;

		private int _DeltaY;
		
		private bool _On;

        public GridsSymbol(Canvas canvas)
		{
			_Canvas = canvas as HighwayCanvas;
			_On = true;
		}

		public void OnRemove()
		{
		}

		/// <summary>
		/// The grid covers the whole view, so every point counts as inside it.
		/// </summary>
		public bool Contains(IGlobeContext g, GlobePoint p)
		{
			return true;
		}

		public string Label
		{
			get { return ""; }
			set { }
		}

		public void Move(GlobePoint pos)
		{
		}

		public void Draw(IGlobeContext g)
		{
			if (!_On)
				return;

			IGraphicsSettings state = g.Save();

            NauticalFormatProvider formatProvider = NauticalFormatProvider.Instance;

			// The number format is picked from the size of one grid unit in meters, and the label
			// shows that one value.
			string format = NauticalFormatProvider.DistFmt(_Canvas.UnitInMeters);
			string distance = string.Format(formatProvider, format, _Canvas.UnitInMeters);
			
			_PerspectiveFactor = _Canvas.PerspectiveFactor;
			// This makes lineCount equal 2 * NumberOfXUnits, so NumberOfXUnits must be at least 1
			// or the division below fails. With width 292 and 5 units, lineCount is 10 and deltaX
			// is 584 / 10 = 58.
			_NumberOfYLines = _Canvas.NumberOfXUnits + 1;
		
			int width  = _Canvas.Size.Width;
			int height = _Canvas.Size.Height;
			int cx = width >> 1;
			int cy = height >> 1; // aka horizon
			int Y = height - _DeltaY;

			int lineCount = 2 * (_NumberOfYLines-1);
			int deltaX = 2 * width / lineCount;
			
			// This is the vanishing point's height. With height 113 and factor 0.5 it is 56.5,
			// which Convert.ToInt32 rounds to 56.
			double y = height * (1 - _PerspectiveFactor);
			
			// The bottom ends are spread across twice the width, starting half a step in from -cx.
			// With the numbers above they run from -117 to 405, so the outer lines leave the
			// screen sideways.
			double X = -cx + (deltaX / 2);
			Point p1 = new Point(cx, Convert.ToInt32(y));
			
			g.Pen = g.GetSharedPen((int) PenList.BlackHollowPen);
			g.Brush = g.GetSharedBrush((int) BrushList.WhiteSolidBrush);

			// The clip keeps the fan lines below the horizon.
			g.Graphics.SetClip(new Rectangle(new Point(0, cy), new Size(width, cy)));
			for (int j = 0; j < lineCount; j++)
			{
				Point p2 = new Point(Convert.ToInt32(X+j*deltaX), Y);
				g.Graphics.DrawLine(g.Pen, p2, p1);
			}
			g.Graphics.ResetClip();
			g.Graphics.DrawLine(g.Pen, new Point(0, cy), new Point(width, cy));

			Point p11 = new Point(cx, Y);
			g.Pen = g.GetSharedPen((int) PenList.BlackPen);
			g.Graphics.DrawLine(g.Pen, new Point(cx, height), new Point(cx, cy)); // Central vert. line
			g.Graphics.DrawLine(g.Pen, new Point(0, p11.Y), new Point(width, p11.Y));
			g.Brush = g.GetSharedBrush((int) BrushList.HighwayDistanceBarBrush);
			// The bar, bracket and label mark the first grid step at the bottom left as the
			// distance scale. The label is centred over one deltaX.
			g.Graphics.FillRectangle(g.Brush, 0, height - 14, deltaX + 2, height);

			g.Pen = g.GetSharedPen((int) PenList.BlackTranslucentPen);
			g.Brush = g.GetSharedBrush((int) BrushList.BlackTranslucentBrush);
			g.Graphics.DrawLine(g.Pen, new Point(1, height - 10), new Point(1, height - 2));
			g.Graphics.DrawLine(g.Pen, new Point(1, height - 2), new Point(deltaX - 1 , height - 2));
			g.Graphics.DrawLine(g.Pen, new Point(deltaX - 1 , height - 2), new Point(deltaX - 1, height - 10));

			SizeF size1 = g.Graphics.MeasureString(distance, _Font);
			g.Graphics.DrawString(distance, _Font, g.Brush, new PointF((deltaX-size1.Width)/2, Y-1-size1.Height));
			
			g.Restore(state);
		}

		public bool On
		{
			get { return _On; }
			set { _On = value; }
		}
		#region ISymbolOnOff Members

		/// <summary>
		/// Anchors the symbol to the vessel's current position. Assigned values are ignored.
		/// </summary>
		public GlobePoint Hook
		{
			get
			{
                return SharedModuleManager.VoyageHandler.Position;
			}
			set
			{
				//no setter required.
				return;
			}
		}

		#endregion
	}
}
