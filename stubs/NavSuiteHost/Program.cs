// Stands in for the NavSuite shell: loads the Highway plug-in into a window, feeds it a route and a moving
// vessel (the GPS stand-in), and routes keys, unit changes and route deletion to it as the shell would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Navsuite.Applications.Highway;
using Torrimex.Navsuite.Common.UnitConversion;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UI;

namespace Torrimex.Navsuite.Shell
{
	public class ShellForm : Form
	{
		private static readonly string[] _DistanceUnits = { "NauticalMiles", "Kilometers", "Miles" };
		private readonly PaneBaseControl _Pane;
		private Route _Route;

		public ShellForm(string routeFile)
		{
			Text = "NavSuite - Highway";
			ClientSize = new System.Drawing.Size(760, 400);
			if (routeFile != null)
			{
				_Route = ReadRoute(routeFile);
			}
			HighwayApplication application = new HighwayApplication();
			application.Initialise();
			_Pane = application.GetPaneChild(new ChangePaneContentsEventArgs(), new MenuController());
			_Pane.Dock = DockStyle.Fill;
			Controls.Add(_Pane);

			Timer gps = new Timer { Interval = 1000, Enabled = true };
			gps.Tick += delegate
			{
				VoyageHandler voyage = SharedModuleManager.VoyageHandler;
				voyage.Position = GlobeCalc.Instance().Travel(voyage.Position, voyage.Ground, Duration.Minutes(1 / 60.0));
			};
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (_Route != null)
			{
				SharedModuleManager.RouteHandler.Add(_Route);
				SharedModuleManager.VoyageHandler.Activate(_Route.ID);
			}
		}

		private static Angle Degrees(string text)
		{
			double degrees = double.Parse(text, CultureInfo.InvariantCulture);
			return new Angle(0, Math.Abs(degrees) * 60, degrees >= 0);
		}

		// "vessel LAT LON HEADING SPEED_KN" sets the vessel; every other "NAME LAT LON" line is a waypoint.
		private static Route ReadRoute(string file)
		{
			List<RoutePoint> points = new List<RoutePoint>();
			foreach (string line in File.ReadAllLines(file))
			{
				string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length < 3 || words[0].StartsWith("#"))
				{
					continue;
				}
				GlobePoint position = new GlobePoint(Degrees(words[1]), Degrees(words[2]));
				if (words[0] == "vessel")
				{
					VoyageHandler voyage = SharedModuleManager.VoyageHandler;
					voyage.Position = position;
					voyage.Heading = Degrees(words[3]);
					voyage.Ground = new Velocity(voyage.Heading, Speed.Knots(double.Parse(words[4], CultureInfo.InvariantCulture)));
				}
				else
				{
					points.Add(new RoutePoint(words[0], position));
				}
			}
			return new Route(points);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Add:
				case Keys.Oemplus:
					return _Pane.ZoomEvent(Keys.Add);
				case Keys.Subtract:
				case Keys.OemMinus:
					return _Pane.ZoomEvent(Keys.Subtract);
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					return _Pane.PanEvent(keyData & Keys.KeyCode);
				case Keys.U:
					IUnitConversionInformation unitInfo = NauticalFormatProvider.Instance.GetUnitInfo("DistanceLarge");
					unitInfo.CurrentDisplayUnit = _DistanceUnits[(Array.IndexOf(_DistanceUnits, unitInfo.CurrentDisplayUnit) + 1) % _DistanceUnits.Length];
					return true;
				case Keys.Delete:
					if (_Route != null)
					{
						SharedModuleManager.RouteHandler.Delete(_Route.ID);
						_Route = null;
					}
					return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		[STAThread]
		public static void Main(string[] args)
		{
			Application.Run(new ShellForm(args.Length > 0 ? args[0] : null));
		}
	}
}
