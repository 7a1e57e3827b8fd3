/*
 * Base for the Highway pane tests. The constructor resets shared state, builds a fresh pane
 * through HighwayApplication, and Dispose releases it. Helpers take positions in plain degrees,
 * set the vessel, start routes, run one redraw, render the canvas to a bitmap and read private
 * fields. Parallelisation is off for the assembly because every test shares the static
 * VoyageHandler and route handler. Without that, one test's vessel or route would leak into
 * another running at the same time.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Navsuite.Applications.Highway;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Highway.Tests
{
	// Opens the Highway pane as the shell does, with no active route and the vessel at rest on a northbound leg's start.
	public abstract class HighwayFixture : IDisposable
	{
		/// <summary>
		/// Shared by every test, so anything a test sets here persists into the next test unless
		/// the constructor overwrites it.
		/// </summary>
		protected static readonly VoyageHandler Voyage = SharedModuleManager.VoyageHandler;
		protected static readonly GlobePoint Start = At(-36.9, 174.8);
		protected readonly HighwayPaneForm Pane;

		protected HighwayFixture()
		{
			// Formatted text such as "3.00 NM" is produced with the current culture, so the string
			// asserts only hold with a dot as the decimal separator.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			// Clears any route a previous test activated on the static handler, so each test
			// starts with no active route.
			Voyage.Activate(Guid.Empty);
			SetVessel(Start, 0, 0);
			// The shell's entry point returns the pane as a base type; the cast gives access to
			// the Highway pane's canvas and menu.
			Pane = (HighwayPaneForm)new HighwayApplication().GetPaneChild(new ChangePaneContentsEventArgs(), new MenuController());
			// Same size as the shell window. Hard-coded pixel positions in the tests, such as x
			// 266 and 209, assume 760 by 400.
			Pane.Size = new Size(760, 400);
		}

		public void Dispose()
		{
			Pane.Dispose();
		}

		protected HighwayCanvas Canvas
		{
			get { return Pane._Canvas; }
		}

		protected HighwayInfoSymbol Info
		{
			get { return (HighwayInfoSymbol)Canvas.GetLayer("Info").Shapes.Single(); }
		}

		protected static GlobePoint At(double lat, double lon)
		{
			// The whole value goes into the minutes argument, so -36.9 becomes -2214 minutes.
			return new GlobePoint(new Angle(0, lat * 60, true), new Angle(0, lon * 60, true));
		}

		protected static void SetVessel(GlobePoint position, double heading, double knots)
		{
			Voyage.Position = position;
			Voyage.Heading = new Angle(0, heading * 60, true);
			// Ground velocity points along the heading, so the vessel's course over ground equals
			// its heading.
			Voyage.Ground = new Velocity(Voyage.Heading, Speed.Knots(knots));
		}

		protected static Route StartRoute(params GlobePoint[] points)
		{
			// Points are named WP1, WP2 and so on in the order given; the info panel asserts rely
			// on these names.
			Route route = new Route(points.Select((point, i) => new RoutePoint("WP" + (i + 1), point)));
			// Added to the handler before activation by ID, the same order the shell uses when it
			// shows its window.
			SharedModuleManager.RouteHandler.Add(route);
			Voyage.Activate(route.ID);
			return route;
		}

		// What the canvas's redraw timer does each tick.
		protected void Update()
		{
			// Runs the non-public redraw synchronously instead of waiting for the timer. If the
			// method is renamed, GetMethod returns null and this throws NullReferenceException.
			typeof(HighwayCanvas).GetMethod("UpdateCanvas", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Canvas, null);
		}

		protected Bitmap Render()
		{
			Bitmap bitmap = new Bitmap(Canvas.Width, Canvas.Height);
			Canvas.DrawToBitmap(bitmap, new Rectangle(Point.Empty, Canvas.Size));
			return bitmap;
		}

		/// <summary>
		/// Accepts a match anywhere in the 3 by 3 block around (x, y), allowing for one-pixel
		/// rounding. Callers must keep x and y at least one pixel inside the bitmap or GetPixel
		/// throws.
		/// </summary>
		protected static bool Near(Bitmap bitmap, int x, int y, uint argb)
		{
			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dy = -1; dy <= 1; dy++)
				{
					// Cast to uint so the value compares with literals such as 0xFFFF0000, which
					// are above int.MaxValue.
					if ((uint)bitmap.GetPixel(x + dx, y + dy).ToArgb() == argb)
					{
						return true;
					}
				}
			}
			return false;
		}

		protected static object Field(object target, Type type, string name)
		{
			// Passing null as target reads a static field. Private fields of a base class are only
			// found when type names that base class itself.
			return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(target);
		}
	}
}
