/*
 * Links the Highway pane's soft-key menu to the voyage handler. It builds the menu with a single
 * reset-XTE handler and keeps that button enabled only while a route is active. The controller
 * subscribes to the event mediator when constructed. OnDisposed, which the pane calls while
 * disposing, unsubscribes it.
 */
using System;
using System.Collections;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UI;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Common.Themes;
using Torrimex.Navsuite.Common.UI;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Navsuite.EventMediator;

namespace Torrimex.Navsuite.Applications.Highway
{
	public sealed class HighwayController : ControllerBase
	{
		private HighwayPaneForm _pane;

		public HighwayController(HighwayPaneForm pane, HighwayApplication app)
		{
			_pane = pane;

			EventMediatorFacade.Subscribe(this, true);
		}

		/// <summary>
		/// Called at menu setup and each time the canvas raises its update-view event. It does
		/// nothing if the menu or the btnResetXTE button on MainPanel is absent.
		/// </summary>
		public void DisableMenu(bool disable)
		{
			SoftKeyMenu menu = _pane.ApplicationMenu;
			if (menu != null)
			{
				MultiButton resetXTEButton = menu.GetButton("MainPanel", "btnResetXTE");
				if (resetXTEButton != null)
				{
					resetXTEButton.State = disable? ButtonState.Disabled : ButtonState.Enabled;					
				}
			}
		}

		public override void SetUpApplicationMenu(MenuController menuController)
		{
			// The menu must be assigned to the pane before DisableMenu runs, because DisableMenu
			// reads it back from the pane.
			_pane.ApplicationMenu = menuController.GetMenu(ApplicationMenu.HighwayMenu, GetApplicationMenuDelegates());
			_pane.ApplicationMenu.SetCurrentPanel("MainPanel");
			DisableMenu(!SharedModuleManager.VoyageHandler.HasActiveRoute);
			_pane.ApplicationMenu.Available = _pane.Available;
		}

		public override void SetUpDialogs(MenuController menuController)
		{
			
		}

		private ArrayList GetApplicationMenuDelegates()
		{
			ArrayList list = new ArrayList();
			list.Add(new MultiChangedEventHandler(DoResetXTE));
			return list;
		}


		/// <summary>
		/// The reset is skipped when there is no active route, whatever the button's state.
		/// </summary>
		private void DoResetXTE(object sender, MultiChangedEventArgs e)
		{
            VoyageHandler vh = SharedModuleManager.VoyageHandler;
			if (vh.HasActiveRoute)
			{
                vh.ResetXTE();
			}
		}

		public void OnDisposed()
		{
			EventMediatorFacade.Unsubscribe(this);
		}
	}
}
