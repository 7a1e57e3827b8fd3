/*
 * Builds and maintains the highway view's fixed symbols and the active route's drawing on a
 * HighwayCanvas. The constructor stores the canvas, then CreateLayers creates or reuses the grids,
 * boat and info symbols, each in its own named layer, and makes sure a route layer exists before
 * loading the current route. RouteUpdate handles all route drawing, fed both by mediator route
 * events and by GetCurrentActiveRoute. It finds any existing RouteShape by route ID and uses
 * AddRouteShape and RemoveRouteShape to rebuild, add or drop it. UpdateInfo hands formatted
 * navigation text on to the info symbol.
 */
using System;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedUI;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Toolkit.DisposableBase;
using System.Runtime.InteropServices;

namespace Torrimex.Navsuite.Applications.Highway
{
	class CommonSymbolsController : LayerController
	{
        /// <summary>
        /// Each symbol is created once by CreateLayers and reused on later calls, so repeated calls
        /// do not stack duplicate symbols.
        /// </summary>
        [Disposable]
		private GridsSymbol _Grids;
        [Disposable]
        private BoatSymbol _Boat;
        [Disposable]
        private HighwayInfoSymbol _Info;
		private Canvas _Canvas;

		#region Utility functions Add/Remove Shapes
		/// <summary>
		/// The RouteShape goes into the layer before the route is looked up, so an unknown id
		/// leaves an empty RouteShape behind; an exception stops the loop and keeps whatever point
		/// shapes were already added.
		/// </summary>
		private void AddRouteShape(Guid id, Layer ly)
		{
			try
			{
				RouteShape rs = new RouteShape(_Canvas, id, (int)HighwayColorEnum.WaypointMovingLine);
				rs.ShowOrigin = false;
				rs.ShowCurrentWaypointOnly = true;
				ly.Add(rs);

				Route route = SharedModuleManager.RouteHandler.Route(id);
				if(route == null)
				{
					return;
				}
				int size = route.Count;
				// Points are walked from last to first, so a three-point route gets its shapes
				// appended numbered 3, 2, 1; NumberInTheRoute is one-based, with index 0 getting
				// 1.
				for(int i = size - 1; i >= 0; i--)
				{
					RoutePoint rp = route.Point(i);
					HighwayRoutePointShape rps = new HighwayRoutePointShape(rs, rp.Position);
					rps.RoutePointID = rp.ID;
					rps.NumberInTheRoute = i + 1;
					rs.Append(rps);
					ly.Add(rps);
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// The count is read before anything is removed, and the point shapes are still reached
		/// through the route shape's indexer after the shape itself has left the layer.
		/// </summary>
		private void RemoveRouteShape(RouteShape rs, Layer ly)
		{
			int size = rs.Count;
			ly.Remove(rs);
			for(int i = 0; i < size; i++)
			{
				ly.Remove(rs[i]);
			}
		}
		#endregion

		#region CommonSymbolsController : Public functions

		public CommonSymbolsController(HighwayCanvas canvas) : base()
		{
			// The canvas must be stored before CreateLayers, which reads it for every layer
			// lookup.
			_Canvas = canvas;
			// The controller's own layer is the grids layer, so Enable reads and sets only that
			// layer.
			_Name = HighwayLayerEnum.Grids.ToString();
			CreateLayers();
			Subscribe();
		}

		/// <summary>
		/// The route layer is created if missing and then emptied. When a current route exists, the
		/// layer is rebuilt through RouteUpdate with ActiveRouteChanged, whose current-route check
		/// passes because that same ID is supplied.
		/// </summary>
		public void GetCurrentActiveRoute()
		{			
			if(_Canvas == null)
			{
				return;
			}
			Layer ly = _Canvas.GetLayer(HighwayLayerEnum.Route.ToString());
			if(ly == null)
			{
				ly = new Layer(HighwayLayerEnum.Route.ToString());
				ly.Enabled = true;
				_Canvas.Add(ly);
			}

			ly.Clear();
			Guid id = SharedModuleManager.VoyageHandler.CurrentRouteID;
			if(id == Guid.Empty)
			{
				return;
			}
			
			RouteUpdate(id, LocalRouteEventTypeEnum.ActiveRouteChanged, string.Empty);
		}

        public void UpdateInfo(string name, string xte, string range, string bearing, string sog, string cog)
        {
            if (_Info != null)
            {
                _Info.Update(name, xte, range, bearing, sog, cog);
            }
        }

		#endregion

		#region LayerController Members 

	   #region full canvas is viewable all the time 

		public override bool Enable
		{
			set
			{
				try
				{
					// A failed lookup, such as a missing grids layer, is recorded in _LastError,
					// and the getter then reports false.
					_Canvas.GetLayer(_Name).Enabled = value;
				}
				catch(Exception err)
				{
					_LastError = err.Message;
				}
			}

			get
			{
				try
				{
					return _Canvas.GetLayer(_Name).Enabled;
				}
				catch(Exception err)
				{
					_LastError = err.Message;
				}
				return false;
			}
		}
	    #endregion full canvas is viewable all the time 

		/// <summary>
		/// Safe to call more than once in the sense that a layer is only created and added when the
		/// canvas lacks it, while each symbol is switched on every time. Errors are recorded and
		/// published rather than thrown.
		/// </summary>
		public override void CreateLayers()
		{
			try
			{
				 //grids
                if (_Grids == null)
                {
                    _Grids = new GridsSymbol(_Canvas);
                }
                _Grids.On = true;
                Layer gridsLayer = _Canvas.GetLayer(_Name);
                if (gridsLayer == null)
                {
                    gridsLayer = new Layer(_Name);
                    gridsLayer.Add(_Grids);
                    gridsLayer.Enabled = true;
                    _Canvas.Add(gridsLayer);
                }

                //boat
                if (_Boat == null)
                {
                    _Boat = new BoatSymbol(_Canvas);
                }
                _Boat.On = true;
                Layer boatLayer = _Canvas.GetLayer(HighwayLayerEnum.Boat.ToString());
                if (boatLayer == null)
                {
                    boatLayer = new Layer(HighwayLayerEnum.Boat.ToString());
                    boatLayer.Add(_Boat);
                    boatLayer.Enabled = true;
                    _Canvas.Add(boatLayer);
                }

                //info
                if (_Info == null)
                {
                    _Info = new HighwayInfoSymbol(_Canvas);
                }
                _Info.On = true;
                Layer infoLayer = _Canvas.GetLayer(HighwayLayerEnum.Info.ToString());
                if (infoLayer == null)
                {
                    infoLayer = new Layer(HighwayLayerEnum.Info.ToString());
                    infoLayer.Add(_Info);
                    infoLayer.Enabled = true;
                    _Canvas.Add(infoLayer);
                }

                Layer rtlayer = _Canvas.GetLayer(HighwayLayerEnum.Route.ToString());
                if(rtlayer == null)
                {
                    rtlayer = new Layer(HighwayLayerEnum.Route.ToString());
                    rtlayer.Enabled = true;
                    _Canvas.Add(rtlayer);
                }
				
				// Runs last because it relies on the route layer ensured just above.
				GetCurrentActiveRoute();

			}
			catch(Exception err)
			{
				_LastError = err.Message;
				ExceptionManager.Publish(err);
			}
		}
		#endregion

		#region Event Handler
		/// <summary>
		/// Looks up the existing shape anywhere on the canvas by route ID. An active-route change
		/// for the current route replaces that shape so edits show up. Created adds a shape only
		/// when none exists, avoiding a duplicate, and Deleted removes it. Other event types are
		/// ignored.
		/// </summary>
		[EventHandler(typeof(LocalRouteEventArgs), true)]
		private void RouteUpdate(Guid id, LocalRouteEventTypeEnum type, String settingsID)
		{
            try
            {
                // Route events can still arrive after disposal, and returning here keeps them away
                // from a torn-down canvas.
                if (_Disposed)
                {
                    return;
                }

                Layer layer = _Canvas.GetLayer(HighwayLayerEnum.Route.ToString());

                Layer outLayer;
                RouteShape rs = (RouteShape)_Canvas.FindFirst(new SearchByRouteID(id), out outLayer);
                switch (type)
                {
                    case LocalRouteEventTypeEnum.ActiveRouteChanged:
                        if (SharedModuleManager.VoyageHandler.CurrentRouteID == id)
                        {
                            if (rs != null)
                            {
                                RemoveRouteShape(rs, layer);
                            }
                            AddRouteShape(id, layer);
                        }
                        break;
                    case LocalRouteEventTypeEnum.Created:
                        if (rs == null)
                        {
                            AddRouteShape(id, layer);
                        }
                        break;
                    case LocalRouteEventTypeEnum.Deleted:
                        if (rs != null)
                        {
                            RemoveRouteShape(rs, layer);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
		}
        
		#endregion
	}
}
