// Stands in for the NavSuite navigation server's data channels: each value is computed from the voyage when read.
using System;
using System.Collections.Generic;
using Torrimex.Navsuite.ClientChannels;
using Torrimex.Navsuite.Common.UnitConversion;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedLocalModules;

namespace Torrimex.Navsuite.ClientChannels
{
	public interface IClientChannel
	{
		string TextValue { get; }
		object CurrentValue { get; }
		IUnitConversionInformation ChannelUnitInfo { get; }
	}
}

namespace Torrimex.Navsuite.ClientChannelHandling
{
	public class ClientChannelHandler
	{
		public static readonly ClientChannelHandler Instance = new ClientChannelHandler();

		public readonly Dictionary<string, IClientChannel> ClientChannels = new Dictionary<string, IClientChannel>();

		private ClientChannelHandler()
		{
			GlobeCalc globeCalc = (GlobeCalc)GlobeCalc.Instance();
			VoyageHandler voyage = SharedModuleManager.VoyageHandler;
			Add("Vessel.Heading.Ground", null, "{0:000}°", () => voyage.Ground.Course.InDeg);
			Add("Vessel.Speed.Ground", "Speed", "{0:ns.Speed.+u[0.0]}", () => voyage.Ground.Speed.InMetersPerSecond);
			Add("Nav.Waypoint.Next.Distance", "DistanceLarge", "{0:ns.DistanceLarge.+u[0.00]}", () => voyage.HasActiveRoute ? (object)globeCalc.Length(voyage.Position, voyage.Destination).InMeters : null);
			Add("Nav.Dest.WP.Bearing", null, "{0:000}°", () => voyage.HasActiveRoute ? (object)globeCalc.Course(voyage.Position, voyage.Destination).InDeg : null);
			Add("Nav.Waypoint.Next.Name", null, "{0}", () => voyage.HasActiveRoute ? voyage.CurrentRoutePoint.Name : null);
			Add("Nav.Waypoint.Next.XTE", "DistanceLarge", "{0:ns.DistanceLarge.[0.000]} ",
				() => voyage.HasActiveRoute ? (object)globeCalc.CrossTrackDistance(voyage.Origin, voyage.Destination, voyage.Position).InMeters : null);
		}

		private void Add(string name, string unitType, string format, Func<object> value)
		{
			ClientChannels[name] = new ClientChannel(unitType, format, value);
		}

		private class ClientChannel : IClientChannel
		{
			private readonly string _UnitType;
			private readonly string _Format;
			private readonly Func<object> _Value;

			internal ClientChannel(string unitType, string format, Func<object> value)
			{
				_UnitType = unitType;
				_Format = format;
				_Value = value;
			}

			public string TextValue
			{
				get
				{
					object value = _Value();
					return value == null ? string.Empty : string.Format(NauticalFormatProvider.Instance, _Format, value);
				}
			}

			public object CurrentValue
			{
				get { return _Value() ?? "(null)"; }
			}

			public IUnitConversionInformation ChannelUnitInfo
			{
				get { return NauticalFormatProvider.Instance.GetUnitInfo(_UnitType); }
			}
		}
	}
}
