/*
 * Draws a labelled hysteresis chart for the selected HistMode entirely in OnRender. The chart has
 * a framed plot from LeftMargin to Width, output levels at the top (closed) and bottom (opened),
 * shaded hysteresis bands with direction arrows, red value ticks below the axis and width captions
 * above. Horizontal positions are fractions of the plot width (okno_first, okno_second, the
 * middle), while band width is a fixed histereze in pixels. The mode checks are separate ifs, so
 * trim modes pass through two blocks: the dashed trim background first, then level lines drawn
 * over it. Setting IsInverted or HistogramMode invalidates the visual.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Controls
{
    /// <summary>
    /// Interakční logika pro HisterGraph2.xaml
    /// </summary>
    public partial class HisterGraph2 : Canvas
    {
        private const int TopMargin = 25;
        private const int BottomMargin = 25;
        private const int LeftMargin = 80;
        private const double FontSize = 11d;
        private const string FontFace = "Arial";
        /// <summary>
        /// Fractions of the plot width where the window edges and the trim range sit. With Width
        /// 380 the plot is 300 wide, so they land at x 170 and 290.
        /// </summary>
        private const double okno_first = 0.30;
        private const double okno_second = 0.70;
        /// <summary>
        /// Band width in pixels, not a fraction, so it stays 20 whatever the control's size; the
        /// ±10 offsets around the middle below match it.
        /// </summary>
        private const double histereze = 20;

        public HisterGraph2()
        {
            InitializeComponent();
        }

        private bool _isInverted;
        public bool IsInverted
        {
            get { return _isInverted; }
            set { _isInverted = value; InvalidateVisual(); }
        }

        private HistMode _mode;
        public HistMode HistogramMode
        {
            get { return _mode; }
            set { _mode = value; InvalidateVisual(); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            Pen normal = new Pen(Brushes.Black, 1);
            Pen trimmer = new Pen(Brushes.Black, 1);
            SolidColorBrush whited = new SolidColorBrush(Colors.LightSteelBlue);
            SolidColorBrush trimmed = new SolidColorBrush(Colors.LightBlue);
            Pen gray = new Pen(Brushes.Black, 0.8);

            trimmer.DashStyle = DashStyles.Dash;


            // With Height 150, bottomy is 125 and the arrows sit at y 75, halfway between the two
            // levels; with Width 380 the plot is 300 wide.
            double bottomy = Height - BottomMargin;
            double actual_width = Width - LeftMargin;
            double arrow_y = ((TopMargin + bottomy) / 2);

            // The frame starts 5 pixels left of the plot at y FontSize and reaches 18 pixels past
            // the level span; for Height 150 it is 118 high from y 11.
            dc.DrawRectangle(Brushes.White, gray, new Rect(LeftMargin - 5, FontSize, actual_width + 10, Height - TopMargin - BottomMargin + 18));

            FormattedText values = CreateText(Properties.Resources.values);
            // Axis caption and a right-pointing arrow at bottomy + 10 mark the horizontal axis.
            dc.DrawText(values, new Point(Width - values.Width, Height - BottomMargin + FontSize + 2));
            dc.DrawLine(gray, new Point(Width - 2 - values.Width, bottomy + 10), new Point(Width - 2, bottomy + 10));
            dc.DrawLine(gray, new Point(Width - 7, bottomy + 7), new Point(Width - 2, bottomy + 10));
            dc.DrawLine(gray, new Point(Width - 7, bottomy + 13), new Point(Width - 2, bottomy + 10));

            if (HistogramMode == HistMode.ModeWindow)
            {

                // Inverted window: output sits low outside the window and high between its edges.
                // The other branch is the reverse.
                if (IsInverted)
                {
                    dc.DrawLine(normal, new Point(LeftMargin, bottomy), new Point(LeftMargin + okno_first * actual_width, bottomy));
                    dc.DrawLine(normal, new Point(LeftMargin + okno_second * actual_width, bottomy), new Point(Width, bottomy));
                    dc.DrawLine(normal, new Point(LeftMargin + okno_first * actual_width, TopMargin), new Point(LeftMargin + okno_second * actual_width, TopMargin));
                }
                else
                {
                    dc.DrawLine(normal, new Point(LeftMargin + okno_first * actual_width, bottomy), new Point(LeftMargin + okno_second * actual_width, bottomy));
                    dc.DrawLine(normal, new Point(LeftMargin, TopMargin), new Point(LeftMargin + okno_first * actual_width, TopMargin));
                    dc.DrawLine(normal, new Point(LeftMargin + okno_second * actual_width, TopMargin), new Point(Width, TopMargin));
                }

                //histerneze
                dc.DrawRectangle(trimmed, normal, new Rect(new Point(LeftMargin + okno_first * actual_width, bottomy), new Point(LeftMargin + okno_first * actual_width + histereze, TopMargin)));
                // Each band is the filled rectangle just drawn. The first reaches histereze to the
                // right of okno_first, and the second histereze to the left of okno_second, so
                // both stay inside the window. Each band edge gets an arrow opposite to its
                // partner.
                DrawArrow(dc, normal, new Point(LeftMargin + okno_first * actual_width, arrow_y), !IsInverted);
                DrawArrow(dc, normal, new Point(LeftMargin + okno_first * actual_width + histereze, arrow_y), IsInverted);

                // Rect normalises its two corners, so giving the smaller X second still yields a
                // positive-size rectangle.
                dc.DrawRectangle(trimmed, normal, new Rect(new Point(LeftMargin + okno_second * actual_width, bottomy), new Point(LeftMargin + okno_second * actual_width - histereze, TopMargin)));
                DrawArrow(dc, normal, new Point(LeftMargin + okno_second * actual_width, arrow_y), !IsInverted);
                DrawArrow(dc, normal, new Point(LeftMargin + okno_second * actual_width - histereze, arrow_y), IsInverted);

                // Width captions are set 10 pixels inside each band, half its 20-pixel width, so
                // they centre over the bands; the low and high ticks mark the outer window edges.
                DrawTopMark(dc, Properties.Resources.width_s, LeftMargin + okno_first * actual_width + 10);
                DrawTopMark(dc, Properties.Resources.width_s, LeftMargin + okno_second * actual_width - 10);
                DrawBottomMark(dc, Properties.Resources.low_s, LeftMargin + okno_first * actual_width);
                DrawBottomMark(dc, Properties.Resources.hight_s, LeftMargin + okno_second * actual_width);
            }
            // Trim modes first paint the whole range from okno_first to okno_second with dashed
            // outlines and tint a 20-pixel zone at each end. This must come before the level
            // blocks below, which draw over it.
            if (HistogramMode == HistMode.ModeHighValueTrim || HistogramMode == HistMode.ModeLowValueTrim)
            {
                dc.DrawRectangle(new SolidColorBrush(Colors.WhiteSmoke), trimmer,
                    new Rect(new Point(LeftMargin + okno_first * actual_width, bottomy), new Point(LeftMargin + okno_second * actual_width, TopMargin)));
                dc.DrawRectangle(whited, trimmer,
                    new Rect(new Point(LeftMargin + okno_first * actual_width, bottomy), new Point(LeftMargin + okno_first * actual_width + histereze, TopMargin)));
                dc.DrawRectangle(whited, trimmer,
                    new Rect(new Point(LeftMargin + okno_second * actual_width - histereze, bottomy), new Point(LeftMargin + okno_second * actual_width, TopMargin)));
            }

            // Low-value modes switch level at the middle of the plot. When not inverted, the
            // output is at the top (closed) left of the switch point and at the bottom to its
            // right.
            if (HistogramMode == HistMode.ModeLowValueEE || HistogramMode == HistMode.ModeLowValueTrim)
            {
                if (!IsInverted)
                {
                    dc.DrawLine(normal, new Point(LeftMargin, TopMargin), new Point(LeftMargin + 0.5 * actual_width, TopMargin));
                    dc.DrawLine(normal, new Point(LeftMargin + 0.5 * actual_width, bottomy), new Point(Width, bottomy));
                }
                else
                {
                    dc.DrawLine(normal, new Point(LeftMargin, bottomy), new Point(LeftMargin + 0.5 * actual_width, bottomy));
                    dc.DrawLine(normal, new Point(LeftMargin + 0.5 * actual_width, TopMargin), new Point(Width, TopMargin));
                }
                // The band spans ±10 pixels around the middle, matching histereze; for a 300-wide
                // plot that is x 220 to 240.
                dc.DrawRectangle(trimmed, normal, new Rect(new Point(LeftMargin + 0.5 * actual_width - 10, bottomy), new Point(LeftMargin + 0.5 * actual_width + 10, TopMargin)));
                DrawArrow(dc, normal, new Point(LeftMargin + 0.5 * actual_width - 10, arrow_y), !IsInverted);
                DrawArrow(dc, normal, new Point(LeftMargin + 0.5 * actual_width + 10, arrow_y), IsInverted);
                DrawTopMark(dc, Properties.Resources.width_s, LeftMargin + 0.5 * actual_width);

                // The EE variant marks only a value tick at the band's left edge; the trim variant
                // shows the movable range instead.
                if (HistogramMode == HistMode.ModeLowValueEE)
                    DrawBottomMark(dc, Properties.Resources.value, LeftMargin + 0.5 * actual_width - 10);
                else
                {
                    // Low trim range runs from okno_first to okno_second minus histereze, tracking
                    // the band's left edge. In the example that is x 170 to 270, with the dot at
                    // 220.
                    DrawTrimMove(dc, LeftMargin + okno_first * actual_width, LeftMargin + okno_second * actual_width - histereze, LeftMargin + 0.5 * actual_width - 10);
                    //šipečky u dutinek
                    DrawArrowsHist(dc, trimmer, LeftMargin + okno_first * actual_width, arrow_y, !IsInverted);
                    // Dashed arrows on both end zones repeat the band's arrow directions at its
                    // two extreme positions.
                    DrawArrowsHist(dc, trimmer, LeftMargin + okno_second * actual_width - histereze, arrow_y, !IsInverted);
                }
            }

            // High-value modes mirror the low ones. The level pattern and arrow directions are
            // swapped, and the value tick goes on the band's right edge.
            if (HistogramMode == HistMode.ModeHighValueEE || HistogramMode == HistMode.ModeHighValueTrim)
            {
                if (IsInverted)
                {
                    dc.DrawLine(normal, new Point(LeftMargin, TopMargin), new Point(LeftMargin + 0.5 * actual_width, TopMargin));
                    dc.DrawLine(normal, new Point(LeftMargin + 0.5 * actual_width, bottomy), new Point(Width, bottomy));
                }
                else
                {
                    dc.DrawLine(normal, new Point(LeftMargin, bottomy), new Point(LeftMargin + 0.5 * actual_width, bottomy));
                    dc.DrawLine(normal, new Point(LeftMargin + 0.5 * actual_width, TopMargin), new Point(Width, TopMargin));
                }
                dc.DrawRectangle(trimmed, normal, new Rect(new Point(LeftMargin + 0.5 * actual_width - 10, bottomy), new Point(LeftMargin + 0.5 * actual_width + 10, TopMargin)));
                DrawArrow(dc, normal, new Point(LeftMargin + 0.5 * actual_width - 10, arrow_y), IsInverted);
                DrawArrow(dc, normal, new Point(LeftMargin + 0.5 * actual_width + 10, arrow_y), !IsInverted);
                DrawTopMark(dc, Properties.Resources.width_s, LeftMargin + 0.5 * actual_width);
                if (HistogramMode == HistMode.ModeHighValueEE)
                    DrawBottomMark(dc, Properties.Resources.value, LeftMargin + 0.5 * actual_width + 10);                
                else
                {
                    // This range is shifted right by histereze to track the band's right edge: x
                    // 190 to 290 in the example, with the dot at 240.
                    DrawTrimMove(dc, LeftMargin + okno_first * actual_width + histereze, LeftMargin + okno_second * actual_width, LeftMargin + 0.5 * actual_width + 10);
                    //šipečky u dutinek
                    DrawArrowsHist(dc, trimmer, LeftMargin + okno_first * actual_width, arrow_y, IsInverted);
                    DrawArrowsHist(dc, trimmer, LeftMargin + okno_second * actual_width - histereze, arrow_y, IsInverted);
                }
            }

            // Level captions are centred in the left margin on the two level lines.
            DrawTextCenterCenter(dc, CreateText(Properties.Resources.closed), new Point(LeftMargin / 2, TopMargin));
            DrawTextCenterCenter(dc, CreateText(Properties.Resources.opened), new Point(LeftMargin / 2, bottomy));


            base.OnRender(dc);
        }

        /// <summary>
        /// Draws the trim range as a blue double-headed arrow, a dot at the band's drawn position
        /// and a bold caption above the dot, plus min and max ticks under the axis.
        /// </summary>
        private void DrawTrimMove(DrawingContext dc, double min, double max, double center)
        {
            DrawBottomMark(dc, Properties.Resources.min_s, min);
            DrawBottomMark(dc, Properties.Resources.max_s, max);

            // Reuses okno_first as a vertical fraction of the plot height; for Height 150 the
            // arrow sits at y 55.
            double arrows_y = (Height - TopMargin - BottomMargin) * okno_first + TopMargin;
            Pen pen = new Pen(Brushes.Blue, 2);

            dc.DrawLine(pen, new Point(min, arrows_y), new Point(max, arrows_y));
            dc.DrawLine(pen, new Point(min, arrows_y), new Point(min + 6, arrows_y + 4));
            dc.DrawLine(pen, new Point(min, arrows_y), new Point(min + 6, arrows_y - 4));

            dc.DrawLine(pen, new Point(max, arrows_y), new Point(max - 6, arrows_y + 4));
            dc.DrawLine(pen, new Point(max, arrows_y), new Point(max - 6, arrows_y - 4));

            dc.DrawEllipse(Brushes.Blue, new Pen(Brushes.Blue, 0), new Point(center, arrows_y), 4, 4);
            //text nad dutinkou
            FormattedText text = new FormattedText(Properties.Resources.trimmer, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(new FontFamily("sans-serif"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 12.0, Brushes.Blue);
            dc.DrawText(text, new Point(center - text.Width / 2, arrows_y - text.Height - 4));
        }

        /// <summary>
        /// Draws opposite arrows at x and x + histereze, the two edges of a 20-pixel zone. FirstUp
        /// sets the direction of the left arrow.
        /// </summary>
        private void DrawArrowsHist(DrawingContext dc, Pen normal, double x, double arrow_y, bool FirstUp)
        {
            DrawArrow(dc, normal, new Point(x, arrow_y), FirstUp);
            DrawArrow(dc, normal, new Point(x + histereze, arrow_y), !FirstUp);
        }

        /// <summary>
        /// The caption's top lands at y 12, just inside the frame and above the top level at y 25.
        /// </summary>
        private void DrawTopMark(DrawingContext dc, string text, double pos)
        {
            DrawTextCenterBottom(dc, CreateText(text), new Point(pos, 10));
        }

        private void DrawArrow(DrawingContext dc, Pen pen, Point center, bool isUp)
        {
            if (isUp == false)
            {
                dc.DrawLine(pen, new Point(center.X - 5, center.Y - 5), new Point(center.X, center.Y + 5));
                dc.DrawLine(pen, new Point(center.X + 5, center.Y - 5), new Point(center.X, center.Y + 5));
            }
            else
            {
                dc.DrawLine(pen, new Point(center.X + 5, center.Y + 5), new Point(center.X, center.Y - 5));
                dc.DrawLine(pen, new Point(center.X - 5, center.Y + 5), new Point(center.X, center.Y - 5));
            }
        }

        /// <summary>
        /// Red tick from 4 to 10 pixels below bottomy, with its caption top 2 pixels under FontSize
        /// below bottomy.
        /// </summary>
        private void DrawBottomMark(DrawingContext dc, string text, double pos)
        {
            Pen pen = new Pen(Brushes.Red, 1.5);
            dc.DrawLine(pen, new Point(pos, Height - BottomMargin + 4), new Point(pos, Height - BottomMargin + 10));
            DrawTextCenterBottom(dc, CreateText(text), new Point(pos, Height - BottomMargin + FontSize));
        }

        private FormattedText CreateText(string text)
        {
            return new FormattedText(text, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, new Typeface(FontFace), FontSize, Brushes.Black);
        }

        private void DrawTextCenterBottom(DrawingContext dc, FormattedText text, Point loc)
        {
            dc.DrawText(text, new Point(loc.X - text.Width / 2, loc.Y + 2));
        }


        /// <summary>
        /// Centres text both ways on loc, so the level captions line up with the level lines.
        /// </summary>
        private void DrawTextCenterCenter(DrawingContext dc, FormattedText text, Point loc)
        {
            dc.DrawText(text, new Point(loc.X - text.Width / 2, loc.Y - text.Height / 2));
        }
    }
}
