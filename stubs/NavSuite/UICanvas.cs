// Stands in for the NavSuite UICanvas library: layers of shapes painted on a canvas through a globe context.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Torrimex.Navsuite.Common.Themes;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.UICanvas
{
	public interface IShape
	{
		void Draw(IGlobeContext g);
		bool Contains(IGlobeContext g, GlobePoint p);
		string Label { get; set; }
		void Move(GlobePoint pos);
		void OnRemove();
	}

	public interface ISymbolOnOff
	{
		bool On { get; set; }
	}

	public interface ISearchCriterion
	{
		bool Matches(IShape shape);
	}

	public interface IGraphicsSettings
	{
	}

	public interface IGlobeContext
	{
		Graphics Graphics { get; }
		Pen Pen { get; set; }
		Brush Brush { get; set; }
		Pen GetSharedPen(int index);
		Brush GetSharedBrush(int index);
		IGraphicsSettings Save();
		void Restore(IGraphicsSettings settings);
		void DrawLine(GlobePoint from, GlobePoint to, int curve);
		Point ToDev(GlobePoint pos);
	}

	// A flat projection around Center, which sits mid-Size, with Azimuth pointing up.
	public class GdiSmallAreaContext : IGlobeContext
	{
		internal PenSet _PenSet;
		internal BrushSet _BrushSet;

		private class GraphicsSettings : IGraphicsSettings
		{
			internal Pen Pen;
			internal Brush Brush;
			internal GraphicsState State;
		}

		public GdiSmallAreaContext(Graphics graphics)
		{
			Graphics = graphics;
		}

		public Graphics Graphics { get; set; }
		public Pen Pen { get; set; }
		public Brush Brush { get; set; }
		public Size Size { get; set; }
		public GlobePoint Center { get; set; }
		public Angle Azimuth { get; set; }
		public double MetersPerPixel { get; set; }
		public Font Font { get; set; }

		public Pen GetSharedPen(int index)
		{
			return _PenSet[index];
		}

		public Brush GetSharedBrush(int index)
		{
			return _BrushSet[index];
		}

		public IGraphicsSettings Save()
		{
			return new GraphicsSettings { Pen = Pen, Brush = Brush, State = Graphics.Save() };
		}

		public void Restore(IGraphicsSettings settings)
		{
			GraphicsSettings saved = (GraphicsSettings)settings;
			Pen = saved.Pen;
			Brush = saved.Brush;
			Graphics.Restore(saved.State);
		}

		// Over a small area a rhumb line and a geodesic both draw straight.
		public void DrawLine(GlobePoint from, GlobePoint to, int curve)
		{
			Graphics.DrawLine(Pen, ToDev(from), ToDev(to));
		}

		public virtual Point ToDev(GlobePoint pos)
		{
			double north = (pos.Lat.InRad - Center.Lat.InRad) * GlobeCalc.EarthRadius;
			double east = Math.IEEERemainder(pos.Lon.InRad - Center.Lon.InRad, 2 * Math.PI) * GlobeCalc.EarthRadius * Math.Cos(Center.Lat.InRad);
			double up = north * Math.Cos(Azimuth.InRad) + east * Math.Sin(Azimuth.InRad);
			double right = east * Math.Cos(Azimuth.InRad) - north * Math.Sin(Azimuth.InRad);
			return new Point(Convert.ToInt32(Size.Width / 2 + right / MetersPerPixel), Convert.ToInt32(Size.Height / 2 - up / MetersPerPixel));
		}

		public virtual GlobePoint ToGlobe(Point px)
		{
			double right = (px.X - Size.Width / 2) * MetersPerPixel;
			double up = (Size.Height / 2 - px.Y) * MetersPerPixel;
			double north = up * Math.Cos(Azimuth.InRad) - right * Math.Sin(Azimuth.InRad);
			double east = up * Math.Sin(Azimuth.InRad) + right * Math.Cos(Azimuth.InRad);
			double lat = Center.Lat.InRad + north / GlobeCalc.EarthRadius;
			double lon = Center.Lon.InRad + east / (GlobeCalc.EarthRadius * Math.Cos(Center.Lat.InRad));
			return new GlobePoint(Angle.FromRadians(lat), Angle.FromRadians(lon));
		}
	}

	// One drawing tool per colour index, coloured from the theme's palette.
	public abstract class ToolSet<T> where T : IDisposable
	{
		private readonly int[] _ColourIndexes;
		private readonly T[] _Tools;
		private readonly Action<T, Color> _SetColour;

		protected ToolSet(int[] colourIndexes, Func<T> create, Action<T, Color> setColour)
		{
			_ColourIndexes = colourIndexes;
			_Tools = colourIndexes.Select(index => create()).ToArray();
			_SetColour = setColour;
		}

		public T this[int index]
		{
			get { return _Tools[index]; }
		}

		internal void SetPalette(Theme theme)
		{
			for (int i = 0; i < _Tools.Length; i++)
			{
				_SetColour(_Tools[i], theme.Colour(_ColourIndexes[i]));
			}
		}

		public void Dispose()
		{
			foreach (T tool in _Tools)
			{
				tool.Dispose();
			}
		}
	}

	public class PenSet : ToolSet<Pen>
	{
		public PenSet(int[] colourIndexes) : base(colourIndexes, () => new Pen(Color.Black), (pen, colour) => pen.Color = colour)
		{
		}
	}

	public class BrushSet : ToolSet<SolidBrush>
	{
		public BrushSet(int[] colourIndexes) : base(colourIndexes, () => new SolidBrush(Color.Black), (brush, colour) => brush.Color = colour)
		{
		}
	}

	public class Layer
	{
		private readonly List<IShape> _Shapes = new List<IShape>();

		public Layer(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
		public bool Enabled { get; set; }

		public IShape[] Shapes
		{
			get { return _Shapes.ToArray(); }
		}

		public void Add(IShape shape)
		{
			_Shapes.Add(shape);
		}

		public void Remove(IShape shape)
		{
			_Shapes.Remove(shape);
			shape.OnRemove();
		}

		public void Clear()
		{
			foreach (IShape shape in Shapes)
			{
				Remove(shape);
			}
		}
	}

	public abstract class Canvas : UserControl
	{
		protected PenSet _PenSet;
		protected BrushSet _BrushSet;
		private readonly List<Layer> _Layers = new List<Layer>();
		private readonly Timer _Timer = new Timer();

		protected Canvas()
		{
			_Timer.Tick += delegate { UpdateCanvas(); };
		}

		public abstract double Resolution { get; }
		public abstract GlobePoint Center { get; set; }
		public abstract Angle Azimuth { get; set; }
		public abstract void Redraw();
		public abstract IGlobeContext GetContext();
		protected abstract void InitToolSets();
		protected abstract void UpdateCanvas();

		// Milliseconds between two UpdateCanvas calls; 0 stops them.
		public int UpdateInterval
		{
			get { return _Timer.Enabled ? _Timer.Interval : 0; }
			set
			{
				_Timer.Enabled = value > 0;
				if (value > 0)
				{
					_Timer.Interval = value;
				}
			}
		}

		public void Add(Layer layer)
		{
			_Layers.Add(layer);
		}

		public Layer GetLayer(string name)
		{
			return _Layers.Find(layer => layer.Name == name);
		}

		public Layer[] GetLayers()
		{
			return _Layers.ToArray();
		}

		public void Remove(string name)
		{
			_Layers.Remove(GetLayer(name));
		}

		public IShape FindFirst(ISearchCriterion criterion, out Layer layer)
		{
			foreach (Layer candidate in _Layers)
			{
				layer = candidate;
				foreach (IShape shape in candidate.Shapes)
				{
					if (criterion.Matches(shape))
					{
						return shape;
					}
				}
			}
			layer = null;
			return null;
		}

		public void SetPalette()
		{
			_PenSet.SetPalette(Theme.Current);
			_BrushSet.SetPalette(Theme.Current);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			GdiSmallAreaContext context = (GdiSmallAreaContext)GetContext();
			context.Graphics = e.Graphics;
			context._PenSet = _PenSet;
			context._BrushSet = _BrushSet;
			foreach (Layer layer in _Layers.Where(layer => layer.Enabled).ToArray())
			{
				foreach (IShape shape in layer.Shapes)
				{
					shape.Draw(context);
				}
			}
		}
	}

	public abstract class LayerController
	{
		protected string _Name;
		protected string _LastError;
		protected bool _Disposed;

		public abstract bool Enable { get; set; }
		public abstract void CreateLayers();

		protected void Subscribe()
		{
			EventMediatorFacade.Subscribe(this);
		}
	}
}
