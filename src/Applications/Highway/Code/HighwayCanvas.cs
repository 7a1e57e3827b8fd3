/*
 * Defines the highway display: a canvas that draws the route ahead of the vessel, plus the layer
 * and color enums and the update-view event it raises. The constructor sets size and paint styles
 * and builds pens and brushes indexed by HighwayColorEnum. It then creates the globe context
 * holding center, azimuth and meters per pixel, subscribes to the event mediator, and hands itself
 * to a CommonSymbolsController that owns the symbols. Each UpdateCanvas recomputes center and
 * azimuth from the voyage, refreshes the info text from client channels, raises UpdateViewEvent
 * and invalidates. Zoom, unit count, width and the large-distance unit all feed SetMeterPerPixel,
 * which must rerun whenever any of them changes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Reflection;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.Common;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.SharedUI;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;
using Torrimex.Navsuite.Common.UnitConversion;
using Torrimex.Navsuite.ClientChannels;
using Torrimex.Navsuite.ClientChannelHandling;
using Torrimex.Toolkit.DisposableBase;

namespace Torrimex.Navsuite.Applications.Highway
{
	public delegate void HighwayUpdateViewDelegate(object sender, EventArgs e);

    /// <summary>
    /// Members become layer names through ToString, so renaming one changes which layer is looked
    /// up.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Feature = "renaming")]
	public enum	HighwayLayerEnum
	{
		Grids,
		Boat,
		Info,
		Measurenment,
		Waypoint,
		Route
	};

    /// <summary>
    /// Each member's ordinal indexes the pen and brush sets built in InitToolSets, so reordering or
    /// inserting members shifts every color after it.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Feature = "renaming")]
	public enum HighwayColorEnum
	{
        Grids,
        WaypointMovingLine,
        PositionMarkerCircle,
        BoatFill,
        BoatPen,
        TextBg,
        Text,
        MeasurenmentContext,
        Measurenment,
        InfoBg,
        InfoFrame,
        Transparent,
        PredictorLine,
        Predictor5MinMark,
        CenterLine,
        CenterBg,
        Track2Vessel,
        CurrentWpt,
        NextWpt,
        FutureWpt,
        PastWpt,
        PreviousWpt,
        TextWpt,
        TransparentWhite,
        DrawFrame,
		NoActiveRouteText,
        TransparentBlack		
	}

    public class HighwayCanvas : Canvas
    {
        /// <summary>
        /// Keys of the client channels that UpdateChannelDisplay reads for the info symbol.
        /// </summary>
        private const string COG = "Vessel.Heading.Ground";
        private const string SOG = "Vessel.Speed.Ground";
        private const string RANGE = "Nav.Waypoint.Next.Distance";
        private const string BEARING = "Nav.Dest.WP.Bearing";
        private const string WPTNAME = "Nav.Waypoint.Next.Name";
        private const string XTE = "Nav.Waypoint.Next.XTE";
        #region Member variables
        private HighwayGlobeContext _GdiContext;
        #endregion Member variables

        /// <summary>
        /// Together these set the horizontal scale: the canvas width spans _NumberOfXUnits display
        /// units, each worth _UnitInMeters meters scaled by _ZoomUnitFactor.
        /// </summary>
        private int _NumberOfXUnits = 5;
        private float _ZoomUnitFactor = 1.0f;
        private double _UnitInMeters = 1000;
        private float _PerspectiveFactor = 1;
        private CommonSymbolsController _CommonSymbolsController;
        private Image _TopImage;
        private Image _BottomImage;

        public Image TopImage
        {
            set { _TopImage = value; }
        }

        public Image BottomImage
        {
            set { _BottomImage = value; }
        }

        #region Prettify
        private void SetCanvasStyles()
        {
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            this.UpdateStyles();
        }

		private void InitGlobeContext()
		{
			// Reads the control's Size, so it must follow InitializeComponent; the fixed starting
			// center is replaced at the first UpdateCanvas.
			lock(this)
			{
				_GdiContext = new HighwayGlobeContext(this.CreateGraphics(), this);
				_GdiContext.Size = Size;
				_GdiContext.Center = new GlobePoint(new Angle(37, 2.009, false), new Angle(174, 40.876, true));
				SetMeterPerPixel();
			}
		}
		/// <summary>
		/// An unrecognized display unit falls back to kilometers. For example, with a factor of
		/// 0.001 per meter, _UnitInMeters becomes 1000, and five units at zoom factor 1 across a
		/// 760 pixel width give 5000 / 760 ≈ 6.58 meters per pixel.
		/// </summary>
		private void SetMeterPerPixel()
		{
            if (_GdiContext != null)
            {
                NauticalFormatProvider nfp = NauticalFormatProvider.Instance;
                IUnitConversionInformation unitInfoDistLrg = nfp.GetUnitInfo("DistanceLarge");
                string unit = unitInfoDistLrg.CurrentDisplayUnit;
                double unitConversion;
                #region Switch to determine unit conversion

                switch (unit)
                {
                    case "Miles":
                        {
                            unitConversion = Constants.Conversion.StatuteMilePerMeters;
                            break;
                        }
                    case "Kilometers":
                        {
                            unitConversion = Constants.Conversion.KmPerMeter;
                            break;
                        }
                    case "NauticalMiles":
                        {
                            unitConversion = Constants.Conversion.NauticalMilesPerMeter;
                            break;
                        }
                    default:
                        {
                            unitConversion = Constants.Conversion.KmPerMeter;
                            break;
                        }
                }

                #endregion
                // The constants are units per meter, so their inverse is meters per unit.
                _UnitInMeters = 1 / unitConversion;
                _GdiContext.MetersPerPixel = (_NumberOfXUnits * _UnitInMeters * _ZoomUnitFactor / Width);
            }
		}
		#endregion Prettify

		#region Boilerplate
		private void InitializeComponent()
		{
			this.Name = "HighwayCanvas";
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.Size = new System.Drawing.Size(760, 336);
		}
		#endregion Boilerplate

		public HighwayCanvas()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Order matters here. The size must be set before the globe context reads it, and pens
            // and brushes must exist before the controller's symbols use them. The controller
            // itself must exist before UpdateChannelDisplay passes it text.
            SetCanvasStyles();

            InitToolSets();
            InitGlobeContext();
            EventMediatorFacade.Subscribe(this);
            UpdateInterval = AppSettingsHelper.ChartRedrawParameter;

			_CommonSymbolsController = new CommonSymbolsController(this);
            UpdateChannelDisplay();

		}
        protected override bool ProcessDialogKey(Keys keyCode)
        {
            // Ignore any key-presses
            return false;
        }
		/// <summary>
		/// Range is formatted only when the channel value is not the text "(null)"; otherwise it
		/// stays empty. Any other value is cast to double and taken as meters, then shown in the
		/// current distance format.
		/// </summary>
		private void UpdateChannelDisplay()
		{
			ClientChannelHandler ccHandler = ClientChannelHandler.Instance;
			string name = ccHandler.ClientChannels[WPTNAME].TextValue;
			IClientChannel xteChannel = ccHandler.ClientChannels[XTE];
			string xte = xteChannel.TextValue + xteChannel.ChannelUnitInfo.CurrentDisplayUnitDisplayString;
			object objRange = ccHandler.ClientChannels[RANGE].CurrentValue;
			string range = string.Empty;

			if(!"(null)".Equals(objRange))
			{
				Distance rangeDistance = Distance.Meters((double)objRange);
				range = String.Format(NauticalFormatProvider.Instance, NauticalFormatProvider.DistFmt(rangeDistance.InMeters), rangeDistance.InMeters);
			}

			string bearing = ccHandler.ClientChannels[BEARING].TextValue;
			string sog = String.Format(NauticalFormatProvider.Instance, "{0:ns.Speed.+u[0.0]}", ccHandler.ClientChannels[SOG].CurrentValue);
			string cog = ccHandler.ClientChannels[COG].TextValue;

			_CommonSymbolsController.UpdateInfo(name, xte, range, bearing, sog, cog);
		}

        protected override CreateParams CreateParams
        {
            get
            {
                // This is necessary to get rid of flickering
                // when repainting the control and its parent
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= 0x20;  // WS_EX_TRANSPARENT
                return createParams;
            }
        }

        /// <summary>
        /// Pen and brush indexes run consecutively from 800, one per HighwayColorEnum member, so
        /// the 27 members map to 800 through 826. Widths and the dashed Track2Vessel style are
        /// applied after SetPalette.
        /// </summary>
        protected override void InitToolSets()
        {
            const int startIndex = 800;
            int count = Enum.GetValues(typeof(HighwayColorEnum)).Length;
            int[] colorIndexes = new int[count];
            for (int i = 0; i < count; colorIndexes[i] = startIndex + (i++)) ;
            _PenSet = new PenSet(colorIndexes);
            _BrushSet = new BrushSet(colorIndexes);
            SetPalette();
            _PenSet[(int)HighwayColorEnum.Grids].Width = 1;
            _PenSet[(int)HighwayColorEnum.CenterLine].Width = 1;
            _PenSet[(int)HighwayColorEnum.CenterBg].Width = 2;
            _PenSet[(int)HighwayColorEnum.BoatPen].Width = 2;
            _PenSet[(int)HighwayColorEnum.PredictorLine].Width = 1;
            _PenSet[(int)HighwayColorEnum.PositionMarkerCircle].Width = 1;
            _PenSet[(int)HighwayColorEnum.Track2Vessel].Width = 2;
            _PenSet[(int)HighwayColorEnum.Track2Vessel].DashStyle = DashStyle.Dash;
            _PenSet[(int)HighwayColorEnum.Track2Vessel].DashPattern = new float[] { 4, 2 };
            _PenSet[(int)HighwayColorEnum.Track2Vessel].StartCap = LineCap.Round;
            _PenSet[(int)HighwayColorEnum.Track2Vessel].EndCap = LineCap.DiamondAnchor;
            _PenSet[(int)HighwayColorEnum.DrawFrame].Width = 3;
        }
		#region IDisposable Members
		/// <summary>
		/// Timed updates and mediator events are stopped first so no redraw or event runs during
		/// teardown; then every layer is removed by name and the pen and brush sets are freed.
		/// Clearing _GdiContext makes OnResize and UpdateCanvas return early afterwards.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				lock(this)
				{
					UpdateInterval = 0;
					EventMediatorFacade.Unsubscribe(this);

					Layer[] layers = GetLayers();

					if(layers != null)
					{
						for(int i = 0;i < layers.Length;i++)
						{
							if (layers[i] != null)
							{
								Remove(layers[i].Name);
							}
						}
					}
					
					_BrushSet.Dispose();
					_PenSet.Dispose();
					_GdiContext = null;
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Event Responders
		/// <summary>
		/// Meters per pixel is divided by Width, so every resize recomputes it and redraws at the
		/// new scale.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			lock(this)
			{
				base.OnResize(e);
				if(_GdiContext != null)
				{
					_GdiContext.Size = Size;
					SetMeterPerPixel();
					UpdateCanvas();
				}
			}
		}
        /// <summary>
        /// With both images set, the top one fills the upper half and the bottom one the lower half
        /// before shapes are painted over them; a 336 pixel tall canvas gives two 168 pixel bands.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (_TopImage != null && _BottomImage != null)
            {
                //Draw image behind shapes
                int h = Height >> 1;

                RectangleF trect = new RectangleF(0.0f, 0.0f, Width, h);
                RectangleF brect = new RectangleF(0.0f, h, Width, h);
                e.Graphics.DrawImage(_TopImage, trect);
                e.Graphics.DrawImage(_BottomImage, brect);
            }
            base.OnPaint(e);
        }
		#endregion

		#region My IPublicPart methods
        public void CalculateScale(int distanceInMeters)
		{
		}
		#endregion

		#region Public properties & methods

		/// <summary>
		/// Zoom steps are eighths: zoom 8 gives factor 1.0, and zoom 4 gives 0.5, halving meters
		/// per pixel. Zero or negative values are ignored.
		/// </summary>
		public void SetZoom(int zoom)
		{
			if(zoom > 0)
			{
				_ZoomUnitFactor = 0.125f * zoom;
				SetMeterPerPixel();
				UpdateCanvas();
			}
		}
		/// <summary>
		/// Uses the same eighths scale as SetZoom, so 12 gives 1.5; only the redraw reads it, and
		/// meters per pixel is unchanged.
		/// </summary>
		public void SetPerspective(int perspective)
		{
			if(perspective > 0)
			{
				_PerspectiveFactor = 0.125f * perspective;
				UpdateCanvas();
			}		
		}
        public float PerspectiveFactor
        {
            get
            {
                return _PerspectiveFactor;
            }
            set
            {
                _PerspectiveFactor = value;
            }
        }

        /// <summary>
        /// Height over width, so a 760 by 336 canvas gives about 0.44.
        /// </summary>
        public double XYFactor
        {
            get
            {
                return Convert.ToDouble(this.Height) / Convert.ToDouble(this.Width);
            }
        }

        /// <summary>
        /// Setting recomputes the scale and invalidates but does not rerun UpdateCanvas, so center
        /// and azimuth keep their last values.
        /// </summary>
        public float ZoomUnitFactor
        {
            get
            {
                return _ZoomUnitFactor;
            }
            set
            {
                _ZoomUnitFactor = value;
                SetMeterPerPixel();
                Invalidate();
            }
        }

        /// <summary>
        /// Meters covered by one grid unit at the current zoom, for example 1000 × 0.5 = 500.
        /// </summary>
        public double UnitInMeters
        {
            get
            {
                return _UnitInMeters * _ZoomUnitFactor;
            }
        }

        public int NumberOfXUnits
        {
            get
            {
                return _NumberOfXUnits;
            }
            set
            {
                _NumberOfXUnits = value;
                SetMeterPerPixel();
                Invalidate();
            }
        }

        #endregion

        #region IPublicPart Members

        /// <summary>
        /// Pixels per meter, the inverse of MetersPerPixel; it throws instead of returning a value
        /// when the context is gone or the scale is zero.
        /// </summary>
        public override double Resolution
        {
            get
            {
                if (_GdiContext == null)
                {
                    throw new ApplicationException("HighwayCanvasException: GdiContext is null");
                }
                if (_GdiContext.MetersPerPixel == 0)
                {
                    throw new ApplicationException("HighwayCanvasException: GdiContext.MetersPerPixel is 0");
                }
                return (1 / _GdiContext.MetersPerPixel);
            }
        }

        public override void Redraw()
        {
            Invalidate();
        }
        public override IGlobeContext GetContext()
        {
            return _GdiContext;
        }
        /// <summary>
        /// Reads fall back to GlobePoint.Zero without a context; writes are dropped in that case
        /// and otherwise made under a lock on the context.
        /// </summary>
        public override GlobePoint Center
        {
            get
            {
                if (_GdiContext == null)
                {
                    return GlobePoint.Zero;
                }
                return _GdiContext.Center;
            }
            set
            {
                if (_GdiContext == null)
                {
                    return;
                }
                lock (_GdiContext)
                {
                    _GdiContext.Center = value;
                }
            }
        }

        public override Angle Azimuth
        {
            get
            {
                if (_GdiContext == null)
                {
                    return Angle.Zero;
                }
                return _GdiContext.Azimuth;
            }
            set
            {
                if (_GdiContext == null)
                {
                    return;
                }
                lock (_GdiContext)
                {
                    _GdiContext.Azimuth = value;
                }
            }
        }

        /// <summary>
        /// Only a change to the large-distance unit alters the scale; other measurement types are
        /// ignored.
        /// </summary>
        [EventHandler(typeof(LocalUnitFormatChangedEventArgs))]
        private void OnDistanceLargeUnitsChanged(string MeasurementType)
        {
            if (Disposing)
                return;

            if (MeasurementType == "DistanceLarge")
            {
                SetMeterPerPixel();
            }
        }
        #endregion

        #region OnUpdateData

        /// <summary>
        /// heightInMeters is half the canvas height at the current scale, for example 168 pixels ×
        /// 6.58 ≈ 1105 m. The center is placed that far ahead of the vessel, so the vessel is drawn
        /// toward the bottom rather than in the middle.
        /// </summary>
        protected override void UpdateCanvas()
        {
            if (Disposing)
            {
                return;
            }
            if (_GdiContext == null)
            {
                return;
            }
            lock (this)
            {
                IGlobeCalc globeCalc = GlobeCalc.Instance();
                VoyageHandler voyageHandler = SharedModuleManager.VoyageHandler;

                double heightInMeters = ((Height >> 1) * _GdiContext.MetersPerPixel);
			
                if(voyageHandler.HasActiveRoute)
                {
                    _GdiContext.Center = voyageHandler.Destination;
                    Distance atd = globeCalc.AlongTrackDistance(voyageHandler.Destination, voyageHandler.Origin, voyageHandler.Position);
                    Angle courseToOrigin = globeCalc.Course(voyageHandler.Destination, voyageHandler.Origin);
                    GlobePoint atdPoint = globeCalc.Travel(voyageHandler.Destination, courseToOrigin, atd);
                    Angle courseToDestinationFromATDPoint = globeCalc.Course(atdPoint, voyageHandler.Destination);
                    GlobePoint newCenter = globeCalc.Travel(atdPoint, courseToDestinationFromATDPoint, Distance.Meters(heightInMeters));
                    Angle courseToDestinationFromNewCenter = globeCalc.Course(newCenter, voyageHandler.Destination);
                    // Once the destination is within half a screen, the new center can reach or
                    // pass it and its course to the destination no longer points ahead, so the
                    // course from the projected point is used instead.
                    Azimuth =  atd.InMeters > heightInMeters ? courseToDestinationFromNewCenter : courseToDestinationFromATDPoint;
                    _GdiContext.Center = newCenter;
                }else
                {
                    // Without a route the view follows the vessel's heading, with the center half
                    // a screen ahead of its position.
                    Azimuth = voyageHandler.Heading;
                    Center = globeCalc.Travel(voyageHandler.Position, Azimuth, Distance.Meters(heightInMeters));
                }
                
                UpdateChannelDisplay();
                OnUpdateView(this, EventArgs.Empty);
                Invalidate();
            }
        }

        #endregion OnUpdateData

        #region Notify the updateView event
        /// <summary>
        /// Raised from UpdateCanvas after the channel text is refreshed and before the canvas
        /// invalidates itself.
        /// </summary>
        public event HighwayUpdateViewDelegate UpdateViewEvent;
        private void OnUpdateView(object sender, EventArgs e)
        {
            if (UpdateViewEvent != null)
                UpdateViewEvent(sender, e);
        }
        #endregion
    }
}
