/*
 * Draws a navigation info panel in the top half of a HighwayCanvas, showing either a centred
 * no-active-route message or six labelled values. Update stores the caller's waypoint name, XTE,
 * distance, bearing, SOG and COG as translated label strings. Draw calls UpdateInfo on every
 * paint, which checks through the shared voyage and route handlers whether a current route point
 * can be resolved. Text size comes from RecalculateFontSize, which steps one shared _FontSize up
 * or down one point at a time against each target box, so each string's search starts from the
 * size the previous one left. Nothing is drawn while On is false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.UICanvas;

namespace Torrimex.Navsuite.Applications.Highway

{
    public class HighwayInfoSymbol : IShape, ISymbolOnOff
    {
        /// <summary>
        /// While false, Draw returns at once and Contains reports no hit.
        /// </summary>
        private bool _On;

        private string _NoActiveRoute;
        private string _SOGToDisplay;
        private string _COGToDisplay;
        private string _NameToDisplay;
        private string _XTEToDisplay;
        private string _RangeToDisplay;
        private string _BearingToDisplay;
        /// <summary>
        /// Pixel insets of the info text area: deltaX on the left and right, deltaY at the top.
        /// </summary>
        private int deltaX = 10;
        private int deltaY = 10;
        /// <summary>
        /// Limits of the font search in points: shrinking stops at 6 and growing at 72, even if the
        /// text still overflows or could grow.
        /// </summary>
        private float _minFontSize = 6;
        private float _maxFontSize = 72;

        /// <summary>
        /// Selects the no-route message in Draw; UpdateInfo rewrites it from CheckIfExists at the
        /// start of every Draw.
        /// </summary>
        private bool _NoRoute = true;

        HighwayCanvas _Canvas;
        
        /// <summary>
        /// Succeeds only when every link resolves: the voyage has an active route, both the current
        /// route and route point IDs are non-empty, the route handler finds the route, and that
        /// route contains the point. Any failed step returns false.
        /// </summary>
        private bool CheckIfExists()
        {
            VoyageHandler voyageHandler = SharedModuleManager.VoyageHandler;
            if (!voyageHandler.HasActiveRoute)
                return false;
            
            Guid routeID = voyageHandler.CurrentRouteID;
            if (routeID == Guid.Empty)
                return false;

            Guid RoutePointID = voyageHandler.CurrentRoutePointID;
            if (RoutePointID == Guid.Empty)
                return false;

            Route route = SharedModuleManager.RouteHandler.Route(routeID);
            if (route == null)
                return false;
            RoutePoint RoutePoint = route.Point(RoutePointID);
            if (RoutePoint == null)
                return false;
            return true;
        }

        /// <summary>
        /// Shared by every string drawn; RecalculateFontSize reads and overwrites it, so the fitted
        /// size carries over between rows and between draws.
        /// </summary>
        private float _FontSize = 10.0f;
        private string _FontFamilyName = @"Verdana";


        /// <summary>
        /// Measures at the current size to choose a direction: text strictly larger than the box in
        /// either dimension shrinks, otherwise it grows. Text that exactly matches the box goes to
        /// GrowToFit, which rejects the next size and keeps the current one.
        /// </summary>
        private void RecalculateFontSize( string info, Graphics g, RectangleF rec)
        {
            Font f = new Font(_FontFamilyName, _FontSize);
            SizeF size = g.MeasureString(info, f);
            if (size.Width > rec.Width || size.Height > rec.Height)
            {
                ShrinkToFit( info, g, rec);
            }
            else
            {
                GrowToFit( info, g, rec);
            }

        }

        /// <summary>
        /// Tries one point larger each pass and keeps a size only if the text stays strictly inside
        /// the box; the first size that reaches either edge ends the search unkept. Example:
        /// starting at 10 pt, if 11 fits and 12 is too wide, _FontSize ends at 11.
        /// </summary>
        private void GrowToFit(string info, Graphics g, RectangleF rec)
        {
            bool continueGrow = true;
            float fontSize = _FontSize;
            while (continueGrow)
            {
                if (fontSize >= _maxFontSize)
                {
                    _FontSize = _maxFontSize;
                    return;
                }
                fontSize++;
                Font f = new Font(_FontFamilyName, fontSize);
                SizeF size = g.MeasureString(info, f);

                if (size.Width >= rec.Width || size.Height >= rec.Height)
                {
                    continueGrow = false;
                }
                else
                {
                    _FontSize = fontSize;
                }
             }
        }

        /// <summary>
        /// Writes each trial size straight into _FontSize and stops once the text is strictly
        /// smaller than the box in both dimensions. Example: too wide at 10 pt but fits at 9, so
        /// the result is 9. At 6 pt it stops even if the text still overflows.
        /// </summary>
        private void ShrinkToFit(string info, Graphics g, RectangleF rec)
        {
            bool continueShrink = true;
            while (continueShrink)
            {
                if (_FontSize <= _minFontSize)
                {
                    _FontSize = _minFontSize;
                    return;
                }
                _FontSize--;
                Font f = new Font(_FontFamilyName, _FontSize);
                SizeF size = g.MeasureString(info, f);
                if (size.Width < rec.Width && size.Height < rec.Height)
                {
                    continueShrink = false;
                }
            }     
        }

        /// <summary>
        /// Only builds the strings, each prefixed with its translated label and a colon; they
        /// appear on the next Draw.
        /// </summary>
        public void Update(string name, string xte, string range, string bearing, string sog, string cog )
        {
            
            _NameToDisplay = String.Format("{0}: {1}", LT.Get("Wpt"), name);
            _RangeToDisplay = String.Format("{0}: {1}", LT.Get("Distance"),range);
            _BearingToDisplay = String.Format("{0}: {1}", LT.Get("Bearing"),bearing);
            _XTEToDisplay = String.Format("{0}: {1}", LT.Get("XTE"),xte);
            _SOGToDisplay = String.Format("{0}: {1}", LT.Get("SOG"),sog);
            _COGToDisplay = String.Format("{0}: {1}", LT.Get("COG"),cog);
        }

        public void UpdateInfo()
        {
            if (!CheckIfExists())
            {
                _NoRoute = true;
                return;
            }
            else
            {
                _NoRoute = false;
            }
        }

        /// <summary>
        /// The canvas is kept as a HighwayCanvas because Draw reads its Width and Height. The
        /// symbol starts switched off, and UpdateInfo replaces the _NoRoute set here at the start
        /// of every Draw.
        /// </summary>
        public HighwayInfoSymbol(Canvas canvas)
        {
            _Canvas = canvas as HighwayCanvas;
            _On = false;
            _NoActiveRoute = LT.Get("NoActiveRoute");

            VoyageHandler voyageHandler = SharedModuleManager.VoyageHandler;
            _NoRoute = voyageHandler.HasActiveRoute;
        }

        #region IShape Members

        /// <summary>
        /// The point is ignored, so any position counts as a hit while the symbol is on.
        /// </summary>
        public bool Contains(IGlobeContext g, GlobePoint p)
        {
            if (!On)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The label is fixed, and assignments to it are ignored.
        /// </summary>
        public string Label
        {
            get
            {
                return "HighwayInfoSymbol";
            }
            set
            {

            }
        }

        public void Move(GlobePoint pos)
        {
        }

        public void OnRemove()
        {
        }

        /// <summary>
        /// The graphics settings saved here are restored on both exit paths, and the text clip is
        /// reset before the final restore.
        /// </summary>
        public void Draw(IGlobeContext g)
        {
            if (!_On)
                return;

            UpdateInfo();
            IGraphicsSettings save = g.Save();

            int width = _Canvas.Width;
            int height = _Canvas.Height;
            
            // Shifting right halves and rounds down, so a 601-pixel height gives halfHeight 300.
            int halfWidth  = width >> 1;
            int halfHeight = height >> 1;
            g.Brush = g.GetSharedBrush((int)HighwayColorEnum.InfoBg);
            g.Pen = g.GetSharedPen((int)HighwayColorEnum.InfoFrame);
            RectangleF rect = new RectangleF(0.0f, 0.0f, width, halfHeight);
           
            if (_NoRoute)
            {
                // The message goes in a 24-pixel band just above the mid-line, centred
                // horizontally. Example: width 400 and a 120-pixel message give rect.X = 200 - 60
                // = 140.
                rect.Height = 24;
                rect.Y = halfHeight - rect.Height;
                g.Brush = g.GetSharedBrush((int)HighwayColorEnum.NoActiveRouteText);

                RecalculateFontSize(_NoActiveRoute, g.Graphics, rect);

                Font font = new Font(_FontFamilyName, _FontSize);
                SizeF size = g.Graphics.MeasureString(_NoActiveRoute, font);
                rect.X = halfWidth - (Convert.ToInt32(size.Width) >> 1);
                g.Graphics.DrawString(_NoActiveRoute, font, g.Brush, rect, StringFormat.GenericDefault);
                
                g.Restore(save);
                return;
            }

            g.Brush = g.GetSharedBrush((int)HighwayColorEnum.TransparentWhite);

            // The text area is inset by deltaX at both sides and deltaY at the top, and leaves 24
            // pixels free above the mid-line. Example on a 300×600 canvas: height 300 - 24 - 10 =
            // 266, width 280, origin (10, 10).
            bool portrait = height > width;
            rect.Height = (halfHeight) - 24 - deltaY;
            rect.Width = width - (2 * deltaX);
            rect.X = deltaX;
            rect.Y = deltaY;

            // The background fills the whole top half, insets included, before the clip limits the
            // text to rect.
            g.Graphics.FillRectangle(g.Brush, 0, 0, width, halfHeight );

            g.Graphics.SetClip(rect);
            g.Brush = g.GetSharedBrush((int)HighwayColorEnum.Text);
            if (portrait)
            {
                
                // Six stacked rows, one sixth of the area each. With the 266-pixel example, 44.33
                // rounds to 44, so the rows start at Y 10, 54, 98 and so on. Each row refits the
                // font to its own box.
                int pixDelta = Convert.ToInt32((rect.Height / 6.0f));
                Rectangle r = new Rectangle();
                r.X = deltaX;
                r.Y = deltaY;
                r.Width  = Convert.ToInt32(rect.Width);
                r.Height = pixDelta;

                string infoStr = _NameToDisplay;

                RecalculateFontSize(infoStr, g.Graphics, r);
                using (Font font = new Font(_FontFamilyName, _FontSize))
                {
                    g.Graphics.DrawString(infoStr, font, g.Brush, r, StringFormat.GenericDefault);
                }

                r.Y += pixDelta;
                infoStr = _XTEToDisplay;

                RecalculateFontSize(infoStr, g.Graphics, r);
                using (Font font = new Font(_FontFamilyName, _FontSize))
                {
                    g.Graphics.DrawString(infoStr, font, g.Brush, r, StringFormat.GenericDefault);
                }

                r.Y += pixDelta;
                infoStr = _RangeToDisplay;

                RecalculateFontSize(infoStr, g.Graphics, r);
                using (Font font = new Font(_FontFamilyName, _FontSize))
                {
                    g.Graphics.DrawString(infoStr, font, g.Brush, r, StringFormat.GenericDefault);
                }

                r.Y += pixDelta;
                infoStr = _BearingToDisplay;

                RecalculateFontSize(infoStr, g.Graphics, r);
                using (Font font = new Font(_FontFamilyName, _FontSize))
                {
                    g.Graphics.DrawString(infoStr, font, g.Brush, r, StringFormat.GenericDefault);
                }

                r.Y += pixDelta;
                infoStr = _SOGToDisplay;

                RecalculateFontSize(infoStr, g.Graphics, r);
                using (Font font = new Font(_FontFamilyName, _FontSize))
                {
                    g.Graphics.DrawString(infoStr,font , g.Brush, r, StringFormat.GenericDefault);
                }

                r.Y += pixDelta;
                infoStr = _COGToDisplay;

                RecalculateFontSize(infoStr, g.Graphics, r);
                using (Font font = new Font(_FontFamilyName, _FontSize))
                {
                    g.Graphics.DrawString(infoStr, font, g.Brush, r, StringFormat.GenericDefault);
                }
                
            }
            else
            {
                // The upper half of the area holds name and XTE on two lines, and the lower half
                // is split into two rows of two cells. Example on an 800×400 canvas: the first box
                // is 780×83, and the cells below are 390×41 at Y 93 and 134, X 10 and 400.
                string infoStr = _NameToDisplay + Environment.NewLine + _XTEToDisplay;

                Rectangle r = new Rectangle();
                r.X = deltaX;
                r.Y = deltaY;
                r.Width = Convert.ToInt32(rect.Width);
                r.Height = Convert.ToInt32(rect.Height) >> 1;

                RecalculateFontSize(infoStr, g.Graphics, r);
                using (Font font = new Font(_FontFamilyName, _FontSize))
                {
                    SizeF size = g.Graphics.MeasureString(infoStr, font);
                    // The text is drawn at a point, shifted right by a quarter of the area width
                    // (195 in the example). If the text is wider than r.Width minus that shift, it
                    // starts at the left edge instead.
                    int w = Convert.ToInt32(rect.Width) >> 1;
                    int s = w >> 1;
                    if (Convert.ToInt32(size.Width) > (r.Width - s))
                    {
                        s = 0;
                    }
                    g.Graphics.DrawString(infoStr, font, g.Brush, r.X + s, r.Y, StringFormat.GenericDefault);
                }

                infoStr = _RangeToDisplay;
                r.X = deltaX;
                r.Y += r.Height;
                int h = r.Height >> 1;
                r.Height = h;
                r.Width = Convert.ToInt32(rect.Width) >> 1;

                RecalculateFontSize(infoStr, g.Graphics, r);
                using (Font font = new Font(_FontFamilyName, _FontSize))
                {
                    g.Graphics.DrawString(infoStr, font, g.Brush, r, StringFormat.GenericDefault);
                }

                infoStr = _BearingToDisplay;
                // Bearing takes the right cell beside Distance, and COG below does the same beside
                // SOG.
                r.X += r.Width;

                RecalculateFontSize(infoStr, g.Graphics, r);
                using (Font font = new Font(_FontFamilyName, _FontSize))
                {
                    g.Graphics.DrawString(infoStr, font, g.Brush, r, StringFormat.GenericDefault);
                }

                infoStr = _SOGToDisplay;
                r.X = deltaX;
                r.Y += r.Height;

                RecalculateFontSize(infoStr, g.Graphics, r);
                using (Font font = new Font(_FontFamilyName, _FontSize))
                {
                    g.Graphics.DrawString(infoStr, font, g.Brush, r, StringFormat.GenericDefault);
                }

                infoStr = _COGToDisplay;
                r.X += r.Width;

                RecalculateFontSize(infoStr, g.Graphics, r);
                using (Font font = new Font(_FontFamilyName, _FontSize))
                {
                    g.Graphics.DrawString(infoStr, font, g.Brush, r, StringFormat.GenericDefault);
                }
               
            }
            g.Graphics.ResetClip(); 
            g.Restore(save);
        }
         
        #endregion IShape Members

        #region ISymbolOnOff Members

        /// <summary>
        /// A change shows on the next Draw; nothing is repainted here.
        /// </summary>
        public bool On
        {
            get { return _On; }
            set { _On = value; }
        }
        #endregion 
        
    }
}
