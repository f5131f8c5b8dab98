/*
 * Implements a floating tone-curve editor panel. It draws a grid, a histogram, the LUT curve with
 * gradient strips, draggable black/white input and output level markers, anchor-point squares and
 * a crosshair readout on the graphArea canvas. Dependency-property callbacks and size changes
 * trigger the redraws, and most drawing methods read the PCUViewModel from DataContext and hide
 * their elements when the custom curve is off or unusable. User edits flow back two ways. Level
 * changes are written straight into LUTData. Anchor adds, moves and deletes are queued as requests
 * on AnchorPointChangeRequestMgr rather than edited in place. The handlers share isDragging,
 * modifyingIndex, modifyingValue and the view model's ActiveAnchorIndex, and ToneCurveValueChanged
 * is raised after level, anchor-add and gamma edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PictureControlUtility2.View.CustomControl;
using pcu;

namespace PictureControlUtility2.View
{
    /// <summary>
    /// ToneControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ToneControl : FloatingWindow
    {
        /// <summary>
        /// Draggable output-level marker for the vertical axis. It draws an arrow, a numeric label
        /// and an outlined rectangle that spans from the level toward the top or bottom of the
        /// graph, depending on VPosition.
        /// </summary>
        private class VLevelLabel : Canvas
        {
            /// <summary>
            /// Chooses which side of the level the rectangle covers: Top spans from the level up to
            /// the graph top, Bottom spans from the level down to the graph bottom.
            /// </summary>
            public enum Position
            {
                Top,
                Bottom,
            }

            #region 定数
            /// <summary>
            /// Half the arrow's 10 px height, so subtracting it puts the arrow tip at (25, 5)
            /// exactly on the level line.
            /// </summary>
            private const int offset = 5;
            #endregion 定数

            #region フィールド
            /// <summary>
            /// Arrow shape; its points are set in the constructor, and it is one of the three drag
            /// handles.
            /// </summary>
            private Polygon polygon = new Polygon();
            private Label text = new Label();
            private Rectangle rect = new Rectangle();
            /// <summary>
            /// The alpha is zero but the brush is not null, so the rectangle stays hit-testable and
            /// can be grabbed for dragging while only its outline shows.
            /// </summary>
            private Brush rectFillBrush = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
            /// <summary>
            /// Semi-transparent white outline (alpha 200) that marks the clipped band.
            /// </summary>
            private Brush rectStrokeBrush = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255));
            #endregion フィールド

            #region イベント
            /// <summary>
            /// Raised only when the clamped value actually changes, not on every assignment.
            /// </summary>
            public event EventHandler ValueChanged;
            #endregion イベント

            #region プロパティ
            // YValueは割合で表現する
            private double _yvalue = -1;
            /// <summary>
            /// The value is a 0–1 fraction of the graph height, where 1 is the top. The initial -1
            /// makes the first in-range assignment always count as a change.
            /// </summary>
            public double YValue
            {
                get => _yvalue;
                set
                {
                    // The -1 is overwritten by one of the three branches below, so it never
                    // reaches the field.
                    var val = -1d;

                    // Clamps to [MinVal, MaxVal]. For example, with MaxVal 1.0 an assignment of
                    // 1.2 stores 1.0. MaxVal is tested first, so if MinVal > MaxVal the result is
                    // MaxVal.
                    if (value > MaxVal)
                        val = MaxVal;
                    else if (value < MinVal)
                        val = MinVal;
                    else
                        val = value;

                    // Exact double comparison, so a drag that ends up clamped to the same bound
                    // does not re-raise ValueChanged.
                    if (val != _yvalue)
                    {
                        _yvalue = val;
                        // Subscribers can assign YValue again from inside this call, for example
                        // ToneControl.InOutLevelChanged pushing the marker back, which re-enters
                        // this setter before Draw below runs.
                        ValueChanged?.Invoke(this, EventArgs.Empty);
                    }

                    // Redraws even when the value did not change, so a caller can force a repaint
                    // by assigning the current value.
                    Draw();
                }
            }
            /// <summary>
            /// Copied from graphArea.Margin by DrawBWLabel before each draw. It shifts the marker
            /// out of the inner plot area and scales drag distances.
            /// </summary>
            public Thickness GraphAreaMargin { get; set; }
            public double MaxVal { get; set; }
            public double MinVal { get; set; }
            public Position VPosition { get; set; }
            #endregion プロパティ

            #region イベントハンドラ
            /// <summary>
            /// True between a mouse-down on one of the handles and the next mouse-up.
            /// </summary>
            private bool dragging = false;
            /// <summary>
            /// Pointer position at mouse-down, in this label's own coordinates, used as the
            /// reference point for drag deltas.
            /// </summary>
            private Point clickV = new Point();
            #endregion

            #region コンストラクタ
            public VLevelLabel()
            {
                // An arrow 25 px wide and 10 px tall pointing right, with its tip at (25, 5).
                var points = new List<Point>
                {
                    new Point(0, 0),
                    new Point(20, 0),
                    new Point(25, 5),
                    new Point(20, 10),
                    new Point(0, 10)
                };

                polygon.Points = new PointCollection(points);
                polygon.Stroke = Brushes.Black;
                polygon.Fill = Brushes.White;
                Children.Add(polygon);

                text.FontSize = 8;
                text.Foreground = Brushes.Black;
                // Lifts the text by offset so it sits vertically centred on the arrow.
                Canvas.SetTop(text, -offset);
                Children.Add(text);

                // オブジェクトのドラッグをサポート
                text.MouseDown += VLevelLabel_MouseDown;
                // The handles are the text, the arrow and the rectangle. Move and up are also
                // hooked on the label itself so they keep arriving after the mouse is captured.
                polygon.MouseDown += VLevelLabel_MouseDown;
                MouseMove += VLevelLabel_MouseMove;
                MouseUp += VLevelLabel_MouseUp;

                rect.MouseDown += VLevelLabel_MouseDown;
                rect.MouseMove += VLevelLabel_MouseMove;
                rect.MouseUp += VLevelLabel_MouseUp;

                // マウスオーバー時にカーソルを変更
                text.Cursor = Cursors.SizeNS;
                polygon.Cursor = Cursors.SizeNS;
                rect.Cursor = Cursors.SizeNS;
                // A vertical resize cursor over every part signals that this marker moves only up
                // and down.
                Cursor = Cursors.SizeNS;

                // The rectangle is added last, so among the label's children it draws above the
                // arrow and text.
                rect.Fill = rectFillBrush;
                rect.Stroke = rectStrokeBrush;
                Children.Add(rect);
            }
            #endregion コンストラクタ

            /// <summary>
            /// Ends the drag and releases the capture taken in mouse-down. Marking the event
            /// handled keeps the graph canvas from treating it as its own mouse-up.
            /// </summary>
            private void VLevelLabel_MouseUp(object sender, MouseButtonEventArgs e)
            {
                e.Handled = true;
                dragging = false;
                ReleaseMouseCapture();
            }
            /// <summary>
            /// Capturing the mouse to the whole label keeps move events coming even when the
            /// pointer leaves the small arrow. Handling the event stops the graph canvas from
            /// adding an anchor point under the marker.
            /// </summary>
            private void VLevelLabel_MouseDown(object sender, MouseButtonEventArgs e)
            {
                e.Handled = true;
                dragging = true;
                e.MouseDevice.Capture(this);
                clickV = e.GetPosition(this);
            }
            /// <summary>
            /// Handled even when not dragging, so the canvas crosshair handler does not also
            /// receive these moves.
            /// </summary>
            private void VLevelLabel_MouseMove(object sender, MouseEventArgs e)
            {
                e.Handled = true;

                if (dragging)
                {
                    var parent = Parent as Canvas;
                    // The divisor is the parent's height plus its top and bottom margins.
                    var height = parent.ActualHeight + GraphAreaMargin.Top + GraphAreaMargin.Bottom;

                    // 現在のマウス位置から移動距離を取得
                    var mousePos = e.GetPosition(this);
                    // Upward movement is positive, because screen Y grows downward while the level
                    // grows upward.
                    var mouseMove = clickV.Y - mousePos.Y;
                    // The distance is measured relative to the label, which moves as the value
                    // changes, so each event applies only the gap still left between pointer and
                    // grab point. For example, with a divisor of 200, a pointer 20 px above the
                    // grab point adds 0.1.
                    var mouserMoveRate = mouseMove / height;

                    // Goes through the setter, so the result is clamped and ValueChanged fires.
                    YValue += mouserMoveRate;
                }
            }


            /// <summary>
            /// Lays out the marker from YValue and the parent canvas size. It is called from the
            /// YValue setter and from ToneControl.DrawBWLabel.
            /// </summary>
            public void Draw()
            {
                // ラベルが描画エリア乗っていなければ表示を消す
                if (Parent.GetType() != typeof(Canvas)) return;

                // A value outside 0–1 hides the marker, which overrides the Visible state that
                // DrawBWLabel sets just before calling Draw.
                if (YValue < 0 || YValue > 1)
                    Visibility = Visibility.Hidden;
                else
                    Visibility = Visibility.Visible;

                var parent = Parent as Canvas;
                // Shows the level on a 0–255 scale. For example, 0.75 × 255 = 191.25 gives "191".
                text.Content = Math.Round(YValue * 255).ToString();
                // The rectangle is as wide as the graph, so the band runs across the whole plot.
                rect.Width = parent.ActualWidth;
                Canvas.SetLeft(rect, GraphAreaMargin.Left);

                if (VPosition == Position.Top)
                {
                    // The top band covers the part of the height above the level, plus 1 px. Its
                    // top edge is placed so that its bottom edge meets the arrow tip. For example,
                    // with height 200 and YValue 0.75 it is 51 px tall.
                    rect.Height = parent.ActualHeight * (1.0 - YValue) + 1;
                    Canvas.SetTop(rect, -GraphAreaMargin.Top + offset - rect.Height);
                }
                else
                {
                    // The bottom band covers the part of the height below the level, plus 1 px,
                    // and starts at the arrow tip.
                    rect.Height = parent.ActualHeight * YValue + 1;
                    Canvas.SetTop(rect, -GraphAreaMargin.Top + offset);
                }

                Canvas.SetLeft(this, -GraphAreaMargin.Left);
                // Puts the arrow tip at height × (1 − YValue) from the top of the plot. For
                // example, with height 200, margin 0 and YValue 0.75 the label top is 45 and the
                // tip is at 50.
                Canvas.SetTop(this, -GraphAreaMargin.Top + parent.ActualHeight * (1.0 - YValue) - offset);
            }
        }

        /// <summary>
        /// Draggable input-level marker for the horizontal axis. Its subclasses supply the polygon
        /// shape and the side (HPosition) that the shaded band covers.
        /// </summary>
        private class HLevelLabel : Canvas
        {
            /// <summary>
            /// Left shades from the left edge of the graph to the level; Right shades from the
            /// level to the right edge.
            /// </summary>
            public enum Position
            {
                Left,
                Right,
            }

            #region 定数
            /// <summary>
            /// Protected because the subclasses build their 20 × 20 polygons from it, and the point
            /// x = offset in those polygons is the spot placed on the level.
            /// </summary>
            protected const int offset = 10;
            #endregion 定数

            #region フィールド
            /// <summary>
            /// The value is a 0–1 fraction of the graph width. The starting -1 makes the first
            /// in-range assignment raise ValueChanged.
            /// </summary>
            private double _xvalue = -1;
            private Rectangle rect = new Rectangle();
            private Label text = new Label();
            /// <summary>
            /// Protected because only the subclasses set its points.
            /// </summary>
            protected Polygon polygon = new Polygon();
            private Brush rectFillBrush = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
            private Brush rectStrokeBrush = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255));
            #endregion フィールド

            #region イベント
            /// <summary>
            /// Raised only when the clamped value actually changes.
            /// </summary>
            public event EventHandler ValueChanged;
            #endregion イベント

            #region プロパティ
            /// <summary>
            /// Clamps to [MinVal, MaxVal], raises ValueChanged only on a real change, and redraws
            /// in every case, the same way as VLevelLabel.YValue.
            /// </summary>
            public double XValue
            {
                get => _xvalue;
                set
                {
                    var val = -1d;

                    // MaxVal is checked first. For example, with [0, 252/255] an assignment of
                    // 0.99 stores 252/255 ≈ 0.988.
                    if (value > MaxVal)
                        val = MaxVal;
                    else if (value < MinVal)
                        val = MinVal;
                    else
                        val = value;

                    if (val != _xvalue)
                    {
                        _xvalue = val;
                        // Handlers may reassign XValue here, which re-enters this setter before
                        // the Draw below.
                        ValueChanged?.Invoke(this, EventArgs.Empty);
                    }

                    Draw();
                }
            }
            public Position HPosition { get; set; }
            public Thickness GraphAreaMargin { get; set; }
            public double MaxVal { get; set; }
            public double MinVal { get; set; }
            #endregion プロパティ


            #region イベントハンドラ
            private bool dragging = false;
            private Point clickV = new Point();
            #endregion

            #region コンストラクタ
            /// <summary>
            /// Sets up the styling and drag wiring shared by both sides; the subclass constructors
            /// then supply the shape and HPosition.
            /// </summary>
            public HLevelLabel()
            {

                polygon.Stroke = Brushes.Black;
                polygon.Fill = Brushes.White;
                polygon.StrokeThickness = 1;
                Children.Add(polygon);

                text.Foreground = Brushes.Black;
                text.FontSize = 8;
                Children.Add(text);
                // Puts the number below the pointer part of the polygon.
                Canvas.SetTop(text, 5);

                // オブジェクトのドラッグをサポート
                text.MouseDown += HLevelLabel_MouseDown;
                // The text, polygon and rectangle all start a drag. Move and up also listen on the
                // label itself so they keep working under mouse capture.
                polygon.MouseDown += HLevelLabel_MouseDown;
                MouseMove += HLevelLabel_MouseMove;
                MouseUp += HLevelLabel_MouseUp;

                rect.MouseDown += HLevelLabel_MouseDown;
                rect.MouseMove += HLevelLabel_MouseMove;
                rect.MouseUp += HLevelLabel_MouseUp;

                // マウスオーバー時にカーソルを変更
                text.Cursor = Cursors.SizeWE;
                polygon.Cursor = Cursors.SizeWE;
                rect.Cursor = Cursors.SizeWE;
                // A horizontal resize cursor everywhere signals that this marker moves only left
                // and right.
                Cursor = Cursors.SizeWE;

                rect.Fill = rectFillBrush;
                rect.Stroke = rectStrokeBrush;
                Children.Add(rect);
            }
            #endregion コンストラクタ

            /// <summary>
            /// Ends the drag, releases capture and keeps the canvas from handling the same
            /// mouse-up.
            /// </summary>
            private void HLevelLabel_MouseUp(object sender, MouseButtonEventArgs e)
            {
                e.Handled = true;
                dragging = false;
                ReleaseMouseCapture();
            }
            /// <summary>
            /// Captures the mouse to the whole label and records the grab point in label
            /// coordinates. Handling the event prevents the canvas from adding an anchor here.
            /// </summary>
            private void HLevelLabel_MouseDown(object sender, MouseButtonEventArgs e)
            {
                e.Handled = true;
                dragging = true;
                e.MouseDevice.Capture(this);
                clickV = e.GetPosition(this);
            }
            /// <summary>
            /// Handled even when idle, so the canvas crosshair does not also react.
            /// </summary>
            private void HLevelLabel_MouseMove(object sender, MouseEventArgs e)
            {
                e.Handled = true;

                if (dragging)
                {
                    var parent = Parent as Canvas;
                    // The divisor is the parent's width with the left and right margins
                    // subtracted.
                    var width = parent.ActualWidth - GraphAreaMargin.Left - GraphAreaMargin.Right;

                    // 現在のマウス位置から移動距離を取得
                    var mousePos = e.GetPosition(this);
                    // Rightward movement is positive, matching the level growing to the right.
                    var mouseMove = mousePos.X - clickV.X;
                    // Because the label follows the value, each event adds only the remaining gap.
                    // For example, a width of 200 and a pointer 20 px right of the grab point adds
                    // 0.1.
                    var mouserMoveRate = mouseMove / width;

                    XValue += mouserMoveRate;
                }
            }

            /// <summary>
            /// Places the marker below the graph at the input level and sizes the vertical band
            /// above it. It is called from the XValue setter and from ToneControl.DrawBWLabel.
            /// </summary>
            public void Draw()
            {
                // ラベルが描画エリア乗っていなければ表示を消す
                if (Parent.GetType() != typeof(Canvas)) return;

                // A value outside 0–1 hides the marker, which overrides the visibility DrawBWLabel
                // just set.
                if (XValue < 0 || XValue > 1)
                    Visibility = Visibility.Hidden;
                else
                    Visibility = Visibility.Visible;
                
                var parent = Parent as Canvas;

                // Shows the level on a 0–255 scale. For example, 0.25 gives 63.75, which rounds to
                // 64.
                text.Content = Math.Round(255.0 * XValue).ToString();
                rect.Height = parent.ActualHeight;
                // The band is as tall as the graph and drawn upward from the label, which itself
                // sits at the graph's bottom edge.
                Canvas.SetTop(rect, -rect.Height);

                if (HPosition == Position.Left)
                {
                    // Left band: it spans from the graph's left edge to the level, plus 1 px. For
                    // example, width 200 and XValue 0.25 give 51 px, ending at the polygon's x =
                    // offset point.
                    rect.Width = parent.ActualWidth * XValue + 1;
                    Canvas.SetLeft(rect, offset - rect.Width);
                }
                else
                {
                    // Right band: it spans from the level to the graph's right edge, plus 1 px,
                    // starting at the polygon's x = offset point.
                    rect.Width = parent.ActualWidth * (1.0 - XValue) + 1;
                    Canvas.SetLeft(rect, offset);
                }

                Canvas.SetTop(this, parent.ActualHeight);
                // Shifts left by offset so the polygon's x = offset point lands on width × XValue.
                // For example, width 200 and XValue 0.25 put the label at 40 and the point at 50.
                Canvas.SetLeft(this, parent.ActualWidth * XValue - offset);
            }

        }


        /// <summary>
        /// Black-input marker. Its shape points up at (offset, 0), and it shades to the left.
        /// </summary>
        private class HLevelLabelL : HLevelLabel
        {
            public HLevelLabelL()
                : base()
            {
                // A 20 × 20 shape whose top point is at (offset, 0), so that point lines up with
                // the level.
                var points = new List<Point>
                {
                    new Point(offset, 0),
                    new Point(offset, offset),
                    new Point(2 * offset, offset),
                    new Point(2 * offset, 2 * offset),
                    new Point(0, 2 * offset),
                    new Point(0, offset)
                };

                polygon.Points = new PointCollection(points);
                HPosition = Position.Left;
            }
        }
        /// <summary>
        /// White-input marker. It is the mirror shape of the black-input marker, and it shades to
        /// the right.
        /// </summary>
        private class HLevelLabelR : HLevelLabel
        {
            public HLevelLabelR()
                : base()
            {
                var points = new List<Point>
                {
                    new Point(offset, 0),
                    new Point(2 * offset, offset),
                    new Point(2 * offset, 2 * offset),
                    new Point(0, 2 * offset),
                    new Point(0, offset),
                    new Point(offset, offset)
                };

                polygon.Points = new PointCollection(points);
                HPosition = Position.Right;
            }
        }

        #region 定数
        /// <summary>
        /// Draw order of the canvas elements. The histogram is lowest, then the frame and baseline,
        /// the level bands, the pointer mark and the curve. Anchor squares are on top so they can
        /// be clicked.
        /// </summary>
        const int zIndex_Histogram = 100;
        const int zIndex_BaseLine = 101;
        const int zIndex_CustomCurve = 1001;
        const int zIndex_MarkOnPoint = 1000;
        const int zIndex_bwVArea = 900;
        const int zIndex_bwHArea = 901;
        const int zIndex_AnchorPoint = 1002;
        #endregion 定数

        #region フィールド
        /// <summary>
        /// Backing delegate for ToneCurveValueChanged. It is invoked directly by the level,
        /// anchor-add, gamma-slider and gamma-text handlers.
        /// </summary>
        private EventHandler onChanged;
        /// <summary>
        /// Graph border, created on the first DrawGraphBase call and resized on later calls.
        /// </summary>
        private Rectangle frame;
        /// <summary>
        /// Crosshair lines that follow the pointer or the sampled pixel value.
        /// </summary>
        private Line HLine = new Line();
        private Line VLine = new Line();
        private Label xLabel = new Label();
        private Label yLabel = new Label();

        /// <summary>
        /// The mark, label and line where the crosshair X meets the LUT output.
        /// </summary>
        private Ellipse mark_onPoint = new Ellipse();
        private Label yLabel_onPoint = new Label();
        private Line HLine_onPoint = new Line();

        /// <summary>
        /// Grid lines, created once by DrawGraphBase and reused on each resize.
        /// </summary>
        private List<Line> gridLinesV = new List<Line>();
        private List<Line> gridLinesH = new List<Line>();

        private Polygon histogramPolygon = new Polygon();

        /// <summary>
        /// Reference diagonal for the identity curve, created on the first DrawCustomCurve call.
        /// </summary>
        private Line baseLine;

        /// <summary>
        /// The output markers move vertically, and the input markers move horizontally below the
        /// graph.
        /// </summary>
        private VLevelLabel whiteOutLabel = new VLevelLabel();
        private VLevelLabel blackOutLabel = new VLevelLabel();
        private HLevelLabel whiteInLabel = new HLevelLabelR();
        private HLevelLabel blackInLabel = new HLevelLabelL();

        /// <summary>
        /// Translucent bands over the tonal ranges the four levels clip. They are sized in
        /// DrawBWLabel.
        /// </summary>
        private Rectangle blackInArea = new Rectangle();
        private Rectangle blackOutArea = new Rectangle();
        private Rectangle whiteInArea = new Rectangle();
        private Rectangle whiteOutArea = new Rectangle();

        /// <summary>
        /// Polyline of the LUT, rebuilt by DrawCustomCurve on each redraw.
        /// </summary>
        private Path customCurve = new Path();

        /// <summary>
        /// The top strip is a plain black-to-white ramp. The bottom strip is the same ramp passed
        /// through the LUT.
        /// </summary>
        private Rectangle gradOriginal = new Rectangle();
        private Rectangle gradCustom = new Rectangle();
        #endregion フィールド

        #region イベント
        /// <summary>
        /// Lock-free accessors for the handler delegate. Delegates are immutable, so each add or
        /// remove builds a new combined delegate. It is stored only if the field still holds the
        /// one it was built from; otherwise the loop retries against the newer value.
        /// </summary>
        public event EventHandler ToneCurveValueChanged
        {
            add
            {
                // The comparand for CompareExchange: the delegate this attempt's combination was
                // built from.
                EventHandler expected;
                EventHandler onChanged = this.onChanged;
                do
                {
                    expected = onChanged;
                    EventHandler updated = (EventHandler)Delegate.Combine(expected, value);
                    // CompareExchange returns the value it found. If that differs from expected,
                    // another thread changed the field and the loop runs again.
                    onChanged = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onChanged, updated, expected);
                }
                while (onChanged != expected);
            }
            remove
            {
                EventHandler expected;
                EventHandler onChanged = this.onChanged;
                do
                {
                    expected = onChanged;
                    // Delegate.Remove leaves the delegate unchanged if the handler was never
                    // added, so removing an unknown handler stores the same value.
                    EventHandler updated = (EventHandler)Delegate.Remove(expected, value);
                    onChanged = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onChanged, updated, expected);
                }
                while (onChanged != expected);
            }
        }
        #endregion イベント

        #region プロパティ

        #region 依存プロパティ

        /// <summary>
        /// Acts only as a redraw trigger. DrawHistogram reads its bins from the view model's
        /// HistogramData, not from this property.
        /// </summary>
        public MANAGED_HISTOGRAM_DATA HistogramData
        {
            get => (MANAGED_HISTOGRAM_DATA)GetValue(HistogramDataProperty);
            set => SetValue(HistogramDataProperty, value);
        }
        public static readonly DependencyProperty HistogramDataProperty = DependencyProperty.Register("HistogramData", typeof(MANAGED_HISTOGRAM_DATA), typeof(ToneControl), new PropertyMetadata(null, OnHistogramDataChanged));
        /// <summary>
        /// Skips drawing while the control is not visible, which avoids work on a hidden panel.
        /// </summary>
        private static void OnHistogramDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as ToneControl;

            if (control.Visibility != Visibility.Visible) return;

            control.DrawHistogram();
        }

        /// <summary>
        /// Selects the CustomCurvePre bins when true (the default) and the CustomCurvePost bins
        /// when false.
        /// </summary>
        public bool UseOriginalHistogram
        {
            get => (bool)GetValue(UseOriginalHistogramProperty);
            set => SetValue(UseOriginalHistogramProperty, value);
        }
        public static readonly DependencyProperty UseOriginalHistogramProperty = DependencyProperty.Register("UseOriginalHistogram", typeof(bool), typeof(ToneControl), new PropertyMetadata(true, OnUseOriginalHistogramPropertyChanged));
        /// <summary>
        /// Unlike the other callbacks, this one redraws without checking visibility.
        /// </summary>
        private static void OnUseOriginalHistogramPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as ToneControl;
            control.DrawHistogram();
        }

        /// <summary>
        /// LUT used by the crosshair readout and the custom gradient strip. DrawCustomCurve instead
        /// plots the view model's LUTData.Lut.
        /// </summary>
        public int[] Lut
        {
            get => (int[])GetValue(LutProperty);
            set => SetValue(LutProperty, value);
        }
        public static readonly DependencyProperty LutProperty = DependencyProperty.Register("Lut", typeof(int[]), typeof(ToneControl), new PropertyMetadata(null, OnLutChanged));
        /// <summary>
        /// A new LUT can change the curve, the anchor markers, the value under the crosshair and
        /// the level markers, so all four are redrawn in cursor mode.
        /// </summary>
        private static void OnLutChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as ToneControl;

            if (control.Visibility != Visibility.Visible) return;

            control.DrawAnchorPoints();
            control.DrawCustomCurve();
            control.DrawMousePositionLine(false);
            control.DrawBWLabel();
        }

        /// <summary>
        /// Pixel sample with 16-bit channels. Setting it redraws the crosshair at that pixel's mean
        /// brightness instead of at the pointer.
        /// </summary>
        public MANAGED_PIXEL_DATA PixelData
        {
            get => (MANAGED_PIXEL_DATA)GetValue(PixelDataProperty);
            set => SetValue(PixelDataProperty, value);
        }
        public static readonly DependencyProperty PixelDataProperty = DependencyProperty.Register("PixelData", typeof(MANAGED_PIXEL_DATA), typeof(ToneControl), new PropertyMetadata(null, OnPixelDataChanged));
        private static void OnPixelDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as ToneControl;

            if (control.Visibility != Visibility.Visible) return;

            control.DrawMousePositionLine(true);
        }

        /// <summary>
        /// The four level properties are 0–1 fractions. They default to 1 for the white levels and
        /// 0 for the black levels, and each change is forwarded to its marker, which clamps it to
        /// its own range.
        /// </summary>
        public double WhiteOut
        {
            get => (double)GetValue(WhiteOutProperty);
            set => SetValue(WhiteOutProperty, value);
        }
        public static readonly DependencyProperty WhiteOutProperty = DependencyProperty.Register("WhiteOut", typeof(double), typeof(ToneControl), new PropertyMetadata(1.0, OnWhiteOutChanged));
        private static void OnWhiteOutChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as ToneControl;
            // Assigning YValue can raise ValueChanged, which makes InOutLevelChanged write the
            // level back into LUTData and redraw.
            control.whiteOutLabel.YValue = (double)e.NewValue;
        }
        public double WhiteIn
        {
            get => (double)GetValue(WhiteInProperty);
            set => SetValue(WhiteInProperty, value);
        }
        public static readonly DependencyProperty WhiteInProperty = DependencyProperty.Register("WhiteIn", typeof(double), typeof(ToneControl), new PropertyMetadata(1.0, OnWhiteInChanged));
        private static void OnWhiteInChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as ToneControl;
            control.whiteInLabel.XValue = (double)e.NewValue;
        }
        public double BlackOut
        {
            get => (double)GetValue(BlackOutProperty);
            set => SetValue(BlackOutProperty, value);
        }
        public static readonly DependencyProperty BlackOutProperty = DependencyProperty.Register("BlackOut", typeof(double), typeof(ToneControl), new PropertyMetadata(0.0, OnBlackOutChanged));
        private static void OnBlackOutChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as ToneControl;
            control.blackOutLabel.YValue = (double)e.NewValue;
        }
        public double BlackIn
        {
            get => (double)GetValue(BlackInProperty);
            set => SetValue(BlackInProperty, value);
        }
        public static readonly DependencyProperty BlackInProperty = DependencyProperty.Register("BlackIn", typeof(double), typeof(ToneControl), new PropertyMetadata(0.0, OnBlackInChanged));
        private static void OnBlackInChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as ToneControl;
            control.blackInLabel.XValue = (double)e.NewValue;
        }

        /// <summary>
        /// Anchor points in normalized graph space (0–1 on both axes). DrawAnchorPoints and the
        /// mouse and key handlers read them; edits go through AnchorPointChangeRequestMgr instead
        /// of this list.
        /// </summary>
        public List<PCUPoint> AnchorPoints
        {
            get => (List<PCUPoint>)GetValue(AnchorPointsProperty);
            set => SetValue(AnchorPointsProperty, value);
        }
        public static readonly DependencyProperty AnchorPointsProperty = DependencyProperty.Register("AnchorPoints", typeof(List<PCUPoint>), typeof(ToneControl), new PropertyMetadata(null, OnAnchorPointsChanged));
        private static void OnAnchorPointsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // description - 値が変更されたとき
            var newv = e.NewValue as List<PCUPoint>;
            var oldv = e.OldValue as List<PCUPoint>;
            var control = obj as ToneControl;

            // Nothing happens while hidden.
            if (control.Visibility != Visibility.Visible)
                return;

            if(oldv!=null)
                Math.Abs(newv.Count - oldv.Count);
        }
        #endregion 依存プロパティ

        #endregion プロパティ

        #region コンストラクタ
        /// <summary>
        /// Builds the canvas layers, sets the marker ranges and starting levels, and only then
        /// subscribes to the marker changes.
        /// </summary>
        public ToneControl()
        {
            InitializeComponent();

            // Size limits and the collapsed and expanded heights for the FloatingWindow base.
            FloatingWindowMinWidth = 220;
            FloatingWindowMinHeight = 268;
            FloatingWindowMaxWidth = 512;
            FloatingWindowMaxHeight = 512;
            FloatingWindowClosingHeight = 25;
            FloatingWindowExpandedHeight = 200;


            // Every overlay is a child of graphArea, so the Canvas coordinates in the drawing
            // methods are relative to the inner plot.
            graphArea.Children.Add(HLine);                 // add 水平線（マウスポイント)
            graphArea.Children.Add(VLine);                 // add 垂直線（マウスポイント）
            graphArea.Children.Add(HLine_onPoint);         // add 水平線（マウスポイント上の値）
            graphArea.Children.Add(mark_onPoint);          // add マウスポイント上の値へのマーク
            graphArea.Children.Add(histogramPolygon);      // add ヒストグラム
            graphArea.Children.Add(blackInArea);           // add 黒点設定によるのクリッピングの領域を描画
            graphArea.Children.Add(blackOutArea);          // add 黒点設定によるのクリッピングの領域を描画
            graphArea.Children.Add(whiteInArea);           // add 白点設定によるのクリッピングの領域を描画
            graphArea.Children.Add(whiteOutArea);          // add 白点設定によるのクリッピングの領域を描画
            graphArea.Children.Add(gradOriginal);          // add グラデーションの描画
            graphArea.Children.Add(gradCustom);            // add グラデーションの描画
            graphArea.Children.Add(xLabel);                // add X値ラベル（マウスポインタ)
            graphArea.Children.Add(yLabel);                // add Y値ラベル（マウスポインタ)
            graphArea.Children.Add(blackOutLabel);         // add 黒点設定値ラベルマウスでドラッグ可能
            graphArea.Children.Add(whiteInLabel);          // add 白点設定値ラベルマウスでドラッグ可能
            graphArea.Children.Add(whiteOutLabel);         // add 白点設定値ラベルマウスでドラッグ可能
            graphArea.Children.Add(blackInLabel);          // add 黒点設定値ラベルマウスでドラッグ可能
            // The white output band is shaded above its level and the black output band below its
            // level.
            whiteOutLabel.VPosition = VLevelLabel.Position.Top;
            blackOutLabel.VPosition = VLevelLabel.Position.Bottom;

            graphArea.Children.Add(yLabel_onPoint);        // add Y値ラベル（マウスポイント上の値）
            graphArea.Children.Add(customCurve);           // add カスタムカーブ

            // The white levels are kept within [3/255, 1] and the black levels within [0,
            // 252/255]. The two ranges overlap, and InOutLevelChanged keeps black from passing
            // white.
            whiteOutLabel.MaxVal = 1.0;
            whiteOutLabel.MinVal = 3.0 / 255.0;
            // These starting assignments raise ValueChanged before the handlers below are
            // attached, so they do not write to the view model.
            whiteOutLabel.YValue = 1.0;

            whiteInLabel.MaxVal = 1.0;
            whiteInLabel.MinVal = 3.0 / 255.0;
            whiteInLabel.XValue = 1.0;

            blackOutLabel.MaxVal = 252.0/ 255.0;
            blackOutLabel.MinVal = 0.0f;
            blackOutLabel.YValue = 0.0f;

            blackInLabel.MaxVal = 252.0 / 255.0;
            blackInLabel.MinVal = 0.0f;
            blackInLabel.XValue = 0.0;

            // The readout labels are 24 px wide with 7 pt text. Their width and ActualHeight are
            // used later to centre them on the crosshair.
            xLabel.FontSize = 7;           // Xラベルのフォントサイズ
            yLabel.FontSize = 7;           // Yラベルのフォントサイズ
            yLabel_onPoint.FontSize = 7;   // Yラベル上でのフォントサイズ

            xLabel.Width = 24;             // Xラベルの横幅（マウスポインタ上）
            yLabel.Width = 24;             // Yラベルの横幅（マウスポインタ上）
            yLabel_onPoint.Width = 24;     // Yラベルの横幅（マウスポイント上での値）

            xLabel.VerticalContentAlignment = VerticalAlignment.Top;
            yLabel.VerticalContentAlignment = VerticalAlignment.Top;
            xLabel.HorizontalContentAlignment = HorizontalAlignment.Center;
            yLabel.HorizontalContentAlignment = HorizontalAlignment.Center;

            yLabel_onPoint.VerticalContentAlignment = VerticalAlignment.Top;
            yLabel_onPoint.HorizontalContentAlignment = HorizontalAlignment.Center;
            
            // One handler serves all four markers and tells them apart by sender.
            blackInLabel.ValueChanged += InOutLevelChanged;
            blackOutLabel.ValueChanged += InOutLevelChanged;
            whiteInLabel.ValueChanged += InOutLevelChanged;
            whiteOutLabel.ValueChanged += InOutLevelChanged;

            // The crosshair stays hidden until the pointer moves over the graph.
            HideMousePositionLine();
            // 生成されたコントロールを各フローティングパネルごとにラップする
            DockPanel = DockGrid;       // ドックパネル
            // Hands the XAML grids to the FloatingWindow base so it can move the content between
            // the docked and floating layouts.
            FloatPanel = FloatGrid;     // フロートパネル
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// Runs whenever a marker's clamped value changes. It keeps black from passing white on
        /// each axis, stores the moved level in LUTData, redraws and notifies listeners.
        /// </summary>
        private void InOutLevelChanged(object sender, EventArgs e)
        {
            var vm = DataContext as PCUViewModel;

            // Only the marker being dragged is pushed back to its partner's value. For example,
            // with whiteIn at 0.5, dragging blackIn to 0.6 resets it to 0.5. That assignment
            // re-enters this method once with no crossing.
            if (blackInLabel.XValue > whiteInLabel.XValue)
            {
                if (sender == blackInLabel)
                    blackInLabel.XValue = whiteInLabel.XValue;
                else if (sender == whiteInLabel)
                    whiteInLabel.XValue = blackInLabel.XValue;
            }

            if (blackOutLabel.YValue > whiteOutLabel.YValue)
            {
                if (sender == blackOutLabel)
                    blackOutLabel.YValue = whiteOutLabel.YValue;
                else if (sender == whiteOutLabel)
                    whiteOutLabel.YValue = blackOutLabel.YValue;
            }

            // Only the sender's level is written back, so an unchanged partner is not rewritten.
            if (sender == blackInLabel)
                vm.Properties.PictureControlParameters.LUTData.BlackInLevel = blackInLabel.XValue;
            if (sender == blackOutLabel)
                vm.Properties.PictureControlParameters.LUTData.BlackOutLevel = blackOutLabel.YValue;
            if (sender == whiteInLabel)
                vm.Properties.PictureControlParameters.LUTData.WhiteInLevel = whiteInLabel.XValue;
            if (sender == whiteOutLabel)
                vm.Properties.PictureControlParameters.LUTData.WhiteOutLevel = whiteOutLabel.YValue;

            // The bands and the anchor squares depend on the levels, so both are redrawn before
            // listeners hear of the change.
            DrawBWLabel();
            DrawAnchorPoints();

            if (onChanged != null)
                onChanged(this, EventArgs.Empty);
        }



        #endregion イベントハンドラ

        #region 関数

        /// <summary>
        /// Maps a canvas X to an integer on a 0..max scale by dividing by the width of one unit.
        /// For example, width 510 and max 255 give a unit of 2, so x 101 becomes 50.
        /// </summary>
        private int GetX(double pointX, int max)
        {
            // 横幅をMAX値にマッピングする
            var norm = graphArea.ActualWidth / max;    // 1あたりの幅

            var x = pointX / norm;

            // The cast truncates toward zero, so a position inside a unit maps to that unit's
            // lower value.
            return (int)x;
        }
        /// <summary>
        /// Maps a canvas Y to a 0–255 value, flipping the axis so the top is 255. For example,
        /// height 510 and max 255 give a unit of 2, so y 100 becomes 255 − 50 = 205.
        /// </summary>
        private int GetY(double pointY, int max)
        {
            var norm = (graphArea.ActualHeight) / max;    // 1ピクセルあたりの幅

            // The constant 255 matches the only max passed in; other maxima would flip around 255,
            // not around max.
            var y = 255 - pointY / norm;

            return (int)y;
        }
        /// <summary>
        /// Scales a 0–255 value to canvas X; 0 is the left edge and 255 the right edge.
        /// </summary>
        private double ConvertValToPointX(double val)
        {
            var norm = graphArea.ActualWidth / 255.0;
            return norm * val;
        }
        /// <summary>
        /// Scales a 0–255 value to canvas Y with the axis flipped. For example, with height 255, a
        /// value of 0 is at y 255 (the bottom) and 255 is at y 0.
        /// </summary>
        private double ConvertValToPointY(double val)
        {
            var norm = graphArea.ActualHeight / 255.0;
            return graphArea.ActualHeight - norm * val;
        }
        /// <summary>
        /// Converts a canvas point to normalized anchor space, with X as a fraction of the width
        /// and Y as the fraction up from the bottom.
        /// </summary>
        private PCUPoint ConvertPointToAnchorValue(Point p)
        {
            // For example, height 200 and p.Y 50 give (200 − 50) / 200 = 0.75.
            var y = (float)((graphArea.ActualHeight - p.Y) / graphArea.ActualHeight);

            // 0除算の場合、相対値Yは0となる
            if (float.IsInfinity(y))
                y = 0;

            return new PCUPoint((float)(p.X / graphArea.ActualWidth), y);
        }

        /// <summary>
        /// Inverse of ConvertPointToAnchorValue. For example, (0.5, 0.75) on a 200 × 200 canvas
        /// becomes (100, 50).
        /// </summary>
        private Point ConvertAnchorValueToPoint(PCUPoint p)
        {
            return new Point() { X = (graphArea.ActualWidth * p.X), Y = ((1.0 - p.Y) * graphArea.ActualHeight) };
        }

        #region 描画

        /// <summary>
        /// Rebuilds the curve geometry, the two gradient strips and the diagonal baseline. The
        /// curve is drawn from the view model's LUTData.Lut; the custom strip is drawn from the Lut
        /// property.
        /// </summary>
        private void DrawCustomCurve()
        {
            var vm = DataContext as PCUViewModel;

            // Returns early if the view model, its LUTData or its Lut is missing, leaving the
            // previous drawing as it was.
            if (vm == null)
                return;

            if (vm.Properties.PictureControlParameters.LUTData == null)
                return;

            var lut = vm.Properties.PictureControlParameters.LUTData.Lut;

            if (lut == null)
                return;

            // When hidden, the geometry and strips below are still rebuilt, so they are current
            // when the curve is turned on again.
            if (vm.Properties.PictureControlParameters.UsingCustomCurve == false ||
                vm.Properties.PictureControlParameters.CanUseCustomCurve == false)
            {
                customCurve.Visibility = Visibility.Hidden;
            }
            else
            {
                customCurve.Visibility = Visibility.Visible;
            }

            customCurve.Stroke = Brushes.White;
            customCurve.StrokeThickness = 2;

            StreamGeometry geo = new StreamGeometry();
            using (var ctx = geo.Open())
            {
                // With the custom curve on, the LUT is plotted point by point. With it off, a
                // straight identity diagonal is drawn instead.
                if (vm.Properties.PictureControlParameters.UsingCustomCurve)
                {
                    // Entries are treated as outputs on a 0..Length scale. For example, with
                    // Length 4096, entry 2048 holding 1024 plots at x 127.5 and y 63.75 on the
                    // 0–255 axes.
                    int max = vm.Properties.PictureControlParameters.LUTData.Lut.Length;

                    // Starts the figure at entry 0 without filling or closing it. An empty LUT
                    // opens no figure and draws nothing.
                    if (max > 0)
                        ctx.BeginFigure(new Point(ConvertValToPointX(0), ConvertValToPointY(((double)vm.Properties.PictureControlParameters.LUTData.Lut[0] / max) * 255)), false, false);

                    for (int i = 0; i < max; i++)
                    {
                        var value = vm.Properties.PictureControlParameters.LUTData.Lut[i];

                        double x = (i / (double)max) * 255;
                        double y = (value / (double)max) * 255;

                        // Each step becomes a stroked line segment. The last point is at x = (max
                        // − 1) / max × 255.
                        ctx.LineTo(new Point(ConvertValToPointX(x), ConvertValToPointY(y)), true, true);
                    }
                }
                else
                {
                    ctx.BeginFigure(new Point(ConvertValToPointX(0), ConvertValToPointY(0)), false, false);
                    ctx.LineTo(new Point(ConvertValToPointX(255), ConvertValToPointY(255)), true, true);
                }
            }

            // Freezing makes the geometry read-only, so WPF can render it without tracking
            // changes.
            geo.Freeze();
            customCurve.Data = geo;
            Panel.SetZIndex(customCurve, zIndex_CustomCurve);
            {
                // Reference strip: pure black on the left to pure white on the right.
                var grOrg = new LinearGradientBrush();
                grOrg.StartPoint = new Point(0, 0);
                grOrg.EndPoint = new Point(1, 0);
                grOrg.GradientStops.Add(new GradientStop(Colors.Black, 0));
                grOrg.GradientStops.Add(new GradientStop(Colors.White, 1));

                var grCustom = new LinearGradientBrush();
                // Without a Lut or with the custom curve off, the custom strip reuses the
                // reference brush, so both strips look the same.
                if (Lut == null || vm.Properties.PictureControlParameters.UsingCustomCurve == false)
                {
                    grCustom = grOrg;
                }
                else
                {
                    grCustom.StartPoint = new Point(0, 0);
                    grCustom.EndPoint = new Point(1, 0);
                    for (var i = 0; i < Lut.Length; i++)
                    {
                        // Each entry becomes a gray stop at position i / Length. The byte cast
                        // truncates; for example, 1024 of 4096 gives 63.75, which becomes gray 63.
                        var val = ((double)Lut[i] / Lut.Length) * 255.0;
                        var valColor = (byte)val;
                        grCustom.GradientStops.Add(new GradientStop(Color.FromRgb(valColor, valColor, valColor), Convert.ToDouble(i) / Lut.Length));
                    }
                }

                // Both strips are 7 px tall and stacked below the plot, 2 px and 4 px apart.
                gradOriginal.Width = graphArea.ActualWidth;
                gradOriginal.Height = 7;
                gradCustom.Width = graphArea.ActualWidth;
                gradCustom.Height = 7;

                gradOriginal.Fill = grOrg;
                gradCustom.Fill = grCustom;
                Canvas.SetTop(gradOriginal, graphArea.Margin.Top + graphArea.ActualHeight + 2);
                Canvas.SetTop(gradCustom, graphArea.Margin.Top + graphArea.ActualHeight + gradOriginal.Height + 4);

                // The baseline is created on the first call and only updated after that.
                if (baseLine == null)
                {
                    baseLine = new Line();
                    graphArea.Children.Add(baseLine);
                }


                // Diagonal from bottom-left to top-right, inset by 1 px so the frame does not
                // cover it.
                baseLine.X1 = 1;
                baseLine.Y1 = graphArea.ActualHeight - 1;
                baseLine.X2 = graphArea.ActualWidth - 1;
                baseLine.Y2 = 1;
                baseLine.Stroke = Brushes.Blue;
                baseLine.StrokeThickness = 1;
                Panel.SetZIndex(baseLine, zIndex_BaseLine);
            }
        }

        /// <summary>
        /// Rebuilds the histogram as a filled polygon scaled so that the tallest bin touches the
        /// top of the graph.
        /// </summary>
        private void DrawHistogram()
        {

            var vm = DataContext as PCUViewModel;
            // Returns if either the view model or its histogram data is missing.
            if (vm == null || vm.Properties.HistogramData == null)
                return;

            // With the custom curve off or unusable, the histogram is hidden and its points are
            // left as they were.
            if (vm.Properties.PictureControlParameters.UsingCustomCurve == false ||
                vm.Properties.PictureControlParameters.CanUseCustomCurve == false)
            {
                histogramPolygon.Visibility = Visibility.Hidden;
                return;
            }
            else
            {
                histogramPolygon.Visibility = Visibility.Visible;
            }

            var customcurvehistogram = UseOriginalHistogram ? vm.Properties.HistogramData.CustomCurvePre : vm.Properties.HistogramData.CustomCurvePost;
            // The largest bin sets the vertical scale.
            var max = (int)customcurvehistogram.Select(p => p).Max();

            histogramPolygon.Fill = histgramFillBrush;
            histogramPolygon.Stroke = histgramStrokeBrush;

            // The existing point collection is cleared and refilled, so the polygon object is
            // reused.
            histogramPolygon.Points.Clear();

            // 左下の点を追加
            histogramPolygon.Points.Add(new Point(ConvertValToPointX(0), ConvertValToPointY(0)));

            // Bin i is used directly as a 0–255 X value, so bin 255 lands on the right edge.
            for (int i = 0; i < customcurvehistogram.Count(); i++)
            {
                var p = new Point();
                p.X = ConvertValToPointX(i);
                // Heights are scaled to 0–255 relative to the largest bin. For example, with a
                // maximum of 1000, a bin of 400 gives 102000 / 1000 = 102 under integer division.
                p.Y = ConvertValToPointY((int)(customcurvehistogram[i] * 255) / max);

                histogramPolygon.Points.Add(p);
            }

            // 右下の点を追加
            histogramPolygon.Points.Add(new Point(ConvertValToPointX(255), ConvertValToPointY(0)));

            // Lowest layer, so the curve, bands and markers are drawn over it.
            Panel.SetZIndex(histogramPolygon, zIndex_Histogram);
        }

        /// <summary>
        /// Hides every crosshair element, including the point mark on the curve and its value
        /// label.
        /// </summary>
        private void HideMousePositionLine()
        {
            HLine.Visibility = Visibility.Hidden;
            VLine.Visibility = Visibility.Hidden;
            xLabel.Visibility = Visibility.Hidden;
            yLabel.Visibility = Visibility.Hidden;

            HLine_onPoint.Visibility = Visibility.Hidden;
            yLabel_onPoint.Visibility = Visibility.Hidden;
            mark_onPoint.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Places the crosshair either at the pointer (false) or at the mean brightness of
        /// PixelData (true). It then marks where that X meets the LUT and fills in the readout
        /// labels.
        /// </summary>
        private void DrawMousePositionLine(bool useValueOnImage)
        {
            var vm = DataContext as PCUViewModel;

            var pos = Mouse.GetPosition(graphArea);

            // Returns hidden when the custom curve is off or unusable, the control is disabled,
            // the canvas has no size yet, or image mode has no pixel data.
            if (!vm.Properties.PictureControlParameters.UsingCustomCurve || IsEnabled == false || graphArea.ActualWidth == 0 || graphArea.ActualHeight == 0 || (useValueOnImage && PixelData == null) || vm.Properties.PictureControlParameters.CanUseCustomCurve == false)
            {
                HideMousePositionLine();
                return;
            }

            // The four levels in canvas coordinates. The Y axis is flipped, so the white output
            // level is the upper edge.
            var pointXBlackIn = ConvertValToPointX(BlackIn * 255);
            var pointYBlackOut = ConvertValToPointY(BlackOut * 255);
            var pointXWhiteIn = ConvertValToPointX(WhiteIn * 255);
            var pointYWhiteOut = ConvertValToPointY(WhiteOut * 255);
            if (!useValueOnImage)
            {
                // In cursor mode the crosshair shows only inside the rectangle the levels enclose.
                // For example, on a 255 × 255 canvas with BlackIn 0.2, a pointer at x 40 is left
                // of x 51 and hides it.
                if (pos.X < pointXBlackIn || pointXWhiteIn < pos.X || pos.Y < pointYWhiteOut || pointYBlackOut < pos.Y)
                {
                     HideMousePositionLine();
                     return;
                }
            }

            Brush strokeBrush = mousePointLineBrush;
            Brush textBrush = mousePointLabelBrush;

            // image上の画素値の場合 Lutの値を画像の値から求める      
            double maxWidth = graphArea.ActualWidth;
            double minWidth = 0;
            double maxHeight = graphArea.ActualHeight;
            double minHeight = 0;

            // Channel values scaled down to 8 bits; they are used only in image mode.
            int val_r, val_g, val_b;

            if (useValueOnImage)
            {
                // Image mode needs the LUT to mean anything, so it returns here, leaving the
                // elements as they were.
                if (Lut == null)
                    return;

                // Shifting right by 8 takes each 16-bit channel down to 0–255. For example,
                // 0x8000, 0x4000 and 0xC000 give 128, 64 and 192.
                val_r = Math.Max(0, Math.Min(255, PixelData.red >> 8));
                val_g = Math.Max(0, Math.Min(255, PixelData.green >> 8));
                val_b = Math.Max(0, Math.Min(255, PixelData.blue >> 8));

                // The average of the three channels becomes the crosshair X. In the example above
                // the average is 128, so X = 128 / 255 of the width.
                pos.X = Convert.ToDouble(val_r + val_g + val_b) / 3.0 / 255.0 * graphArea.ActualWidth;
            }
            else
            {
                // In cursor mode the pointer is clamped to the canvas. The bounds check above
                // already passed, so this only trims the edges.
                pos.X = (pos.X > maxWidth ? maxWidth : (pos.X < minWidth ? minWidth : pos.X));
                pos.Y = (pos.Y > maxHeight ? maxHeight : (pos.Y < minHeight ? minHeight : pos.Y));
            }

            // The vertical line spans the plot, inset by 1 px at each end.
            VLine.X1 = pos.X;
            VLine.Y1 = 1;
            VLine.X2 = pos.X;
            VLine.Y2 = graphArea.ActualHeight - 1;
            VLine.Stroke = strokeBrush;

            HLine.X1 = 1;
            HLine.Y1 = pos.Y;
            HLine.X2 = graphArea.ActualWidth - 1;
            HLine.Y2 = pos.Y;
            HLine.Stroke = strokeBrush;

            if (Lut != null)
            {
                // GetX maps the X onto 0..Length−1, and that entry's output is normalized by the
                // same span. For example, with Length 256, X at the right edge reads entry 255.
                double yv = (double)Lut[GetX(pos.X, Lut.Length - 1)] / (Lut.Length - 1);

                HLine_onPoint.X1 = 1;
                // The normalized output is converted back to canvas Y, with 1 at the top.
                HLine_onPoint.Y1 = (1.0 - yv) * graphArea.ActualHeight;
                HLine_onPoint.X2 = graphArea.ActualWidth - 1;
                HLine_onPoint.Y2 = HLine_onPoint.Y1;
                HLine_onPoint.Stroke = strokeBrush;

                mark_onPoint.Width = 10;
                mark_onPoint.Height = 10;
                mark_onPoint.Stroke = Brushes.White;
                mark_onPoint.Fill = Brushes.Black;
                // The 10 px mark is centred where the crosshair X meets the LUT output.
                Canvas.SetLeft(mark_onPoint, pos.X - 5);
                Canvas.SetTop(mark_onPoint, HLine_onPoint.Y1 - 5);
                Panel.SetZIndex(mark_onPoint, zIndex_MarkOnPoint);
            }

            xLabel.Background = textBrush;
            yLabel.Background = textBrush;

            // Readouts on a 0–255 scale, clamped because GetX and GetY can go past 0 or 255 at the
            // canvas edges.
            int convPosX = GetX(pos.X, 255);
            int convPosY = GetY(pos.Y, 255);



            convPosX = convPosX > 255 ? 255 : (convPosX < 0 ? 0 : convPosX);
            convPosY = convPosY > 255 ? 255 : (convPosY < 0 ? 0 : convPosY);

            xLabel.Content = convPosX.ToString();
            yLabel.Content = convPosY.ToString();

            // The same clamping, redone in outerGraphArea coordinates, where the plot is offset by
            // its margin.
            maxWidth = graphArea.Margin.Left + graphArea.ActualWidth;
            minWidth = graphArea.Margin.Left;
            maxHeight = graphArea.Margin.Top + graphArea.ActualHeight;
            minHeight = graphArea.Margin.Top;

            Point outerPos = Mouse.GetPosition(outerGraphArea);
            if (useValueOnImage)
            {
                // In image mode the X label follows the sampled value, not the pointer.
                outerPos.X = graphArea.Margin.Left + pos.X;
            }
            else
            {
                outerPos.X = (outerPos.X > maxWidth ? maxWidth : (outerPos.X < minWidth ? minWidth : outerPos.X));
                outerPos.Y = (outerPos.Y > maxHeight ? maxHeight : (outerPos.Y < minHeight ? minHeight : outerPos.Y));
            }

            // The X label sits just below the plot, centred on the crosshair.
            Canvas.SetTop(xLabel, graphArea.ActualHeight);
            Canvas.SetLeft(xLabel, outerPos.X - graphArea.Margin.Left - (xLabel.ActualWidth / 2));
            Panel.SetZIndex(xLabel, zIndex_bwHArea);

            // The Y label sits left of the plot, centred vertically on the pointer.
            Canvas.SetTop(yLabel, outerPos.Y - (yLabel.ActualHeight / 2));
            Canvas.SetLeft(yLabel, -(yLabel.ActualWidth));

            if (Lut != null)
            {
                // The same LUT lookup as above, shown as an integer 0–255. Convert.ToInt32 rounds
                // halves to the nearest even number.
                double yValue = Lut[GetX(pos.X, Lut.Length - 1)];
                int valueOnMarkPoint = Convert.ToInt32(yValue / (Lut.Length - 1) * 255);


                yLabel_onPoint.Content = valueOnMarkPoint.ToString();
                yLabel_onPoint.Background = textBrush;
                // The value label is centred on the line where the crosshair X meets the LUT
                // output, just left of the plot.
                Canvas.SetTop(yLabel_onPoint, HLine_onPoint.Y1 + graphArea.Margin.Top - (yLabel_onPoint.ActualHeight / 2));
                Canvas.SetLeft(yLabel_onPoint, -(yLabel_onPoint.ActualWidth));
            }

            // マウスポイント線を表示する


            if (useValueOnImage)
            {
                // In image mode only the X position carries meaning, so the horizontal pointer
                // line and its label are hidden.
                HLine.Visibility = Visibility.Hidden;
                yLabel.Visibility = Visibility.Hidden;
            }
            else
            {
                HLine.Visibility = Visibility.Visible;
                yLabel.Visibility = Visibility.Visible;
            }

            VLine.Visibility = Visibility.Visible;
            xLabel.Visibility = Visibility.Visible;

            // The point mark on the curve and its label appear only when a LUT exists.
            if (Lut != null)
            {
                HLine_onPoint.Visibility = Visibility.Visible;
                yLabel_onPoint.Visibility = Visibility.Visible;
                mark_onPoint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// ブラック/ホワイトのアウトプット/インプットポイントを移動
        /// 0~1の値でプロパティに保持する
        /// </summary>
        private void DrawBWLabel()
        {
            // Copies the plot margin into every marker before drawing, because the markers use it
            // to position themselves and to scale drags.
            blackOutLabel.GraphAreaMargin = graphArea.Margin;
            whiteOutLabel.GraphAreaMargin = graphArea.Margin;
            blackInLabel.GraphAreaMargin = graphArea.Margin;
            whiteInLabel.GraphAreaMargin = graphArea.Margin;

            // CustomCurveが無効ならラベルを表示しない
            var vm = DataContext as PCUViewModel;
            // With the custom curve off or unusable, the markers and bands are hidden and nothing
            // else is updated.
            if (vm.Properties.PictureControlParameters.UsingCustomCurve == false || vm.Properties.PictureControlParameters.CanUseCustomCurve == false)
            {
                blackInLabel.Visibility = Visibility.Hidden;
                blackOutLabel.Visibility = Visibility.Hidden;
                whiteInLabel.Visibility = Visibility.Hidden;
                whiteOutLabel.Visibility = Visibility.Hidden;

                blackInArea.Visibility = Visibility.Hidden;
                blackOutArea.Visibility = Visibility.Hidden;
                whiteInArea.Visibility = Visibility.Hidden;
                whiteOutArea.Visibility = Visibility.Hidden;

                return;
            }
            else
            {
                blackInLabel.Visibility = Visibility.Visible;
                blackOutLabel.Visibility = Visibility.Visible;
                whiteInLabel.Visibility = Visibility.Visible;
                whiteOutLabel.Visibility = Visibility.Visible;

                blackInArea.Visibility = Visibility.Visible;
                blackOutArea.Visibility = Visibility.Visible;
                whiteInArea.Visibility = Visibility.Visible;
                whiteOutArea.Visibility = Visibility.Visible;
            }

            // Each marker's Draw can hide it again if its value is outside 0–1, which overrides
            // the Visible set just above.
            blackInLabel.Draw();
            blackOutLabel.Draw();
            whiteInLabel.Draw();
            whiteOutLabel.Draw();

            // Every band shares the same faint white fill and a stroke with zero alpha, so only
            // the tint shows.
            var fillBrush = bwLabelFillBrush;
            blackInArea.Fill = fillBrush;
            blackOutArea.Fill = fillBrush;
            whiteInArea.Fill = fillBrush;
            whiteOutArea.Fill = fillBrush;

            var strokeBrush = bwLabelStrokeBrush;
            blackInArea.Stroke = strokeBrush;
            blackOutArea.Stroke = strokeBrush;
            whiteInArea.Stroke = strokeBrush;
            whiteOutArea.Stroke = strokeBrush;


            // Output items share one layer and input items another, one above it, so the input
            // bands draw over where the bands cross.
            Panel.SetZIndex(blackInLabel, zIndex_bwHArea);
            Panel.SetZIndex(blackOutLabel, zIndex_bwVArea);
            Panel.SetZIndex(whiteInLabel, zIndex_bwHArea);
            Panel.SetZIndex(whiteOutLabel, zIndex_bwVArea);

            Panel.SetZIndex(blackInArea, zIndex_bwHArea);
            Panel.SetZIndex(blackOutArea, zIndex_bwVArea);
            Panel.SetZIndex(whiteInArea, zIndex_bwHArea);
            Panel.SetZIndex(whiteOutArea, zIndex_bwVArea);


            // The white-output band fills the top and the black-output band the bottom. The input
            // bands cover only the strip between them. For example, with a height of 200, WhiteOut
            // 0.9 and BlackOut 0.1, the top and bottom bands are 20 px each and the input bands
            // are 160 px tall, starting at y = 20; when the output levels meet they are 0 px, never
            // the hair below zero that rounding gives.
            whiteOutArea.Height = (1.0 - whiteOutLabel.YValue) * graphArea.ActualHeight;
            whiteOutArea.Width = graphArea.ActualWidth;

            // The black output band is anchored to the bottom of the plot and grows upward.
            blackOutArea.Width = graphArea.ActualWidth;
            blackOutArea.Height = blackOutLabel.YValue * graphArea.ActualHeight;
            Canvas.SetTop(blackOutArea, graphArea.ActualHeight - blackOutArea.Height);

            // The black input band starts at the left edge; its Left is never set, so it stays at
            // the canvas default of 0.
            blackInArea.Width = blackInLabel.XValue * graphArea.ActualWidth;
            blackInArea.Height = Math.Max(0.0, graphArea.ActualHeight - (whiteOutArea.Height) - (blackOutArea.Height));
            Canvas.SetTop(blackInArea, whiteOutArea.Height);

            // The white input band is anchored to the right edge and grows leftward.
            whiteInArea.Width = (1.0 - whiteInLabel.XValue) * graphArea.ActualWidth;
            whiteInArea.Height = blackInArea.Height;
            Canvas.SetLeft(whiteInArea, graphArea.ActualWidth - whiteInArea.Width);
            Canvas.SetTop(whiteInArea, whiteOutArea.Height);
        }

        /// <summary>
        /// Squares created by the last DrawAnchorPoints call, kept so that the next call can remove
        /// them.
        /// </summary>
        private List<Rectangle> anchorPointRectangle = new List<Rectangle>();
        /// <summary>
        /// Rebuilds every anchor square from scratch. The active index is filled white and the
        /// others black, and each square carries its point in Tag for click lookup.
        /// </summary>
        private void DrawAnchorPoints()
        {
            // With no anchor list, nothing is removed or drawn, and any existing squares stay.
            if (AnchorPoints == null) return;

            // 削除
            foreach (var rect in anchorPointRectangle)
            {
                if (graphArea.Children.Contains(rect))
                    graphArea.Children.Remove(rect);
            }
            // The old squares are removed before the custom-curve check, so turning the curve off
            // clears them.
            anchorPointRectangle.Clear();


            var vm = DataContext as PCUViewModel;

            if (vm.Properties.PictureControlParameters.UsingCustomCurve == false || vm.Properties.PictureControlParameters.CanUseCustomCurve == false)
                return;


            for (int i = 0; i < AnchorPoints.Count; i++)
            {
                var anchorPoint = AnchorPoints[i];
                var rect = new Rectangle();
                rect.Stroke = Brushes.White;
                // The active index comes from the view model, while positions come from the
                // AnchorPoints property.
                if (vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex == i)
                    rect.Fill = Brushes.White;
                else
                    rect.Fill = Brushes.Black;

                rect.Width = 10;
                rect.Height = 10;
                graphArea.Children.Add(rect);

                // Each 10 px square is centred on its anchor's canvas position.
                var point = ConvertAnchorValueToPoint(anchorPoint);
                Canvas.SetTop(rect, point.Y - rect.Height / 2);
                Canvas.SetLeft(rect, point.X - rect.Width / 2);
                // Top layer, so the squares stay clickable above the curve.
                Panel.SetZIndex(rect, zIndex_AnchorPoint);
                anchorPointRectangle.Add(rect);

                // OnAnchorPointClicked reads this back to find which anchor was pressed.
                rect.Tag = anchorPoint;

                rect.MouseDown += OnAnchorPointClicked;
            }
        }

        #endregion 描画
        #endregion 関数

        #region 以下未分類

        #region コントロールを白くしないようにするためのアレ
        /// <summary>
        /// The histogram fill is white at alpha 200 and its stroke has zero alpha, so no outline
        /// shows.
        /// </summary>
        private Brush histgramStrokeBrush = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
        private Brush histgramFillBrush = new SolidColorBrush(Color.FromArgb(200, 255, 255, 255));

        private Brush mousePointLineBrush = new SolidColorBrush(Color.FromArgb(255, 117, 117, 117));
        private Brush mousePointLabelBrush = new SolidColorBrush(Color.FromArgb(255, 192, 192, 192));

        /// <summary>
        /// The level bands are white at alpha 70 with an outline of zero alpha.
        /// </summary>
        private Brush bwLabelFillBrush = new SolidColorBrush(Color.FromArgb(70, 255, 255, 255));
        private Brush bwLabelStrokeBrush = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

        /// <summary>
        /// Grid colors: a lighter frame, darker emphasised lines every fifth line, and the darkest
        /// minor lines.
        /// </summary>
        private Brush graphBaseWhiteBrush = new SolidColorBrush(Color.FromArgb(255, 158, 158, 158));
        private Brush graphBaseMainBrush = new SolidColorBrush(Color.FromArgb(255, 70, 70, 70));
        private Brush graphBaseSubBrush = new SolidColorBrush(Color.FromArgb(255, 60, 60, 60));

        #endregion

        /// <summary>
        /// Counter passed with each queued anchor request. It increases before each add and on each
        /// anchor click, and both the drag moves and the deletes use its current value.
        /// </summary>
        private int modifyingIndex = -1;
        /// <summary>
        /// True while an anchor is being dragged after a click on a square or a new add.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// Offset of the grab point from the square's centre, subtracted during the drag so the
        /// anchor does not jump to the pointer.
        /// </summary>
        private Vector rectClickOffset;
        /// <summary>
        /// The anchor's value when the drag started. Every Modify request in one drag sends this
        /// same starting value, and the overlap check uses it to tell which side a neighbour is on.
        /// </summary>
        private PCUPoint modifyingValue;

        /// <summary>
        /// A resize invalidates every canvas coordinate, so all layers are redrawn: the grid first,
        /// then the histogram, the bands, the anchors and the curve.
        /// </summary>
        private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DrawGraphBase();
            DrawHistogram();
            DrawBWLabel();
            DrawAnchorPoints();
            DrawCustomCurve();
           
        }

        private void AutoContrastButton_Clicked(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as PCUViewModel;

            // Runs the auto-contrast command only when it is allowed.
            if (vm.CustomCurveAutoContrast.CanExecute(null))
            {
                vm.CustomCurveAutoContrast.Execute(null);
            }
        }

        /// <summary>
        /// カスタムカーブのLUTを生成して、トーンカーブの表示を更新
        /// </summary>
        private void ResetLutButton_Clicked(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as PCUViewModel;

            // The anchor list is emptied before the reset command runs.
            vm.Properties.PictureControlParameters.LUTData.AnchorPointList.Clear();

            if (vm.ResetCustomCurve.CanExecute(null))
                vm.ResetCustomCurve.Execute(null);

            // Clears the selection after the reset so no stale index points into the emptied list.
            vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex = -1;
        }

        /// <summary>
        /// Returns the selected anchor, or null when there is no selection. An index past the end
        /// of the list is also cleared to -1 and returns null.
        /// </summary>
        private PCUPoint GetSelectedPoint()
        {
            var vm = DataContext as PCUViewModel;

            // 稀にAnchorPointsが消えてエラーが出ることがあるので明示的にチェック
            if (vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex == -1) { return null; }
            // Bounds are checked against the AnchorPoints property's count, while the point is
            // read from LUTData.AnchorPointList.
            if (vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex >= AnchorPoints.Count)
            {
                vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex = -1;
                return null;
            }

            return vm.Properties.PictureControlParameters.LUTData.AnchorPointList[vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex];
        }
        /// <summary>
        /// 指しているポイントを削除
        /// </summary>
        private bool DeleteAnchor()
        {
            // Queues deletion of the selected anchor and returns true if a request was queued. The
            // first and last anchors are the curve's endpoints and are refused.
            var vm = DataContext as PCUViewModel;
            // With no selection and an empty list, -1 equals Count − 1, so this also returns
            // false.
            if (vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex == 0 ||
                vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex == vm.Properties.PictureControlParameters.LUTData.AnchorPointList.Count - 1)
                return false;

            var selectedPoint = GetSelectedPoint();
            if (selectedPoint != null)
            {
                // The deletion is sent as a request rather than removed here; the selection is
                // then cleared.
                vm.Properties.AnchorPointChangeRequestMgr.PushAnchorPointChangeRequest(modifyingIndex, AnchorPointChangeRequest.Type.Delete, selectedPoint, null);
                vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex = -1;


                return true;
            }
            return false;
        }

        #region Handling Events
        /// <summary>
        /// Selects the clicked anchor and starts dragging it. It also focuses and captures the
        /// canvas so that moves and arrow or Delete keys reach the graph handlers.
        /// </summary>
        private void OnAnchorPointClicked(object sender, MouseButtonEventArgs e)
        {
            var rect = (Rectangle)sender;

            // For example, clicking at (7, 3) inside a 10 × 10 square stores (2, −2).
            rectClickOffset = e.GetPosition(rect) - new Point(rect.Width / 2, rect.Height / 2);
            var vm = DataContext as PCUViewModel;

            for (var i = 0; i < AnchorPoints.Count; i++)
            {
                // The anchor is found by matching X with the Tag, and the first equal X wins.
                if (AnchorPoints[i].X == ((PCUPoint)rect.Tag).X)
                {
                    vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex = i;
                    modifyingValue = AnchorPoints[i];
                    modifyingIndex++;
                    break;
                }
            }

            // Redraws so the new selection turns white. This replaces the clicked square, which is
            // why the capture goes to graphArea below.
            DrawAnchorPoints();

            isDragging = true;
            // The editing flag is cleared by graphArea_MouseUp, by MouseLeave, or by the drag-out
            // delete.
            vm.Properties.IsEditingCustomCurve = true;

            // Handled so that Canvas_MouseDown does not also add a new anchor at this spot.
            e.Handled = true;

            graphArea.Focus();
            e.MouseDevice.Capture(graphArea);


        }

        /// <summary>
        /// Always updates the crosshair. While dragging, it turns the pointer into a clamped anchor
        /// value, deletes the anchor if dragged well outside the plot, steps around neighbours on
        /// X, and queues a Modify request.
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            var vm = DataContext as PCUViewModel;
            // Holds the view model's shared lock for the whole update, so the anchor list is not
            // read mid-change by other code that takes it.
            lock (PCUViewModel.ThreadLock)
            {
                DrawMousePositionLine(false);

                // A snapshot of the anchors, so the loop below reads a stable list.
                var anchorPointList = AnchorPoints.ToList();
                if (isDragging)
                {
                    // Removing the grab offset keeps the anchor centre moving with the pointer.
                    var clickPos = Mouse.GetPosition(graphArea) - rectClickOffset;
                    var clickValue = ConvertPointToAnchorValue(clickPos);
                    // Dragging more than 5% past any edge counts as dragging the point off. For
                    // example, on a 200 px canvas that is 10 px outside.
                    var diff = 0.05;
                    // CanvasからはみでたらPointを削除
                    if (clickValue.X < -diff || (1.0 + diff) < clickValue.X || clickValue.Y < -diff || (1.0 + diff) < clickValue.Y)
                    {
                        // The first and last anchors are never removed this way; they fall through
                        // and are clamped instead.
                        if (vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex != 0 && vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex != anchorPointList.Count - 1)
                        {
                            isDragging = false;
                            vm.Properties.IsEditingCustomCurve = false;

                            DeleteAnchor();

                            // Releasing capture ends the gesture; later moves only update the
                            // crosshair.
                            graphArea.ReleaseMouseCapture();
                            return;
                        }
                    }

                    // The anchor is confined to the box set by the four levels.
                    var val_x = (float)(clickValue.X > WhiteIn ? WhiteIn : (clickValue.X < BlackIn ? BlackIn : clickValue.X));
                    var val_y = (float)(clickValue.Y > WhiteOut ? WhiteOut : (clickValue.Y < BlackOut ? BlackOut : clickValue.Y));

                    // X座標の移動先がほかのアンカーポイントと重ならないように
                    for (var index = 0; index < anchorPointList.Count; index++)
                    {
                        // Only other anchors count as neighbours.
                        if (vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex != index)
                        {
                            var target = anchorPointList[index];
                            // The minimum X gap is one step on the 0–255 scale.
                            var minDistance = 1.0 / 255.0;    // お互いの位置が
                            if (Math.Abs(target.X - val_x) < minDistance)     // X座標の差が1以下だったら
                            {
                                // A neighbour left of the drag start pushes the value just right
                                // of it. For example, a neighbour at 0.5 turns 0.502 into 0.5039.
                                if (target.X < modifyingValue.X)    // 現在差し示しているポイントよりも左にあって
                                {
                                    if (target.X + minDistance < WhiteIn)   // かつ 現在差し示しているポイントが白点よりも左にあって
                                    {
                                        val_x = (float)(target.X + minDistance);    // 左に寄せる
                                        break;
                                    }
                                }
                                else if (target.X > modifyingValue.X)  // 現在差し示しているポイントよりも右にあって
                                {
                                    // A neighbour right of the drag start pushes the value just
                                    // left of it, if that stays right of BlackIn.
                                    if (BlackIn < target.X - minDistance)   // かつ 現在差し示しているポイントが黒点よりも右にあるなら
                                    {
                                        val_x = (float)(target.X - minDistance);    // 右に寄せる
                                        break;
                                    }
                                }
                                // If the value cannot be moved off the neighbour, this move event
                                // is dropped and the anchor stays where it was.
                                return;
                            }
                        }
                    }

                    // Only the first conflicting neighbour is resolved before the request is
                    // queued.
                    vm.Properties.AnchorPointChangeRequestMgr.PushAnchorPointChangeRequest(modifyingIndex, AnchorPointChangeRequest.Type.Modify, modifyingValue, new PCUPoint(val_x, val_y));
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Adds a new anchor where the left button is pressed inside the level box, then starts
        /// dragging it at once.
        /// </summary>
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Focus goes to the canvas first, so arrow and Delete keys work even if the click adds
            // nothing.
            graphArea.Focus();

            var vm = DataContext as PCUViewModel;
            // Returns when the custom curve is off, there is no anchor list, or there are already
            // 20 anchors.
            if (vm.Properties.PictureControlParameters.UsingCustomCurve == false || AnchorPoints == null || AnchorPoints.Count >= 20) return;

            if (e.ChangedButton != MouseButton.Left)
                return;

            Point clickedPos;
            PCUPoint clickedValue;

            clickedPos = e.MouseDevice.GetPosition(graphArea);
            // The click position in normalized anchor space, checked against the levels below.
            clickedValue = ConvertPointToAnchorValue(clickedPos);

            // 黒点と白点の間でない場所をクリックした場合
            if (clickedValue.X < BlackIn || WhiteIn < clickedValue.X || clickedValue.Y < BlackOut || WhiteOut < clickedValue.Y)
                return;

            // Counts the anchors whose X is within one 0–255 step of the click.
            var overlappedNum = AnchorPoints.Select(p => new { p = p, dist = Math.Abs(p.X - clickedValue.X) }).Where(d => d.dist < (1.0 / 255.0)).Select(d => d.p).Count();
            if (overlappedNum > 0)
            {
                // Such a click is left unhandled and adds nothing.
                return;
            }
            e.Handled = true;
            // Capturing the canvas keeps the drag's move and up events arriving here.
            e.MouseDevice.Capture(graphArea);

            var anchorPointList = AnchorPoints.ToList();
            for (var i = 0; i < anchorPointList.Count; i++)
            {
                if (anchorPointList[i].X == clickedValue.X)
                {
                    vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex = i;
                    break;
                }
            }

            // Queues the add. The counter advances first, and the clicked value is sent as both
            // the old and the new point.
            vm.Properties.AnchorPointChangeRequestMgr.PushAnchorPointChangeRequest(++modifyingIndex, AnchorPointChangeRequest.Type.Add, clickedValue, clickedValue);

            // this value is used for drag offset
            modifyingValue = clickedValue;

            // The drag starts right away, so a press followed by a move both places and moves the
            // new point.
            isDragging = true;
            vm.Properties.IsEditingCustomCurve = true;

            if (onChanged != null)
                onChanged(this, EventArgs.Empty);
        }


        /// <summary>
        /// Clears the editing flag. It is invoked on the main window's dispatcher by the keyboard
        /// timer.
        /// </summary>
        private void EndEditingCustomCurve()
        {
            var vm = DataContext as PCUViewModel;
            vm.Properties.IsEditingCustomCurve = false;
        }


        /// <summary>
        /// Ends any drag. The last queued request already holds the final position, so nothing more
        /// is sent.
        /// </summary>
        private void graphArea_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var vm = DataContext as PCUViewModel;
            vm.Properties.IsEditingCustomCurve = false;
            isDragging = false;
            graphArea.ReleaseMouseCapture();
        }

        /// <summary>
        /// Leaving the graph hides the crosshair. If a drag is still active, the active anchor is
        /// deleted, unless it is an endpoint.
        /// </summary>
        private void graphArea_MouseLeave(object sender, MouseEventArgs e)
        {
            HideMousePositionLine();
            graphArea.ReleaseMouseCapture();

            if (isDragging)
            {
                var vm = DataContext as PCUViewModel;
                isDragging = false;
                vm.Properties.IsEditingCustomCurve = false;
                DeleteAnchor();
            }
            
        }

        /// <summary>
        /// Delete removes the selected anchor. The arrow keys move it one 0–255 step, and Left and
        /// Right skip over neighbours.
        /// </summary>
        private void graphArea_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DeleteAnchor();
            }
            else if (e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Left || e.Key == Key.Down)
            {
                var vm = DataContext as PCUViewModel;
                // A working copy with the selected point removed, so it does not collide with
                // itself.
                var anchorPointList = AnchorPoints.ToList();
                var selectedPoint = GetSelectedPoint();
                if (selectedPoint == null)
                    return;


                anchorPointList.Remove(selectedPoint);

                // The step is applied to a new point, so the selected anchor is unchanged until
                // the request is processed.
                var moved = new PCUPoint(selectedPoint.X, selectedPoint.Y);
                // Left and Right repeat their 1/255 step until the point is clear of every other
                // anchor, so they hop over a neighbour; Up and Down take their one step.
                do
                {
                    switch (e.Key)
                    {
                        case Key.Right: moved.X += 1.0f/255.0f; break;
                        case Key.Up: moved.Y += 1.0f / 255.0f; break;
                        case Key.Down: moved.Y -= 1.0f / 255.0f; break;
                        case Key.Left: moved.X -= 1.0f / 255.0f; break;
                    }
                } while ((e.Key == Key.Right || e.Key == Key.Left) && anchorPointList.Where(p=>Math.Abs(p.X - moved.X) < 1.0/255.0).Count() > 0);

                // キーボード操作で動かす先が制限区間外だったら終わり
                if (moved.X < 0 || 1 < moved.X || moved.Y < 0 || 1 < moved.Y)
                    return;


                // Sent with -1, not the drag counter, to mark a keyboard move. The move is not
                // clamped to the levels, only to 0–1.
                vm.Properties.AnchorPointChangeRequestMgr.PushAnchorPointChangeRequest(-1, AnchorPointChangeRequest.Type.Modify, selectedPoint, moved);

                // The editing flag stays set during a burst of keys and is cleared by the timer
                // one second after the last key.
                vm.Properties.IsEditingCustomCurve = true;
                e.Handled = true;

                // The timer is created on the first arrow key and reused after that.
                if (keyboardOperationTimer == null)
                {
                    keyboardOperationTimer = new System.Timers.Timer();
                    keyboardOperationTimer.Elapsed += timer_Elapsed;
                    keyboardOperationTimer.Interval = 1000.0;
                }
                // Stopping and restarting pushes the deadline back. For example, three presses 0.3
                // s apart end editing 1 s after the third.
                keyboardOperationTimer.Stop();
                keyboardOperationTimer.Start();

            }
        }

        private System.Timers.Timer keyboardOperationTimer;

        /// <summary>
        /// Runs on a thread-pool thread. The timer is stopped so it fires once per burst, and the
        /// flag is cleared through the main window's dispatcher.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            keyboardOperationTimer.Stop();
            Task.Run(async () => await App.AppMainWindow.Dispatcher.InvokeAsync(EndEditingCustomCurve));
        }
        #endregion Handling Events

        private void graphArea_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Reads IsChecked rather than assuming a check, so it sets None when the button is off.
        /// Turning one picker on turns the other off.
        /// </summary>
        private void blackPickerToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as PCUViewModel;
            if (blackPickerToggleButton.IsChecked == true)
            {
                whitePickerToggleButton.IsChecked = false;
                vm.Properties.PickerStatus = PCUViewModel_Properties.PickerMode.BlackPoint;
            }
            else
            {
                vm.Properties.PickerStatus = PCUViewModel_Properties.PickerMode.None;
            }
        }

        /// <summary>
        /// Mirror of the black picker: it unchecks the black button and sets WhitePoint, or sets
        /// None when turned off.
        /// </summary>
        private void whitePickerToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as PCUViewModel;
            if (whitePickerToggleButton.IsChecked == true)
            {
                blackPickerToggleButton.IsChecked = false;
                vm.Properties.PickerStatus = PCUViewModel_Properties.PickerMode.WhitePoint;
            }
            else
            {
                vm.Properties.PickerStatus = PCUViewModel_Properties.PickerMode.None;
            }
        }

        /// <summary>
        /// Lays out a 20 × 20 grid with every fifth line emphasised, then the frame. Lines are
        /// created on the first call and only repositioned on later ones.
        /// </summary>
        private void DrawGraphBase()
        {
            var line_num = 19;
            var emphasis = 5;

            var base_col = graphBaseWhiteBrush;
            var main_col = graphBaseMainBrush;
            var sub_col = graphBaseSubBrush;

            // 垂直線
            var gap = graphArea.ActualWidth / (line_num + 1);
            for (var i = 1; i <= line_num; i++)
            {
                Line line = null;
                // A line is created only when the list does not reach index i yet, and its color
                // is fixed at creation.
                if (gridLinesV.Count < i)
                {
                    line = new Line();
                    gridLinesV.Add(line);
                    graphArea.Children.Add(line);

                    line.Stroke = i % emphasis == 0 ? main_col : sub_col;
                }
                else
                {
                    line = gridLinesV[i - 1];
                }

                // Each pass repositions the line to the current size.
                line.X1 = i * gap;
                line.Y1 = 0;
                line.X2 = i * gap;
                line.Y2 = graphArea.ActualHeight;
            }

            // 水平線
            var heightgap = graphArea.ActualHeight / (line_num + 1);
            for (var i = 1; i <= line_num; i++)
            {
                Line line = null;
                if (gridLinesH.Count < i)
                {
                    line = new Line();
                    gridLinesH.Add(line);
                    graphArea.Children.Add(line);

                    // Horizontal lines follow the same emphasis rule, counted from the top.
                    line.Stroke = i % emphasis == 0 ? main_col : sub_col;
                }
                else
                {
                    line = gridLinesH[i - 1];
                }

                line.X1 = 0;
                line.Y1 = i * heightgap;
                line.X2 = graphArea.ActualWidth;
                line.Y2 = i * heightgap;
            }

            // 枠
            if (frame == null)
            {
                frame = new Rectangle();
                graphArea.Children.Add(frame);
            }

            // The frame shares the baseline's layer, below the level bands.
            frame.Width = graphArea.ActualWidth;
            frame.Height = graphArea.ActualHeight;
            frame.Stroke = base_col;
            frame.StrokeThickness = 1;

            Panel.SetZIndex(frame, zIndex_BaseLine);
        }

        #endregion

        #region カスタムカーブ有効化ボタン
        /// <summary>
        /// カスタムカーブの有効/無効が切り替わったときにピッカーを解除する
        /// </summary>
        private void CustomCurveEnableChanged(object sender, EventArgs e)
        {
            // Switching the custom curve drops both eyedroppers and the crosshair, so neither
            // stays tied to the old mode.
            var vm = DataContext as PCUViewModel;

            whitePickerToggleButton.IsChecked = false;
            blackPickerToggleButton.IsChecked = false;
            vm.Properties.PickerStatus = PCUViewModel_Properties.PickerMode.None;

            HideMousePositionLine();
        }

        #endregion

        #region ガンマ
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Any gamma slider move notifies listeners directly, without touching the view model.
            if (onChanged != null)
                onChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// ガンマのテキストボックスでキー入力があったとき
        /// </summary>
        private void GammaTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter validates the text (which may replace it with a bound), notifies listeners,
            // then stores the gamma and asks the view model to apply it.
            if (e.Key == Key.Return)
            {
                var valid = ValidateGammaTextValue();

                if (onChanged != null)
                    onChanged(this, EventArgs.Empty);

                // Selecting the text shows that it was corrected.
                if (!valid) gammaTextBox.SelectAll();


                var viewModel = DataContext as PCUViewModel;
                // The text is parsed again after validation, so it holds either the user's valid
                // value or the replacement text.
                viewModel.Properties.PictureControlParameters.LUTData.Gamma = Convert.ToDouble(gammaTextBox.Text);
                viewModel.UpdateGamma();
            }
        }

        /// <summary>
        /// ガンマのテキストボックスでフォーカスが切り替わったとき
        /// </summary>
        private void GammaTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // If the text is invalid, marking the preview event handled keeps focus in the box,
            // with the corrected text selected.
            if (!ValidateGammaTextValue())
            {
                gammaTextBox.SelectAll();
                e.Handled = true;
            }

            // The gamma is stored and applied whether the text was valid or was just corrected.
            var viewModel = DataContext as PCUViewModel;
            viewModel.Properties.PictureControlParameters.LUTData.Gamma = Convert.ToDouble(gammaTextBox.Text);
            viewModel.UpdateGamma();
        }

        /// <summary>
        /// ガンマのテキストボックスで入力された値が適切であるかを検証する
        /// </summary>
        /// <returns></returns>
        private bool ValidateGammaTextValue()
        {
            // Checks that the gamma text is a number within [0.05, 6.0], rewriting the text to the
            // violated bound, or to 1.00 if it does not parse. It returns false whenever it
            // rewrote the text.
            double val = 0;
            var valid = true;

            try
            {
                val = Convert.ToDouble(gammaTextBox.Text);
                // For example, "0.01" becomes "0.05" and "7" becomes "6.00", and both return
                // false.
                if (val < 0.05)
                {
                    gammaTextBox.Text = "0.05";
                    valid = false;
                }
                else if (val > 6.0)
                {
                    gammaTextBox.Text = "6.00";
                    valid = false;
                }
            }
            catch (Exception)
            {
                gammaTextBox.Text = "1.00";
                valid = false;
            }

            return valid;
        }

        #endregion

    }
}
