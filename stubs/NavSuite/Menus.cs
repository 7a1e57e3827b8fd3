// Stands in for the NavSuite menu libraries: soft-key menus built from an application's menu definition.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Common.UI;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Navsuite.Common.UI
{
	public enum ButtonState
	{
		Enabled,
		Disabled
	}

	public enum MenuIndicatorMode
	{
		TopMenu,
		BottomMenu
	}

	public class MultiChangedEventArgs : EventArgs
	{
	}

	public delegate void MultiChangedEventHandler(object sender, MultiChangedEventArgs e);

	public class MultiButton : Button
	{
		public event MultiChangedEventHandler MultiChanged;

		public ButtonState State
		{
			get { return Enabled ? ButtonState.Enabled : ButtonState.Disabled; }
			set { Enabled = value == ButtonState.Enabled; }
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (MultiChanged != null)
			{
				MultiChanged(this, new MultiChangedEventArgs());
			}
		}
	}

	// Soft keys in named panels, the current panel's keys shown in a row.
	public class SoftKeyMenu : FlowLayoutPanel
	{
		private readonly Dictionary<string, List<MultiButton>> _Panels = new Dictionary<string, List<MultiButton>>();

		public SoftKeyMenu()
		{
			Height = 32;
		}

		internal MultiButton AddButton(string panel, string name, string text)
		{
			if (!_Panels.ContainsKey(panel))
			{
				_Panels[panel] = new List<MultiButton>();
			}
			MultiButton button = new MultiButton { Name = name, Text = text, AutoSize = true };
			_Panels[panel].Add(button);
			return button;
		}

		public bool Available
		{
			get { return Visible; }
			set { Visible = value; }
		}

		public MultiButton GetButton(string panel, string name)
		{
			return _Panels[panel].Find(button => button.Name == name);
		}

		public void SetCurrentPanel(string panel)
		{
			Controls.Clear();
			Controls.AddRange(_Panels[panel].ToArray());
		}
	}
}

namespace Torrimex.Navsuite.UI
{
	public enum ApplicationMenu
	{
		HighwayMenu
	}

	// Indexes into a Highway canvas's pen set, each the HighwayColorEnum entry it names.
	public enum PenList
	{
		BlackHollowPen = 0,
		HighwayBoatPen = 4,
		HighwayPredictorPen = 12,
		BlackPen = 14,
		BlackTranslucentPen = 26
	}

	public enum BrushList
	{
		HighwayBoatBrush = 3,
		WhiteSolidBrush = 5,
		HighwayDistanceBarBrush = 7,
		HighwayPredictorBrush = 12,
		HighwayPredictorMarkerBrush = 13,
		BlackTranslucentBrush = 26
	}

	public class MenuController
	{
		// A menu file holds "<panel>.<button>=<text key>" lines; the handlers go to its buttons in order.
		public SoftKeyMenu GetMenu(ApplicationMenu menu, ArrayList handlers)
		{
			SoftKeyMenu softKeyMenu = new SoftKeyMenu();
			int i = 0;
			foreach (string[] entry in DataFile.Read(menu + ".txt"))
			{
				string[] names = entry[0].Split('.');
				softKeyMenu.AddButton(names[0], names[1], LT.Get(entry[1])).MultiChanged += (MultiChangedEventHandler)handlers[i++];
			}
			return softKeyMenu;
		}
	}
}
