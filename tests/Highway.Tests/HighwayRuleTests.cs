/*
 * Checks the view's geometry and layout against fixed numbers. One test sets the globe context
 * directly and compares ToDev results. The others start routes, redraw, then scan the rendered
 * bitmap or compare the azimuth and the vessel's screen position. The numbers assume the fixture's
 * 760 by 400 pane unless a theory resizes it.
 */
using System;
using System.Drawing;
using Torrimex.Navsuite.Applications.Highway;
using Torrimex.Navsuite.Geo;
using Xunit;

namespace Highway.Tests
{
	public class HighwayRuleTests : HighwayFixture
	{
		private static readonly GlobePoint NorthEast = At(-36.8, 174.9);

		[Fact]
		public void RoadPerspectiveNarrowsTowardsTheHorizonAndClampsBeyondIt()
		{
			HighwayGlobeContext context = (HighwayGlobeContext)Canvas.GetContext();
			context.Center = Start;
			context.Azimuth = Angle.Zero;
			// With h 400 and 10 m per pixel, a point 2000 m south of the centre maps to bottom
			// centre (380, 400), and the centre itself maps to (380, 267).
			context.MetersPerPixel = 10;
			int w = Canvas.Width, h = Canvas.Height;
			IGlobeCalc globeCalc = GlobeCalc.Instance();

			Assert.Equal(new Point(w / 2, h), context.ToDev(globeCalc.Travel(Start, new Angle(180, 0, true), Distance.Meters(h / 2 * 10))));
			Assert.Equal(new Point(w / 2, h - h / 3), context.ToDev(Start));
			// 1000 m east is 100 px at this scale, shrunk by h/(1.5h) to 40000/600 = 66 px, giving
			// (446, 267).
			Assert.Equal(new Point(w / 2 + h * 100 / (h * 3 / 2), h - h / 3), context.ToDev(globeCalc.Travel(Start, new Angle(90, 0, true), Distance.Meters(1000))));
			Assert.Equal(new Point(w / 2 - h * 100 / (h * 3 / 2), h - h / 3), context.ToDev(globeCalc.Travel(Start, new Angle(270, 0, true), Distance.Meters(1000))));
			// 100 km ahead is clamped to the horizon row, h/2 = 200.
			Assert.Equal(new Point(w / 2, h / 2), context.ToDev(globeCalc.Travel(Start, Angle.Zero, Distance.Meters(100000))));
			// At the horizon, 4000 m ahead, the 150 px of a 1500 m sideways offset shrinks to 50,
			// giving (430, 200).
			Assert.Equal(new Point(w / 2 + 50, h / 2), context.ToDev(globeCalc.Travel(globeCalc.Travel(Start, Angle.Zero, Distance.Meters(h * 10)), new Angle(90, 0, true), Distance.Meters(1500))));
			// Points behind the vessel are not clamped and fall below the bottom edge; 6000 m
			// south gives a Y above 400.
			Assert.True(context.ToDev(globeCalc.Travel(Start, new Angle(180, 0, true), Distance.Meters(h * 15))).Y > h);
		}

		[Theory]
		[InlineData(760, 400, 4)]
		[InlineData(300, 800, 6)]
		public void InfoPanelLaysOutWideOrTallPanes(int width, int height, int lines)
		{
			Pane.Size = new Size(width, height);
			StartRoute(Start, NorthEast);
			// Hides the waypoint shapes so they add no dark pixels to the scan.
			Canvas.GetLayer("Route").Enabled = false;
			Update();
			Bitmap bitmap = Render();
			int bands = 0;
			bool inText = false;
			// Rows inside 10 px margins in the upper half are scanned. A row is dark if any pixel
			// has all channels under 100, and each run of dark rows counts as one line of text.
			for (int y = 10; y < Canvas.Height / 2 - 24; y++)
			{
				bool dark = false;
				for (int x = 10; x < Canvas.Width - 10 && !dark; x++)
				{
					Color pixel = bitmap.GetPixel(x, y);
					dark = pixel.R < 100 && pixel.G < 100 && pixel.B < 100;
				}
				// Counts a band only where a dark row follows a light one, so a tall line of text
				// counts once.
				bands += dark && !inText ? 1 : 0;
				inText = dark;
			}
			Assert.Equal(lines, bands);
		}

		[Theory]
		[InlineData(0.5, -14, -14)]
		[InlineData(-0.5, -2, -14)]
		public void WaypointOffTheRoadShowsItsDirectionAndFutureOnesAreNotDrawn(double nextEast, int arrowX, int arrowY)
		{
			GlobePoint north = At(-36.8, 174.8);
			// The third point's east or west offset decides where the arrow appears: 0.5 gives a
			// probe at (742, 218) and -0.5 one at (754, 218) before the -14 Y shift.
			StartRoute(Start, north, At(-36.8, 174.8 + nextEast), At(-36.891, 174.8));
			Update();
			Bitmap bitmap = Render();
			Assert.Equal(0xFF00A000, (uint)bitmap.GetPixel(Canvas.Width - 4 + arrowX, Canvas.Height / 2 + 18 + arrowY).ToArgb());
			// The fourth point lies about 1 km north of Start, ahead of the vessel in the lower
			// half. This scan fails if any 808080 pixel appears there.
			for (int y = Canvas.Height / 2; y < Canvas.Height; y++)
			{
				for (int x = 0; x < Canvas.Width; x++)
				{
					Assert.NotEqual(0xFF808080, (uint)bitmap.GetPixel(x, y).ToArgb());
				}
			}
		}

		[Fact]
		public void NearTheDestinationTheViewStaysTrackUpWithTheVesselAtTheBottom()
		{
			// 300 m short of NorthEast along the leg, reached by travelling back from NorthEast on
			// the course towards Start.
			GlobePoint nearEnd = GlobeCalc.Instance().Travel(NorthEast, GlobeCalc.Instance().Course(NorthEast, Start), Distance.Meters(300));
			SetVessel(nearEnd, 0, 10);
			StartRoute(Start, NorthEast);
			Update();
			// The vessel's heading stays 0, yet the view turns to the leg's course, and the vessel
			// stays at bottom centre within one pixel.
			Assert.Equal(GlobeCalc.Instance().Course(nearEnd, NorthEast).InDeg, Canvas.Azimuth.InDeg, 1);
			Point vessel = Canvas.GetContext().ToDev(nearEnd);
			Assert.InRange(vessel.X, Canvas.Width / 2 - 1, Canvas.Width / 2 + 1);
			Assert.InRange(vessel.Y, Canvas.Height - 1, Canvas.Height);
		}
	}
}
