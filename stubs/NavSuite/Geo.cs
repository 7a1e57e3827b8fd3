// Stands in for the NavSuite Geo library: positions, units of motion and calculations on a spherical earth.
using System;

namespace Torrimex.Navsuite.Geo
{
	public struct Angle
	{
		public static readonly Angle Zero = new Angle(0, 0, true);
		private readonly double _Deg;

		public Angle(int degrees, double minutes, bool positive)
		{
			_Deg = (degrees + minutes / 60) * (positive ? 1 : -1);
		}

		internal static Angle FromRadians(double radians)
		{
			return new Angle(0, radians * 180 / Math.PI * 60, true);
		}

		public double InDeg
		{
			get { return _Deg; }
		}

		internal double InRad
		{
			get { return _Deg * Math.PI / 180; }
		}
	}

	public struct GlobePoint
	{
		public static readonly GlobePoint Zero = new GlobePoint(Angle.Zero, Angle.Zero);

		public GlobePoint(Angle lat, Angle lon)
		{
			Lat = lat;
			Lon = lon;
		}

		public Angle Lat { get; private set; }
		public Angle Lon { get; private set; }
	}

	public struct Distance
	{
		private double _Meters;

		public static Distance Meters(double meters)
		{
			return new Distance { _Meters = meters };
		}

		public double InMeters
		{
			get { return _Meters; }
		}
	}

	public struct Duration
	{
		private double _Minutes;

		public static Duration Minutes(double minutes)
		{
			return new Duration { _Minutes = minutes };
		}

		public double InMinutes
		{
			get { return _Minutes; }
		}
	}

	public struct Speed
	{
		private const double MetersPerNauticalMile = 1852;
		private double _MetersPerSecond;

		public static Speed Knots(double knots)
		{
			return new Speed { _MetersPerSecond = knots * MetersPerNauticalMile / 3600 };
		}

		public double InKnots
		{
			get { return _MetersPerSecond * 3600 / MetersPerNauticalMile; }
		}

		internal double InMetersPerSecond
		{
			get { return _MetersPerSecond; }
		}
	}

	public class Velocity
	{
		public Velocity(Angle course, Speed speed)
		{
			Course = course;
			Speed = speed;
		}

		public Angle Course { get; private set; }
		public Speed Speed { get; private set; }
	}

	public enum Curve
	{
		Rhumb,
		Geodesic
	}

	public interface IGlobeCalc
	{
		Angle Course(GlobePoint from, GlobePoint to);
		Distance Length(GlobePoint from, GlobePoint to);
		GlobePoint Travel(GlobePoint from, Angle course, Distance distance);
		GlobePoint Travel(GlobePoint from, Velocity ground, Duration time);
		Distance AlongTrackDistance(GlobePoint start, GlobePoint end, GlobePoint position);
	}

	public class GlobeCalc : IGlobeCalc
	{
		internal const double EarthRadius = 6371000;
		private readonly Curve _Curve;

		private GlobeCalc(Curve curve)
		{
			_Curve = curve;
		}

		public static IGlobeCalc Instance(Curve curve = Curve.Geodesic)
		{
			return new GlobeCalc(curve);
		}

		// Stretch of longitude against latitude on a rhumb line, between two latitudes.
		private static double RhumbStretch(double lat1, double lat2)
		{
			double projected = Math.Log(Math.Tan(Math.PI / 4 + lat2 / 2) / Math.Tan(Math.PI / 4 + lat1 / 2));
			return Math.Abs(projected) > 1e-12 ? (lat2 - lat1) / projected : Math.Cos(lat1);
		}

		private static double LonDifference(GlobePoint from, GlobePoint to)
		{
			return Math.IEEERemainder(to.Lon.InRad - from.Lon.InRad, 2 * Math.PI);
		}

		public Angle Course(GlobePoint from, GlobePoint to)
		{
			double lat1 = from.Lat.InRad, lat2 = to.Lat.InRad, dLon = LonDifference(from, to);
			double course = _Curve == Curve.Rhumb
				? Math.Atan2(dLon * RhumbStretch(lat1, lat2), lat2 - lat1)
				: Math.Atan2(Math.Sin(dLon) * Math.Cos(lat2), Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon));
			return Angle.FromRadians((course + 2 * Math.PI) % (2 * Math.PI));
		}

		public Distance Length(GlobePoint from, GlobePoint to)
		{
			double lat1 = from.Lat.InRad, lat2 = to.Lat.InRad, dLon = LonDifference(from, to);
			if (_Curve == Curve.Rhumb)
			{
				double east = dLon * RhumbStretch(lat1, lat2);
				return Distance.Meters(Math.Sqrt((lat2 - lat1) * (lat2 - lat1) + east * east) * EarthRadius);
			}
			double a = Math.Pow(Math.Sin((lat2 - lat1) / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
			return Distance.Meters(2 * EarthRadius * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)));
		}

		public GlobePoint Travel(GlobePoint from, Angle course, Distance distance)
		{
			double lat1 = from.Lat.InRad, bearing = course.InRad, arc = distance.InMeters / EarthRadius;
			double lat2, lon2;
			if (_Curve == Curve.Rhumb)
			{
				lat2 = lat1 + arc * Math.Cos(bearing);
				lon2 = from.Lon.InRad + arc * Math.Sin(bearing) / RhumbStretch(lat1, lat2);
			}
			else
			{
				lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(arc) + Math.Cos(lat1) * Math.Sin(arc) * Math.Cos(bearing));
				lon2 = from.Lon.InRad + Math.Atan2(Math.Sin(bearing) * Math.Sin(arc) * Math.Cos(lat1), Math.Cos(arc) - Math.Sin(lat1) * Math.Sin(lat2));
			}
			return new GlobePoint(Angle.FromRadians(lat2), Angle.FromRadians(Math.IEEERemainder(lon2, 2 * Math.PI)));
		}

		public GlobePoint Travel(GlobePoint from, Velocity ground, Duration time)
		{
			return Travel(from, ground.Course, Distance.Meters(ground.Speed.InMetersPerSecond * time.InMinutes * 60));
		}

		public Distance AlongTrackDistance(GlobePoint start, GlobePoint end, GlobePoint position)
		{
			double toPosition, angle;
			double crossTrack = CrossTrackArc(start, end, position, out toPosition, out angle);
			double along = Math.Acos(Math.Min(1, Math.Cos(toPosition) / Math.Cos(crossTrack)));
			return Distance.Meters(Math.Sign(Math.Cos(angle)) * along * EarthRadius);
		}

		// Off the line start→end, positive to its right.
		internal Distance CrossTrackDistance(GlobePoint start, GlobePoint end, GlobePoint position)
		{
			double toPosition, angle;
			return Distance.Meters(CrossTrackArc(start, end, position, out toPosition, out angle) * EarthRadius);
		}

		// Also gives the arc from start to position and the angle between the line and the way to position.
		private double CrossTrackArc(GlobePoint start, GlobePoint end, GlobePoint position, out double toPosition, out double angle)
		{
			toPosition = Length(start, position).InMeters / EarthRadius;
			angle = Course(start, position).InRad - Course(start, end).InRad;
			return Math.Asin(Math.Sin(toPosition) * Math.Sin(angle));
		}
	}
}
