// Stands in for the NavSuite shared local modules: the host's routes, voyage and navigation settings.
using System;
using System.Collections.Generic;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.Geo;

namespace Torrimex.Navsuite.SharedLocalModules
{
	public static class SharedModuleManager
	{
		public static readonly VoyageHandler VoyageHandler = new VoyageHandler();
		public static readonly RouteHandler RouteHandler = new RouteHandler();
		public static readonly NavSettingsHandler NavSettingsHandler = new NavSettingsHandler();
	}

	public class NavSettingsHandler
	{
		public NavSettingsHandler()
		{
			PredictorLineTime = Duration.Minutes(6);
		}

		public Duration PredictorLineTime { get; set; }
	}

	public class RoutePoint
	{
		public RoutePoint(string name, GlobePoint position)
		{
			ID = Guid.NewGuid();
			Name = name;
			Position = position;
		}

		public Guid ID { get; private set; }
		public string Name { get; private set; }
		public GlobePoint Position { get; private set; }
	}

	public class Route
	{
		private readonly List<RoutePoint> _Points;

		public Route(IEnumerable<RoutePoint> points)
		{
			ID = Guid.NewGuid();
			_Points = new List<RoutePoint>(points);
		}

		public Guid ID { get; private set; }

		public int Count
		{
			get { return _Points.Count; }
		}

		public RoutePoint Point(int index)
		{
			return _Points[index];
		}

		public RoutePoint Point(Guid id)
		{
			return _Points.Find(point => point.ID == id);
		}

		internal int IndexOf(Guid id)
		{
			return _Points.FindIndex(point => point.ID == id);
		}
	}

	public class RouteHandler
	{
		private readonly Dictionary<Guid, Route> _Routes = new Dictionary<Guid, Route>();

		public Route Route(Guid id)
		{
			Route route;
			_Routes.TryGetValue(id, out route);
			return route;
		}

		public void Add(Route route)
		{
			_Routes[route.ID] = route;
			EventMediatorFacade.Publish(new LocalRouteEventArgs(route.ID, LocalRouteEventTypeEnum.Created, string.Empty));
		}

		public void Delete(Guid id)
		{
			if (SharedModuleManager.VoyageHandler.CurrentRouteID == id)
			{
				SharedModuleManager.VoyageHandler.Activate(Guid.Empty);
			}
			_Routes.Remove(id);
			EventMediatorFacade.Publish(new LocalRouteEventArgs(id, LocalRouteEventTypeEnum.Deleted, string.Empty));
		}
	}

	public enum RoutePointRank
	{
		PastWpt,
		PreviousWpt,
		CurrentWpt,
		NextWpt,
		FutureWpt
	}

	public class VoyageHandler
	{
		private Route _Route;
		private int _Leg;

		public GlobePoint Position { get; set; }
		public Angle Heading { get; set; }
		public Velocity Ground { get; set; }
		public GlobePoint Origin { get; private set; }

		public VoyageHandler()
		{
			Ground = new Velocity(Angle.Zero, Speed.Knots(0));
		}

		// The leg from the route's first point to its second becomes current; Guid.Empty ends the route.
		public void Activate(Guid routeID)
		{
			_Route = SharedModuleManager.RouteHandler.Route(routeID);
			_Leg = 1;
			if (_Route != null)
			{
				Origin = _Route.Point(0).Position;
			}
			EventMediatorFacade.Publish(new LocalRouteEventArgs(routeID, LocalRouteEventTypeEnum.ActiveRouteChanged, string.Empty));
		}

		public bool HasActiveRoute
		{
			get { return _Route != null; }
		}

		public Guid CurrentRouteID
		{
			get { return _Route == null ? Guid.Empty : _Route.ID; }
		}

		public Guid CurrentRoutePointID
		{
			get { return _Route == null ? Guid.Empty : CurrentRoutePoint.ID; }
		}

		internal RoutePoint CurrentRoutePoint
		{
			get { return _Route.Point(_Leg); }
		}

		public GlobePoint Destination
		{
			get { return CurrentRoutePoint.Position; }
		}

		// A point of no active route ranks as a future one.
		public RoutePointRank Rank(Guid pointID)
		{
			int index = _Route == null ? -1 : _Route.IndexOf(pointID);
			if (index < 0 || index > _Leg + 1)
			{
				return RoutePointRank.FutureWpt;
			}
			return index == _Leg + 1 ? RoutePointRank.NextWpt : index == _Leg ? RoutePointRank.CurrentWpt : index == _Leg - 1 ? RoutePointRank.PreviousWpt : RoutePointRank.PastWpt;
		}

		public void ResetXTE()
		{
			Origin = Position;
		}
	}

	public enum LocalRouteEventTypeEnum
	{
		ActiveRouteChanged,
		Created,
		Deleted
	}

	// The mediator hands these fields, in this order, to each handler.
	public class LocalRouteEventArgs : EventArgs
	{
		public readonly Guid ID;
		public readonly LocalRouteEventTypeEnum Type;
		public readonly string SettingsID;

		public LocalRouteEventArgs(Guid id, LocalRouteEventTypeEnum type, string settingsID)
		{
			ID = id;
			Type = type;
			SettingsID = settingsID;
		}
	}

	public class LocalUnitFormatChangedEventArgs : EventArgs
	{
		public readonly string MeasurementType;

		public LocalUnitFormatChangedEventArgs(string measurementType)
		{
			MeasurementType = measurementType;
		}
	}
}
