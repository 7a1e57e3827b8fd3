/*
 * Checks what the Highway pane visibly does, using the fixture's fresh pane and reset vessel. Each
 * test changes the vessel, route, unit or input and calls Update to run one redraw. It then judges
 * the result by pixels from Render, by private fields read through Field, or by public canvas
 * properties. Pixel coordinates assume the fixture's 760 by 400 size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Torrimex.Navsuite.Applications.Highway;
using Torrimex.Navsuite.Common.UI;
using Torrimex.Navsuite.Common.UnitConversion;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.SharedUI;
using Torrimex.Navsuite.UICanvas;
using Xunit;

namespace Highway.Tests
{
	public class HighwayJobTests : HighwayFixture
	{
		/// <summary>
		/// 0.1° north of Start, about 6 NM up a northbound leg.
		/// </summary>
		private static readonly GlobePoint North = At(-36.8, 174.8);

		[Fact]
		public void OpenPaneDeliversTheCanvasLayersAndSoftKeys()
		{
			Assert.IsType<HighwayController>(Pane.Controller);
			Assert.Same(Canvas, Pane.GetCanvas());
			// The Route layer exists even while no route has been added.
			Assert.Equal(new[] { "Grids", "Boat", "Info", "Route" }, Canvas.GetLayers().Select(layer => layer.Name));
			Assert.IsType<GridsSymbol>(Canvas.GetLayer("Grids").Shapes.Single());
			Assert.IsType<BoatSymbol>(Canvas.GetLayer("Boat").Shapes.Single());
			Assert.Contains(Pane.ApplicationMenu, Pane.Controls.Cast<Control>());
			Assert.Equal("Reset XTE", Pane.ApplicationMenu.GetButton("MainPanel", "btnResetXTE").Text);
		}

		[Fact]
		public void DrawPaintsSkySeaRoadBoatAndCurrentWaypoint()
		{
			int cx = Canvas.Width / 2, h = Canvas.Height;
			Update();
			Bitmap bitmap = Render();
			// With a 760 by 400 canvas, cx is 380 and the probes are (190, 100), (266, 300), (380,
			// 300) and (380, 390).
			Assert.Equal(0xFF9CCBEF, (uint)bitmap.GetPixel(cx / 2, h / 4).ToArgb());
			Assert.Equal(0xFF1E5A8C, (uint)bitmap.GetPixel(266, h * 3 / 4).ToArgb());
			Assert.Equal(0xFFFFFFFF, (uint)bitmap.GetPixel(cx, h * 3 / 4).ToArgb());
			Assert.True(Near(bitmap, 209, h * 3 / 4, 0xFFE8E8E8));
			Assert.Equal(0xFFFF8C00, (uint)bitmap.GetPixel(cx, h - 10).ToArgb());

			StartRoute(Start, North);
			Update();
			// Once a route is active, the current waypoint shows in red within a pixel of (375,
			// 184).
			Assert.True(Near(Render(), cx - 5, h / 2 - 16, 0xFFFF0000));
		}

		[Fact]
		public void InfoPanelShowsTheLegsDestinationOrNoActiveRoute()
		{
			// Rendering alone, with no Update, is enough for the info symbol to report the
			// fixture's no-route state.
			Render();
			Assert.True((bool)Field(Info, typeof(HighwayInfoSymbol), "_NoRoute"));
			Assert.Equal("No active route", Field(Info, typeof(HighwayInfoSymbol), "_NoActiveRoute"));

			// The vessel is halfway up the first leg heading north at 10 kn, so the destination is
			// WP2, XTE is 0, and the range is 3 arc-minutes, about 3 NM. DistFmt picks "0.00" for
			// values from 1 to under 10, giving "3.00 NM".
			SetVessel(At(-36.85, 174.8), 0, 10);
			StartRoute(Start, North, At(-36.7, 174.8));
			Update();
			Render();
			Assert.False((bool)Field(Info, typeof(HighwayInfoSymbol), "_NoRoute"));
			string[] shown = { "_NameToDisplay", "_XTEToDisplay", "_RangeToDisplay", "_BearingToDisplay", "_SOGToDisplay", "_COGToDisplay" };
			Assert.Equal(new[] { "Wpt: WP2", "XTE: 0.000 NM", "Distance: 3.00 NM", "Bearing: 000°", "SOG: 10.0 kn", "COG: 000°" },
				shown.Select(name => Field(Info, typeof(HighwayInfoSymbol), name)));
		}

		[Fact]
		public void FollowsTheVoyageHeadingUpWithoutRouteTrackUpWithOne()
		{
			SetVessel(Start, 30, 10);
			Update();
			// With no route, the azimuth follows the vessel heading, and the vessel's position
			// maps to the bottom centre, (380, 400).
			Assert.Equal(30, Canvas.Azimuth.InDeg, 6);
			Assert.Equal(new Point(Canvas.Width / 2, Canvas.Height), Canvas.GetContext().ToDev(Start));

			GlobePoint northEast = At(-36.8, 174.9);
			StartRoute(Start, northEast);
			Update();
			// With a route, the azimuth follows the leg's course instead of the heading, within
			// 1°.
			Assert.Equal(GlobeCalc.Instance().Course(Start, northEast).InDeg, Canvas.Azimuth.InDeg, 1);
		}

		[Fact]
		public void ZoomStepsTheScaleBetweenOneAndThirtyTwo()
		{
			// The asserts fit a scale of 1852 × k/8 metres starting at k 8. One Add gives k 9, and
			// Add then Subtract stop returning true at k 32 (4 NM) and k 1.
			Assert.Equal(1852, Canvas.UnitInMeters, 6);
			Assert.True(Pane.ZoomEvent(Keys.Add));
			Assert.Equal(1852 * 9 / 8.0, Canvas.UnitInMeters, 6);
			// The loop ends only because ZoomEvent returns false once the limit is reached.
			while (Pane.ZoomEvent(Keys.Add))
			{
			}
			Assert.Equal(1852 * 4, Canvas.UnitInMeters, 6);
			while (Pane.ZoomEvent(Keys.Subtract))
			{
			}
			Assert.Equal(1852 / 8.0, Canvas.UnitInMeters, 6);
		}

		[Fact]
		public void PerspectiveStepsBetweenSixAndSixteen()
		{
			// The same pattern in eighths: 8/8 steps to 9/8, and the limits are 16/8 (2) and 6/8.
			Assert.True(Pane.PanEvent(Keys.Up));
			Assert.Equal(9 / 8f, Canvas.PerspectiveFactor);
			while (Pane.PanEvent(Keys.Up))
			{
			}
			Assert.Equal(2f, Canvas.PerspectiveFactor);
			while (Pane.PanEvent(Keys.Down))
			{
			}
			Assert.Equal(6 / 8f, Canvas.PerspectiveFactor);
		}

		[Fact]
		public void ResetXteSoftKeyWorksOnlyWithAnActiveRoute()
		{
			MultiButton button = Pane.ApplicationMenu.GetButton("MainPanel", "btnResetXTE");
			Assert.Equal(Torrimex.Navsuite.Common.UI.ButtonState.Disabled, button.State);

			// 0.01° east of the leg, so the vessel has a non-zero cross-track error once the route
			// is active.
			SetVessel(At(-36.85, 174.81), 0, 10);
			StartRoute(Start, North);
			Update();
			Assert.Equal(Torrimex.Navsuite.Common.UI.ButtonState.Enabled, button.State);
			Assert.NotEqual("XTE: 0.000 NM", Field(Info, typeof(HighwayInfoSymbol), "_XTEToDisplay"));

			// The new XTE appears in the info text only after the next redraw.
			button.PerformClick();
			Update();
			Assert.Equal("XTE: 0.000 NM", Field(Info, typeof(HighwayInfoSymbol), "_XTEToDisplay"));
		}

		[Fact]
		public void RouteEventsAddAndRemoveTheRouteShapes()
		{
			Layer layer = Canvas.GetLayer("Route");
			Layer found;
			Route route = new Route(new[] { new RoutePoint("A", Start), new RoutePoint("B", North), new RoutePoint("C", At(-36.7, 174.8)) });
			SharedModuleManager.RouteHandler.Add(route);
			// Adding a route without activating it already puts its shapes on the canvas; the
			// points sit in the layer in reverse order.
			Assert.NotNull(Canvas.FindFirst(new SearchByRouteID(route.ID), out found));
			Assert.Equal(new[] { 3, 2, 1 }, layer.Shapes.OfType<HighwayRoutePointShape>().Select(shape => shape.NumberInTheRoute));

			Voyage.Activate(route.ID);
			// Activating the same route adds no second route shape or extra points.
			Assert.Single(layer.Shapes, shape => new SearchByRouteID(route.ID).Matches(shape));
			Assert.Equal(3, layer.Shapes.OfType<HighwayRoutePointShape>().Count());

			SharedModuleManager.RouteHandler.Delete(route.ID);
			Assert.Null(Canvas.FindFirst(new SearchByRouteID(route.ID), out found));
			Assert.Empty(layer.Shapes.OfType<HighwayRoutePointShape>());
		}

		[Fact]
		public void DistanceUnitChangesTheScaleAndLabels()
		{
			// The provider instance is static, so the finally block restores nautical miles for
			// the tests that follow.
			IUnitConversionInformation distance = NauticalFormatProvider.Instance.GetUnitInfo("DistanceLarge");
			StartRoute(Start, North);
			double resolution = Canvas.Resolution;
			try
			{
				distance.CurrentDisplayUnit = "Kilometers";
				// Scale and resolution change as soon as the unit is set, before any Update;
				// resolution scales by 1852/1000.
				Assert.Equal(1000, Canvas.UnitInMeters, 6);
				Assert.Equal(resolution * 1852 / 1000, Canvas.Resolution, 6);
				Update();
				// The leg is 0.1° of latitude, about 11.1 km from the vessel at Start. DistFmt
				// picks "0.0" for values from 10 to under 100.
				Assert.Equal("Distance: 11.1 km", Field(Info, typeof(HighwayInfoSymbol), "_RangeToDisplay"));
			}
			finally
			{
				distance.CurrentDisplayUnit = "NauticalMiles";
			}
		}

		[Fact]
		public void ThemeGivesTheCanvasItsImagesAndPalette()
		{
			Assert.NotNull(Field(Canvas, typeof(HighwayCanvas), "_TopImage"));
			Assert.NotNull(Field(Canvas, typeof(HighwayCanvas), "_BottomImage"));
			// _PenSet is declared on the base Canvas class, so Field must be given that type to
			// find it.
			Pen track = ((PenSet)Field(Canvas, typeof(Canvas), "_PenSet"))[(int)HighwayColorEnum.Track2Vessel];
			Assert.Equal(0xFF0000FF, (uint)track.Color.ToArgb());
			Assert.Equal(new float[] { 4, 2 }, track.DashPattern);
		}

		[Fact]
		public void PredictorDrawsOnlyWhenOn()
		{
			SetVessel(Start, 0, 10);
			// The boat is hidden so its pixels cannot cover the probe at (380, 370).
			Canvas.GetLayer("Boat").Enabled = false;
			PredictorSymbolForHighway predictor = new PredictorSymbolForHighway(Canvas);
			Layer layer = new Layer("Predictor") { Enabled = true };
			layer.Add(predictor);
			Canvas.Add(layer);
			Update();
			Assert.Equal(0xFFFFFFFF, (uint)Render().GetPixel(Canvas.Width / 2, Canvas.Height - 30).ToArgb());
			// No Update is needed here: turning the predictor on shows at the next paint.
			predictor.On = true;
			Assert.Equal(0xFF000000, (uint)Render().GetPixel(Canvas.Width / 2, Canvas.Height - 30).ToArgb());
		}

		[Fact]
		public void ClosingThePaneUnsubscribesAndRemovesLayers()
		{
			HighwayCanvas canvas = Canvas;
			object controller = Pane.Controller;
			// The canvas and controller are captured first because the asserts check them after
			// the pane is gone. The fixture's Dispose disposes the pane again afterwards, which
			// Control tolerates.
			Pane.Dispose();
			Assert.Empty(canvas.GetLayers());
			Assert.Equal(0, canvas.UpdateInterval);
			Assert.True(canvas.IsDisposed);
			// A null target reads the mediator's static subscriber list.
			List<object> subscribers = (List<object>)Field(null, typeof(EventMediatorFacade), "_Subscribers");
			Assert.DoesNotContain(canvas, subscribers);
			Assert.DoesNotContain(controller, subscribers);
		}
	}
}
