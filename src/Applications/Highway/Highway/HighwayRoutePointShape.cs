/*
 * Draws a route point on the highway view, but only for the voyage's current or next waypoint and
 * only on a HighwayGlobeContext. The waypoint and vessel positions are mapped to device points. A
 * waypoint in the lower half of the visible area gets a marker polygon at its point; one anywhere
 * else is shown by a direction arrow at the right edge, just below the mid-line. When DrawLine is
 * set, a horizontal line at the waypoint's height is labelled with the geodesic distance from the
 * vessel. The current waypoint is also joined to the vessel by a line, and all colours come from
 * HighwayColorEnum according to the waypoint's rank.
 */
using System.Drawing.Drawing2D;

using Torrimex.Navsuite.UICanvas;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.SharedLocalModules;
using Torrimex.Navsuite.SharedUI;
using Torrimex.Navsuite.Common.UnitConversion;
using System;
using System.Drawing;

namespace Torrimex.Navsuite.Applications.Highway
{
    /// <summary>
    /// Renders a route point on the highway view.
    /// </summary>
    public class HighwayRoutePointShape : RoutePointShape
    {
        /// <summary>
        /// Both constructors set this to true.
        /// </summary>
        bool _DrawLine;
        /// <summary>
        /// Drawn at the marker only when _RouteShape.Count is above 1.
        /// </summary>
        private int _NumberInTheRoute;
        /// <summary>
        /// Font used to show the route point number and the distance from the vessel position to the route point
        /// </summary>
        private Font _Font = new Font("Verdana", 8.0f);

        /// <summary>
        /// Local pixel polygons, moved into place by a translation in Draw. _Wpt has its origin at
        /// the base of a 2-pixel post 24 pixels tall, with a triangle reaching left to x -10
        /// between y -24 and -10. The four arrow triangles lie within x -16..0 and y -16..0: right
        /// tips at (0,-8), left at (-16,-8), up at (-8,-8) and down at (-8,0).
        /// </summary>
        private Point[] _Wpt = new Point[]{new Point(1,0), new Point(1,-24), new Point(-1,-24), new Point(-10,-16), new Point(-1,-10), new Point(-1,0), new Point(1, 0)};
        private Point[] _RDirection = new Point[] { new Point(0, -8), new Point(-16, -16), new Point(-16, 0), new Point(0, -8) };
        private Point[] _LDirection = new Point[] { new Point(0, 0), new Point(0, -16), new Point(-16, -8), new Point(0, 0) };
        private Point[] _UpDirection = new Point[] { new Point(0, 0), new Point(-8, -8), new Point(-16, 0), new Point(0, 0) };
        private Point[] _DDirection = new Point[] { new Point(0, -8), new Point(-16, -8), new Point(-8, 0), new Point(0, -8) };

        /// <summary>
        /// Pen and brush share the rank's colour, and text always uses TextWpt. A rank not listed
        /// keeps the CurrentWpt colour. The values are HighwayColorEnum members cast to int for
        /// GetSharedPen and GetSharedBrush.
        /// </summary>
        private void GetPenAndBrush(RoutePointRank rank, Route route, out int ColorPen, out int ColorBrush, out int ColorText)
        {
            HighwayColorEnum colorPen = HighwayColorEnum.CurrentWpt;
            switch (rank)
            {
                case RoutePointRank.FutureWpt:
                    colorPen = HighwayColorEnum.FutureWpt;
                    break;
                case RoutePointRank.NextWpt:
                    colorPen = HighwayColorEnum.NextWpt;
                    break;
                case RoutePointRank.CurrentWpt:
                    colorPen = HighwayColorEnum.CurrentWpt;
                    break;
                case RoutePointRank.PreviousWpt:
                    colorPen = HighwayColorEnum.PreviousWpt;
                    break;
                case RoutePointRank.PastWpt:
                    colorPen = HighwayColorEnum.PastWpt;
                    break;
            }

            ColorPen = (int)colorPen;
            ColorBrush = (int)colorPen;
            ColorText = (int)HighwayColorEnum.TextWpt;
        }

        public int NumberInTheRoute
        {
            get { return _NumberInTheRoute; }
            set { _NumberInTheRoute = value; }
        }

