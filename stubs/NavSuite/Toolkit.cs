// Stands in for the NavSuite toolkit and common helpers: error publishing, the disposable marker,
// translated texts, the app settings, and the data files the Highway ships (NavSuiteData beside the program).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace Torrimex.Toolkit.ExceptionManagement
{
	public static class ExceptionManager
	{
		public static void Publish(Exception exception)
		{
			Console.Error.WriteLine(exception);
		}
	}
}

namespace Torrimex.Toolkit.DisposableBase
{
	[AttributeUsage(AttributeTargets.Field)]
	public class DisposableAttribute : Attribute
	{
	}
}

namespace Torrimex.Toolkit.LanguageTranslation
{
	public static class LT
	{
		private static Dictionary<string, string> _Texts;

		public static string Get(string key)
		{
			if (_Texts == null)
			{
				_Texts = Torrimex.Navsuite.Common.DataFile.Read("Strings.txt").ToDictionary(entry => entry[0], entry => entry[1]);
			}
			string text;
			return _Texts.TryGetValue(key, out text) ? text : key;
		}
	}
}

namespace Torrimex.Navsuite.Common
{
	public static class AppSettingsHelper
	{
		public static int ChartRedrawParameter
		{
			get
			{
				string value = ConfigurationManager.AppSettings["ChartRedrawParameter"];
				return value == null ? 1000 : int.Parse(value);
			}
		}
	}

	// Each line of a data file is "key=value".
	internal static class DataFile
	{
		internal static string PathOf(string name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NavSuiteData", name);
		}

		internal static IEnumerable<string[]> Read(string name)
		{
			return File.ReadAllLines(PathOf(name)).Where(line => line.Contains("=")).Select(line => line.Split(new char[] { '=' }, 2));
		}
	}
}
