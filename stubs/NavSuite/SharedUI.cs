// Stands in for the NavSuite SharedUI library: the route, route point and predictor shapes shared by the chart views.
using System;
using System.Collections.Generic;
using System.Drawing;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UICanvas;

namespace Torrimex.Navsuite.SharedUI
{
	public class RouteShape : IShape
	{
		private readonly Guid _RouteID;
		private readonly int _ColourIndex;
		private readonly List<RoutePointShape> _Points = new List<RoutePointShape>();

		public RouteShape(Canvas canvas, Guid routeID, int colourIndex)
		{
			_RouteID = routeID;
			_ColourIndex = colourIndex;
		}

		// Marks the active leg's origin.
		public bool ShowOrigin { get; set; }
		public bool ShowCurrentWaypointOnly { get; set; }
		public string Label { get; set; }

		internal Guid RouteID
		{
			get { return _RouteID; }
		}

		public int Count
		{
			get { return _Points.Count; }
		}

		public RoutePointShape this[int index]
		{
			get { return _Points[index]; }
		}

		public void Append(RoutePointShape shape)
		{
			_Points.Add(shape);
		}

		public Route Route()
		{
			return SharedModuleManager.RouteHandler.Route(_RouteID);
		}

		public void Draw(IGlobeContext g)
		{
			Route route = Route();
			VoyageHandler voyage = SharedModuleManager.VoyageHandler;
			if (route == null || (ShowCurrentWaypointOnly && voyage.CurrentRouteID != _RouteID))
			{
				return;
			}
			IGraphicsSettings state = g.Save();
			g.Pen = g.GetSharedPen(_ColourIndex);
			if (ShowOrigin && voyage.CurrentRouteID == _RouteID)
			{
				Point origin = g.ToDev(voyage.Origin);
				g.Graphics.DrawEllipse(g.Pen, origin.X - 4, origin.Y - 4, 8, 8);
			}
			if (ShowCurrentWaypointOnly)
			{
				g.DrawLine(voyage.Origin, voyage.Destination, (int)Curve.Geodesic);
			}
			else
			{
				for (int i = 1; i < route.Count; i++)
				{
					g.DrawLine(route.Point(i - 1).Position, route.Point(i).Position, (int)Curve.Geodesic);
				}
			}
			g.Restore(state);
		}

		public bool Contains(IGlobeContext g, GlobePoint p)
		{
			return false;
		}

		public void Move(GlobePoint pos)
		{
		}

		public void OnRemove()
		{
		}
	}

	public class SearchByRouteID : ISearchCriterion
	{
		private readonly Guid _RouteID;

		public SearchByRouteID(Guid routeID)
		{
			_RouteID = routeID;
		}

		public bool Matches(IShape shape)
		{
			RouteShape routeShape = shape as RouteShape;
			return routeShape != null && routeShape.RouteID == _RouteID;
		}
	}

	// A point of a route, drawn where the route holds it.
	public abstract class RoutePointShape : IShape
	{
		protected Guid _RoutePointID;
		protected RouteShape _RouteShape;

		protected RoutePointShape(RouteShape routeShape, RoutePoint routePoint)
		{
			_RouteShape = routeShape;
			_RoutePointID = routePoint.ID;
		}

		protected RoutePointShape(RouteShape routeShape, GlobePoint position)
		{
			_RouteShape = routeShape;
		}

		public Guid RoutePointID
		{
			get { return _RoutePointID; }
			set { _RoutePointID = value; }
		}

		public RouteShape RouteShape
		{
			get { return _RouteShape; }
		}

		public string Label { get; set; }

		public abstract void Draw(IGlobeContext g);
		public bool Contains(IGlobeContext g, GlobePoint p)
		{
			return false;
		}

		public void Move(GlobePoint pos)
		{
		}

		public void OnRemove()
		{
		}
	}

	// The vessel's track over the predictor time along its ground course and speed, with a dot each minute.
	public class PredictorSymbol : IShape
	{
		private readonly int _PenIndex;
		private readonly int _BrushIndex;

		public PredictorSymbol(Canvas canvas, int penIndex, int brushIndex)
		{
			_PenIndex = penIndex;
			_BrushIndex = brushIndex;
		}

		public bool MinuteMarks { get; set; }
		public string Label { get; set; }

		public virtual void Draw(IGlobeContext g)
		{
			VoyageHandler voyage = SharedModuleManager.VoyageHandler;
			Duration time = SharedModuleManager.NavSettingsHandler.PredictorLineTime;
			IGlobeCalc globeCalc = GlobeCalc.Instance(Curve.Rhumb);
			IGraphicsSettings state = g.Save();
			g.Pen = g.GetSharedPen(_PenIndex);
			g.Brush = g.GetSharedBrush(_BrushIndex);
			g.DrawLine(voyage.Position, globeCalc.Travel(voyage.Position, voyage.Ground, time), (int)Curve.Rhumb);
			for (int minute = 1; MinuteMarks && minute <= time.InMinutes; minute++)
			{
				Point mark = g.ToDev(globeCalc.Travel(voyage.Position, voyage.Ground, Duration.Minutes(minute)));
				g.Graphics.FillEllipse(g.Brush, mark.X - 2, mark.Y - 2, 4, 4);
			}
			g.Restore(state);
		}

		public bool Contains(IGlobeContext g, GlobePoint p)
		{
			return false;
		}

		public void Move(GlobePoint pos)
		{
		}

		public void OnRemove()
		{
		}
	}
}
