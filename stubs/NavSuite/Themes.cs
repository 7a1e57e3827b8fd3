// Stands in for the NavSuite themes: a mode's palette and images, read from the data the Highway ships.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Torrimex.Navsuite.Common;

namespace Torrimex.Navsuite.Common.Themes
{
	public enum UIMode
	{
		Day
	}

	// A theme file holds "<colour index>=<AARRGGBB>" and "<image name>=<file>" lines.
	public class Theme
	{
		private static Theme _Current;
		private readonly Dictionary<string, string> _Entries;

		private Theme(UIMode mode)
		{
			_Entries = DataFile.Read(mode + ".theme").ToDictionary(entry => entry[0], entry => entry[1]);
		}

		// The theme last loaded, which canvases take their palette from.
		internal static Theme Current
		{
			get { return _Current ?? Load(UIMode.Day); }
		}

		public static Theme Load(UIMode mode)
		{
			return _Current = new Theme(mode);
		}

		public Image GetImage(string name)
		{
			return Image.FromFile(DataFile.PathOf(_Entries[name]));
		}

		internal Color Colour(int index)
		{
			return Color.FromArgb(Convert.ToInt32(_Entries[index.ToString()], 16));
		}
	}
}
