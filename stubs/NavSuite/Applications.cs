// Stands in for the NavSuite application framework: the base of a plug-in, its pane and its controller.
using System;
using System.Windows.Forms;
using Torrimex.Navsuite.Common.Themes;
using Torrimex.Navsuite.Common.UI;
using Torrimex.Navsuite.UI;
using Torrimex.Navsuite.UICanvas;

namespace Torrimex.Navsuite.Applications.Common
{
	public class ChangePaneContentsEventArgs : EventArgs
	{
	}

	public abstract class ControllerBase
	{
		public abstract void SetUpApplicationMenu(MenuController menuController);
		public abstract void SetUpDialogs(MenuController menuController);
	}

	public abstract class ApplicationBase
	{
		public abstract void Initialise();
		protected abstract PaneBaseControl DeliverPaneChild(ChangePaneContentsEventArgs paneArgs);

		// The shell's call: the pane, themed, with its controller's menu and dialogs set up.
		public PaneBaseControl GetPaneChild(ChangePaneContentsEventArgs paneArgs, MenuController menuController)
		{
			PaneBaseControl pane = DeliverPaneChild(paneArgs);
			pane.RefreshTheme();
			pane.Controller.SetUpApplicationMenu(menuController);
			pane.Controller.SetUpDialogs(menuController);
			return pane;
		}
	}

	public abstract class PaneBaseControl : UserControl
	{
		protected Panel pnlPane = new Panel();
		protected HelpProvider _HelpProvider = new HelpProvider();
		protected Theme _currentTheme;
		private SoftKeyMenu _ApplicationMenu;

		protected PaneBaseControl()
		{
			pnlPane.Dock = DockStyle.Fill;
			Controls.Add(pnlPane);
		}

		public ControllerBase Controller { get; set; }

		public bool Available
		{
			get { return Visible; }
		}

		// Shown along the edge that UseMenuIndicator names.
		public SoftKeyMenu ApplicationMenu
		{
			get { return _ApplicationMenu; }
			set
			{
				_ApplicationMenu = value;
				value.Dock = UseMenuIndicator() == MenuIndicatorMode.TopMenu ? DockStyle.Top : DockStyle.Bottom;
				Controls.Add(value);
			}
		}

		protected abstract UIMode PaneMode { get; }
		public abstract void Cleanup();
		public abstract Canvas GetCanvas();
		protected abstract MenuIndicatorMode UseMenuIndicator();

		protected internal virtual void RefreshTheme()
		{
			_currentTheme = Theme.Load(PaneMode);
		}

		public virtual bool ZoomEvent(Keys keyCode)
		{
			return false;
		}

		public virtual bool PanEvent(Keys keyCode)
		{
			return false;
		}
	}
}
