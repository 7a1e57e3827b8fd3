/*
 * Hosts the HighwayCanvas inside the pane panel and turns zoom and pan keys into zoom and
 * perspective levels, which it passes to the canvas. It re-skins the canvas when the theme
 * changes. It refreshes the reset-XTE button state each time the canvas raises its update-view
 * event. Dispose notifies the controller, unhooks the event and disposes the canvas.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.Common.Themes;
using Torrimex.Navsuite.Common.UI;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.Applications.Common;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UICanvas;

namespace Torrimex.Navsuite.Applications.Highway
{
	public sealed class HighwayPaneForm : PaneBaseControl
	{
		public HighwayCanvas _Canvas;

        #region declarations
		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// The zoom level stays within 1 to 32 and the perspective level within 6 to 16. Both start
		/// at 8.
		/// </summary>
		private int _zoom = 8;
		private int _perspective = 8;

		public HighwayPaneForm()
		{
			// This runs first so pnlPane is set up before the canvas is added to it.
			InitializeComponent();
				
			this.pnlPane.SuspendLayout();
			SuspendLayout();

			_Canvas = new HighwayCanvas();
			this.pnlPane.Controls.Add(_Canvas);
			_Canvas.UpdateViewEvent += new HighwayUpdateViewDelegate(_Canvas_UpdateViewEvent);
			// 
			// _Canvas
			// 
			this._Canvas.Location = new System.Drawing.Point(0, 0);
			this._Canvas.Size = new System.Drawing.Size(292, 113);
			this._Canvas.Name = "HighwayCanvas";
			this._Canvas.Dock = DockStyle.Fill;

			this.Name = "HighwayViewForm";

			pnlPane.Controls.SetChildIndex(_Canvas, 0);//bring it to the front
			this.pnlPane.ResumeLayout(false);
			ResumeLayout(false);
			// Pushes the starting zoom of 8 to the new canvas.
			RefreshZoom();

		}

		private void _Canvas_UpdateViewEvent(object sender, EventArgs e)
		{
			// Skips controller work during teardown.
			if (this.Disposing)
			{
				return;
			}
			HighwayController controller = this.Controller as HighwayController;
			if (controller != null)
			{
				controller.DisableMenu(!SharedModuleManager.VoyageHandler.HasActiveRoute);
			}
		}

		public override void Cleanup()
		{
			//Can't do anything
		}


		protected override void RefreshTheme()
		{
			base.RefreshTheme ();
			// The sky image fills the top of the canvas and the sea image the bottom. SetPalette
			// reloads the canvas graphics, and Invalidate forces a repaint.
			_Canvas.TopImage = _currentTheme.GetImage("HighwayBackgroundSky");
			_Canvas.BottomImage = _currentTheme.GetImage("HighwayBackgroundSea");
			
			// Resetting Graphic Properties.
			_Canvas.SetPalette();
			
			_Canvas.Invalidate();
			
		}


		public override bool ZoomEvent(Keys keyCode)
		{
			// The base class handles the key first. If it does, this returns true without changing
			// the zoom.
			if(!base.ZoomEvent (keyCode))
			{
			
			
				switch (keyCode) 
				{
					case Keys.Add:
						// At a limit the key is refused by returning false, and the zoom stays as
						// it is. Keys other than Add and Subtract still refresh the zoom and
						// return true.
						if (_zoom == 32)
						{
							return false;
						}
						else
						{
							_zoom++;
						}
						break;
					case Keys.Subtract:
						if (_zoom == 1)
						{
							return false;
						}
						else
						{
							_zoom--;
						}
						break;
				}
				RefreshZoom();
			}

			return true;
		}

		public override bool PanEvent(Keys keyCode)
		{
			// The key handling follows ZoomEvent. Up and Down change the perspective by one within
			// 6 to 16. Left and Right are accepted but change nothing.
			if(!base.PanEvent (keyCode))
			{

				switch (keyCode) 
				{
					case Keys.Up:
						if (_perspective == 16)
						{
							return false;
						}
						else
						{
							_perspective++;
						}
						break;
					case Keys.Down:
						if (_perspective == 6)
						{
							return false;
						}
						else
						{
							_perspective--;
						}
						break;
					case Keys.Left:
						break;
					case Keys.Right:
						break;
				}
				RefreshPerspective();
			}
			return true;
		}

		private void RefreshZoom()
		{
			// The null check matters after Dispose, which sets _Canvas to null.
			if (_Canvas != null)
				_Canvas.SetZoom(_zoom);
		}
		private void RefreshPerspective()
		{
			if (_Canvas != null)
				_Canvas.SetPerspective(_perspective);
		}

		
		private void pnlPane_Paint(object sender, PaintEventArgs e)
		{
		}



		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
		}


		protected override UIMode PaneMode
		{
			// The pane always reports day mode.
			get { return UIMode.Day; }
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (this.Controller != null && (this.Controller is HighwayController))
					((HighwayController)this.Controller).OnDisposed();
				if(_Canvas != null) 
				{
					// A new delegate over the same target and method is equal to the one added, so
					// this removes the subscription made in the constructor.
					_Canvas.UpdateViewEvent -= new HighwayUpdateViewDelegate(_Canvas_UpdateViewEvent);
					_Canvas.Dispose();
					_Canvas = null;
				}
				if(components != null)
				{
					components.Dispose();
				}

			}
			
			base.Dispose( disposing );
		}

		#region ICanvasProvider Members

		public override Canvas GetCanvas()
		{
			// Returns null once the pane has been disposed.
			return _Canvas;
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlPane.SuspendLayout();
			this.SuspendLayout();
			this.pnlPane.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPane_Paint);
			// 
			// HighwayPaneForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "HighwayPaneForm";
			this._HelpProvider.SetShowHelp(this, false);
			this.pnlPane.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		protected override MenuIndicatorMode UseMenuIndicator()
		{
			return MenuIndicatorMode.TopMenu;
		}
	}
}