        /// <summary>
        /// if DrawLine is true, the shape draws a horizontal line through the route point with the distance from the vessel
        /// </summary>
        public bool DrawLine
        {
            get 
            {
                return _DrawLine;
            }
            set 
            {
                _DrawLine = value;
            }
        }

        /// <summary>
        /// Construct the shape for an existing route point
        /// </summary>
        /// <param name="rs">route shape</param>
        /// <param name="rp">route point</param>
        public HighwayRoutePointShape(RouteShape rs, RoutePoint rp) : base(rs, rp)
        {
            _DrawLine = true;
        }

        /// <summary>
        /// Construct the shape at a position in globe space
        /// </summary>
        /// <param name="routeShape">route shape</param>
        /// <param name="pos">Position in globe space </param>
        public HighwayRoutePointShape(RouteShape routeShape, GlobePoint pos) : base(routeShape, pos)
        {
            _DrawLine = true;
        }

        #region [IShape Members]
        /// <summary>
        /// Draw the route point marker or a direction arrow, with its distance and number
        /// </summary>
        /// <param name="g">Graphics Context to draw on</param>
        public override void Draw(IGlobeContext g)
        {
            // Set when the marker polygon is used; it later decides where the distance label goes
            // and whether the number is drawn.
            bool vertical = false;

            HighwayGlobeContext hgContext = g as HighwayGlobeContext;
            
            if (hgContext == null)
            {
                return;
            }

            Route route = RouteShape.Route();

            if (route == null)
            {
                return;
            }
            RoutePoint rp = route.Point(base._RoutePointID);

            GlobePoint wptPosition = rp.Position;

            IGraphicsSettings save = g.Save();
            
            // Because the try starts after the save, the finally restores the settings even on the
            // early return for other ranks.
            try
            {
                RoutePointRank rank = SharedModuleManager.VoyageHandler.Rank(base._RoutePointID);

                // only the current and next waypoints are drawn
                if ((rank != RoutePointRank.CurrentWpt) && (rank != RoutePointRank.NextWpt))
                    return;

                // Get pen, brush and Text color id
                int pen, brush, text;
                GetPenAndBrush( rank, route, out pen, out brush, out text);

                GlobePoint vesselPos = SharedModuleManager.VoyageHandler.Position;

                // ToDev gives Point values in the same space as the visible clip bounds they are
                // compared with below.
                Point vesselPoint = hgContext.ToDev(vesselPos);

                Point wptPoint = hgContext.ToDev(wptPosition);
                RectangleF clipBounds = g.Graphics.VisibleClipBounds;
                int halfWidth  = Convert.ToInt32(clipBounds.Width) >> 1;
                int halfHeight = Convert.ToInt32(clipBounds.Height) >> 1;

                // the current waypoint is locked to the center
                if (rank == RoutePointRank.CurrentWpt)
                {
                   // The current waypoint is pinned to the horizontal centre and only its Y
                   // follows the position. The vessel line drawn later starts from this shifted
                   // point.
                   if (wptPoint.X != halfWidth)
                   {
                       wptPoint.X = halfWidth;
                   }
                }
                 
                Matrix matrix = new Matrix();
                GraphicsPath path = new GraphicsPath();

                // The marker is used when X is strictly inside the visible width and Y runs from
                // the mid-line down to the bottom. Example with 400×300 bounds: (200, 220) gets
                // the marker, while (200, 100) falls through to an arrow.
                if ((wptPoint.X > 0) && (wptPoint.X < clipBounds.Width) && (wptPoint.Y >= halfHeight) && (wptPoint.Y < clipBounds.Height))
                {
                    vertical = true;
                    matrix.Translate(wptPoint.X, wptPoint.Y);
                    path.AddPolygon(_Wpt);
                }
                // anywhere else except Point in the middle of the route track 
                if (!vertical)
                {
                    // Every arrow shares one anchor, 4 pixels in from the right edge and 18 below
                    // the mid-line. The triangle shows the side: right or left when X is off that
                    // side, otherwise down or up by Y.
                    matrix.Translate(clipBounds.Width - 4, halfHeight + 18);
                    if (wptPoint.X >= clipBounds.Right)
                    {
                        path.AddPolygon(_RDirection);
                    }
                    else if (wptPoint.X <= clipBounds.Left)
                    {
                        path.AddPolygon(_LDirection);
                    }
                    else
                    {
                        if (wptPoint.Y >= clipBounds.Bottom)
                        {
                            path.AddPolygon(_DDirection);
                        }
                        if (wptPoint.Y <= halfHeight)
                        {
                            path.AddPolygon(_UpDirection);
                        }
                    }
                }
 
                path.CloseFigure();
                // The translation is applied to the path itself, so the Graphics needs no
                // transform for the drawing below.
                path.Transform(matrix);

                // A DrawFrame outline is drawn first, then the rank colour fills the shape and
                // strokes the same outline over it.
                g.Pen = g.GetSharedPen((int)HighwayColorEnum.DrawFrame);
                g.Graphics.DrawPath(g.Pen, path);

                g.Pen = g.GetSharedPen(pen);
                g.Brush = g.GetSharedBrush(brush);

                g.Graphics.FillPath(g.Brush, path);
                g.Graphics.DrawPath(g.Pen, path);

                if (DrawLine)
                {
                    // The distance is the geodesic length from vessel to waypoint, formatted by
                    // NauticalFormatProvider with a format chosen from the distance in metres.
                    IGlobeCalc haversine = GlobeCalc.Instance(Curve.Geodesic);
                    Distance distance = haversine.Length(vesselPos, wptPosition);
                    string rangeString = String.Format(NauticalFormatProvider.Instance, NauticalFormatProvider.DistFmt(distance.InMeters), distance.InMeters);
                    SizeF rangeStringSize = g.Graphics.MeasureString(rangeString, _Font);

                    g.Pen = g.GetSharedPen(pen);

                    // The line spans the full width at the waypoint's Y, even when an arrow is
                    // drawn instead of the marker.
                    g.Graphics.DrawLine(g.Pen, new Point(0, wptPoint.Y), new Point(Convert.ToInt32(clipBounds.Width), wptPoint.Y));
                    // The current waypoint's label sits at the left edge; the next waypoint's sits
                    // flush right with 1 pixel spare, so width 400 and a 60-pixel label give xr
                    // 339.
                    int xr = (rank == RoutePointRank.CurrentWpt) ? 0 : Convert.ToInt32(clipBounds.Width - rangeStringSize.Width - 1);

                    g.Brush = g.GetSharedBrush((int)HighwayColorEnum.TransparentWhite);

                    // With the marker, the label sits just above the waypoint's line; otherwise it
                    // sits just above the mid-line, beside the arrow. A TransparentWhite box is
                    // filled under the text first.
                    if (vertical)
                    {
                        g.Graphics.FillRectangle(g.Brush, xr, wptPoint.Y - rangeStringSize.Height - 1, rangeStringSize.Width, rangeStringSize.Height);
                        g.Brush = g.GetSharedBrush(brush);
                        g.Graphics.DrawString(rangeString, _Font, g.Brush, new PointF(xr, wptPoint.Y - 1 - rangeStringSize.Height));
                    }
                    else
                    {
                        g.Graphics.FillRectangle(g.Brush, xr, halfHeight - rangeStringSize.Height - 1, rangeStringSize.Width, rangeStringSize.Height);
                        g.Brush = g.GetSharedBrush(brush);
                        g.Graphics.DrawString(rangeString, _Font, g.Brush, new PointF(xr, halfHeight - 1 - rangeStringSize.Height));
                    }
                }
                if (vertical && _RouteShape.Count > 1)
                {
                    g.Brush = g.GetSharedBrush(text);
                    // The number's top-left corner is placed at the marker's base point.
                    g.Graphics.DrawString(_NumberInTheRoute.ToString(), _Font, g.Brush, new PointF(wptPoint.X, wptPoint.Y));
                }

                // Only the current waypoint is joined to the vessel, in the Track2Vessel colour.
                if (rank == RoutePointRank.CurrentWpt)
                {
                    g.Pen = g.GetSharedPen((int)HighwayColorEnum.Track2Vessel);
                    g.Brush = g.GetSharedBrush((int)HighwayColorEnum.Track2Vessel);
                    g.Graphics.DrawLine(g.Pen, wptPoint, vesselPoint);
                }
            }
            finally
            {
                g.Restore(save);
            }
        }
        #endregion [IShape Members]
        
    }
}
