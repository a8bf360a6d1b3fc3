/*
 * Draws a fixed hysteresis diagram in OnRender without child elements: a high level at the top
 * margin, a low level above the bottom margin, and two vertical transitions HistWidth either side
 * of the centre, each marked by a direction arrow. IsInverted mirrors which side is high and flips
 * the arrows. IsPotentiometer adds dashed blue extensions, a second pair of transitions
 * PotWidthSub in from each edge, and different captions. Both setters call InvalidateVisual, so a
 * change redraws at once.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Threading;

namespace Controls
{
    /// <summary>
    /// Interakční logika pro HisterGraph.xaml
    /// </summary>
    public partial class HisterGraph : Canvas
    {
        /// <summary>
        /// Half the gap between the two solid transition lines: for Width 200 they sit at x 75 and
        /// 125.
        /// </summary>
        private const int HistWidth = 25;
        /// <summary>
        /// Inset of the dashed potentiometer transitions from each edge. With Width 200 they sit at
        /// x 35 and 165, so Width must exceed 120 for them to stay outside the solid ones.
        /// </summary>
        private const int PotWidthSub = 35;
        private const int TopMargin = 5;
        private const int BottomMargin = 10;
        private const double FontSize = 11; //pt
        private const string FontFace = "Arial";

        private bool _isInverted;
        public bool IsInverted
        {
            get { return _isInverted; }
            set { _isInverted = value; InvalidateVisual();}
        }

        private bool _isPotentiometer;
        public bool IsPotentiometer
        {
            get { return _isPotentiometer;}
            set { _isPotentiometer = value; InvalidateVisual();}
        }

        public HisterGraph()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Draws a V from two lines offset 5 pixels from the point. With isUp the tip is at Y−5,
        /// which points up because the WPF Y axis grows downward.
        /// </summary>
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

        protected override void OnRender(DrawingContext dc)
        {
            // Pens and every position are rebuilt on each render from the Width and Height
            // properties, not from the laid-out size, so the control needs explicit sizes.
            Pen normal = new Pen(Brushes.Black, 2);
            Pen potent = new Pen(Brushes.Blue, 2);
            potent.DashStyle = DashStyles.Dash;

            // Both margins are subtracted, so with Height 100 the low level is at y 85, leaving
            // room below it for the captions.
            double bottomy = Height - TopMargin - BottomMargin;


            // Inverted: the high level runs from the left edge to the right transition and the low
            // level from the left transition to the right edge. This is the mirror of the normal
            // branch.
            if( IsInverted ) //invertována
            {
                //skok normálně
                dc.DrawLine( normal, new Point(0, TopMargin), new Point(Width/2 + HistWidth, TopMargin ));
                dc.DrawLine( normal, new Point(Width/2-HistWidth, bottomy), new Point(Width, bottomy) );


                if(IsPotentiometer)
                {
                    dc.DrawLine(potent, new Point(Width - PotWidthSub, TopMargin), new Point(Width/2 + HistWidth, TopMargin ));
                    dc.DrawLine(potent, new Point(Width/2-HistWidth, bottomy), new Point(PotWidthSub, bottomy) );
                }

            }
            else
            {
                dc.DrawLine( normal, new Point(Width/2-HistWidth, TopMargin), new Point(Width, TopMargin ));
                dc.DrawLine( normal, new Point(0, bottomy), new Point(Width/2 + HistWidth, bottomy) );

                if(IsPotentiometer)
                {
                    dc.DrawLine(potent, new Point(Width/2 - HistWidth, TopMargin), new Point(PotWidthSub, TopMargin) );
                    dc.DrawLine(potent, new Point(Width - PotWidthSub, bottomy), new Point(Width/2 + HistWidth, bottomy) );
                }

            }

            //svislé čáry
            dc.DrawLine( normal, new Point(Width/2 + HistWidth, TopMargin), new Point(Width/2 + HistWidth, bottomy)); //doprava
            dc.DrawLine( normal, new Point(Width/2 - HistWidth, TopMargin), new Point(Width/2 - HistWidth, bottomy)); //doleva


            //vykresli dutinku pro skok normálně
            DrawArrow(dc, normal, new Point(Width/2 - HistWidth, Height/2), IsInverted);
            // Arrows sit at Height/2 on each transition. The right one always points opposite to
            // the left, showing the direction in which each transition is crossed.
            DrawArrow(dc, normal, new Point(Width/2 + HistWidth, Height/2), !IsInverted);

            //dutinka pro signalizaci v potenciometrech
            if( IsPotentiometer)
            {
                dc.DrawLine( potent, new Point(Width - PotWidthSub, TopMargin), new Point(Width - PotWidthSub, bottomy)); //doprava
                dc.DrawLine( potent, new Point(PotWidthSub, TopMargin), new Point(PotWidthSub, bottomy));             //doleva
                DrawArrow(dc, potent, new Point(PotWidthSub, Height/2), IsInverted);
                DrawArrow(dc, potent, new Point(Width - PotWidthSub, Height/2), !IsInverted);
            }

            //texty
            if( IsPotentiometer)
            {
                // Potentiometer captions go under the two dashed transitions and the centre;
                // otherwise only the two solid transitions are labelled.
                FormattedText low = CreateText(Properties.Resources.min_s);
                FormattedText high = CreateText(Properties.Resources.max_s);
                FormattedText width = CreateText(Properties.Resources.width_s);
                DrawText(dc, low, new Point(PotWidthSub, bottomy));
                DrawText(dc, width, new Point(Width/2, bottomy));
                DrawText(dc, high, new Point(Width - PotWidthSub, bottomy));
            }
            else
            {
                FormattedText low = CreateText(Properties.Resources.low_s);
                FormattedText high = CreateText(Properties.Resources.hight_s);
                DrawText(dc, low, new Point(Width/2 - HistWidth, bottomy));
                DrawText(dc, high, new Point(Width/2 + HistWidth, bottomy));
            }

            base.OnRender( dc );
        }

        private FormattedText CreateText( string text )
        {
            return new FormattedText( text, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, new Typeface(FontFace), FontSize, Brushes.Black );
        }

        
        private void DrawText(DrawingContext dc, FormattedText text, Point loc)
        {
            // Centres the text horizontally on loc and places its top 2 pixels below loc.Y, so
            // captions hang under the low level.
            dc.DrawText(text, new Point(loc.X - text.Width/2, loc.Y + 2));
        }

    }
}
