// Stands in for the NavSuite unit conversion: SI values shown in each type's chosen display unit.
using System;
using System.Collections.Generic;
using System.Globalization;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.SharedLocalModules;

namespace Torrimex.Navsuite.Common.UnitConversion
{
	public static class Constants
	{
		public static class Conversion
		{
			public const double NauticalMilesPerMeter = 1 / 1852.0;
			public const double KmPerMeter = 1 / 1000.0;
			public const double StatuteMilePerMeters = 1 / 1609.344;
			public const double KnotsPerMeterPerSecond = 3600 / 1852.0;
		}
	}

	public interface IUnitConversionInformation
	{
		string CurrentDisplayUnit { get; set; }
		string CurrentDisplayUnitDisplayString { get; }
	}

	internal class UnitConversionInformation : IUnitConversionInformation
	{
		private readonly string _Type;
		private readonly string[] _Units;
		private readonly string[] _DisplayStrings;
		private readonly double[] _PerSIUnit;
		private int _Current;

		internal UnitConversionInformation(string type, string[] units, string[] displayStrings, double[] perSIUnit)
		{
			_Type = type;
			_Units = units;
			_DisplayStrings = displayStrings;
			_PerSIUnit = perSIUnit;
		}

		public string CurrentDisplayUnit
		{
			get { return _Units[_Current]; }
			set
			{
				_Current = Array.IndexOf(_Units, value);
				EventMediatorFacade.Publish(new LocalUnitFormatChangedEventArgs(_Type));
			}
		}

		public string CurrentDisplayUnitDisplayString
		{
			get { return _DisplayStrings[_Current]; }
		}

		internal double Convert(double siValue)
		{
			return siValue * _PerSIUnit[_Current];
		}
	}

	// Formats "ns.<Type>.<flags>[<number format>]": the SI value in the type's display unit, "+u" appending the unit.
	public class NauticalFormatProvider : IFormatProvider, ICustomFormatter
	{
		public static readonly NauticalFormatProvider Instance = new NauticalFormatProvider();

		private readonly Dictionary<string, UnitConversionInformation> _Units = new Dictionary<string, UnitConversionInformation>
		{
			{ "DistanceLarge", new UnitConversionInformation("DistanceLarge", new[] { "NauticalMiles", "Kilometers", "Miles" }, new[] { "NM", "km", "mi" },
				new[] { Constants.Conversion.NauticalMilesPerMeter, Constants.Conversion.KmPerMeter, Constants.Conversion.StatuteMilePerMeters }) },
			{ "Speed", new UnitConversionInformation("Speed", new[] { "Knots" }, new[] { "kn" }, new[] { Constants.Conversion.KnotsPerMeterPerSecond }) }
		};

		public object GetFormat(Type formatType)
		{
			return formatType == typeof(ICustomFormatter) ? this : null;
		}

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if (format == null || !format.StartsWith("ns."))
			{
				IFormattable formattable = arg as IFormattable;
				return formattable != null ? formattable.ToString(format, CultureInfo.CurrentCulture) : Convert.ToString(arg);
			}
			int bracket = format.IndexOf('[');
			string[] parts = format.Substring(0, bracket).Split('.');
			UnitConversionInformation unit = _Units[parts[1]];
			string text = unit.Convert(Convert.ToDouble(arg)).ToString(format.Substring(bracket + 1, format.Length - bracket - 2));
			return parts[2].Contains("+u") ? text + " " + unit.CurrentDisplayUnitDisplayString : text;
		}

		public static string DistFmt(double meters)
		{
			double value = Instance._Units["DistanceLarge"].Convert(Math.Abs(meters));
			string number = value < 1 ? "0.000" : value < 10 ? "0.00" : value < 100 ? "0.0" : "0";
			return "{0:ns.DistanceLarge.+u[" + number + "]}";
		}

		public IUnitConversionInformation GetUnitInfo(string type)
		{
			return _Units[type];
		}
	}
}
