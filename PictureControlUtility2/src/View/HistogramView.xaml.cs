/*
 * Draws a histogram of image channel counts as filled polygons over a four-by-four grid inside a
 * floating window, and lets a combo box choose which curves show. A change to the histogram data
 * property, to the display mode or to the drawing area's size leads to DrawHistogram.
 * DrawHistogram reads the counts from the data context's view model, rebuilds every polygon, and
 * then shows only the ones for the current mode. DisplayMode and the combo box's selected index
 * are kept in step in both directions; WPF runs the mode's change callback only when the value
 * actually changes, so the two setters stop after one round. ConvertX and ConvertY scale bin
 * numbers and counts to the area's actual pixel size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace PictureControlUtility2.View
{
    public partial class HistogramView : FloatingWindow
    {
        /// <summary>
        /// Close item for the context menu, built in code and appended after a separator to the
        /// items the menu already has.
        /// </summary>
        private MenuItem closeMenu;
        public HistogramView()
        {
            this.InitializeComponent();
            // Size limits for the floating window; the expanded height equals the minimum height
            // of 190.
            FloatingWindowMinWidth = 220;
            FloatingWindowMinHeight = 190;
            FloatingWindowMaxWidth = 512;
            FloatingWindowMaxHeight = 512;
            FloatingWindowClosingHeight = 25;
            FloatingWindowExpandedHeight = 190;

            // The brushes and polygons are field initializers, which run before this constructor
            // body, so they already exist here.
            polygon_R.Fill = brushR;
            polygon_G.Fill = brushG;
            polygon_B.Fill = brushB;
            polygon_RG.Fill = brushRG;
            polygon_GB.Fill = brushGB;
            polygon_BR.Fill = brushBR;
            polygon_RGB.Fill = brushRGB;
            polygon_Brightness.Fill = brushBrightness;
            // Three grid lines in each direction split the area into four bands. Only their
            // strokes are set here; DrawHistogram sets their positions because those depend on the
            // area's size.
            for (int i = 0; i < 3; i++)
            {
                meshLineH.Add(new Line());
                meshLineV.Add(new Line());
                meshLineH[i].Stroke = new SolidColorBrush(Color.FromArgb(255, 192, 192, 192));
                meshLineV[i].Stroke = new SolidColorBrush(Color.FromArgb(255, 192, 192, 192));
                histogramArea.Children.Add(meshLineV[i]);
                histogramArea.Children.Add(meshLineH[i]);
            }
            // At equal z-index, children added later are drawn on top. So the polygons cover the
            // grid, and the mixed-colour overlap polygons cover the single-channel ones where
            // channels coincide.
            histogramArea.Children.Add(polygon_R);
            histogramArea.Children.Add(polygon_G);
            histogramArea.Children.Add(polygon_B);
            histogramArea.Children.Add(polygon_RG);
            histogramArea.Children.Add(polygon_GB);
            histogramArea.Children.Add(polygon_BR);
            histogramArea.Children.Add(polygon_RGB);
            histogramArea.Children.Add(polygon_Brightness);
            // Selecting the first item raises SelectionChanged, which sets DisplayMode to RGB;
            // that is already the default, so no mode callback follows.
            comboBox.SelectedIndex = 0;

            FloatPanel = FloatGrid;
            DockPanel = DockGrid;
            contextMenu.Items.Add(new Separator());
            closeMenu = new MenuItem();
            // The header text is looked up by key from the app's localized strings.
            closeMenu.Header = App.GetLang().GetLocalizedString("IDS_PCU_FLOATINGWINDOW_CLOSE");
            closeMenu.Click += closeMenu_Click;
            contextMenu.Items.Add(closeMenu);
            FloatingWindowDragging += new FloatWindowDraggingEventHandler(HistogramView_FloatingWindowDragging);
        }

        void HistogramView_FloatingWindowDragging(object sender, EventArgs e)
        {
            // Closes any open drop-down of the mode selector when the window is dragged, then
            // forces a layout pass at once.
            comboBox.IsDropDownOpen = false;
            this.UpdateLayout();
        }

        void closeMenu_Click(object sender, RoutedEventArgs e)
        {
            // Hides the histogram through the view model's visibility flag; the data context must
            // be a PCUViewModel for this to work.
            PCUViewModel pcuViewModel = this.DataContext as PCUViewModel;
            pcuViewModel.Properties.IsHistogramVisible = false;
        }

        /// <summary>
        /// One fill colour per channel, plus yellow, cyan and magenta where two channels overlap
        /// and white where all three do. Brightness is also white, but it is never shown together
        /// with the RGB set.
        /// </summary>
        private Brush brushR = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
        private Brush brushG = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));
        private Brush brushB = new SolidColorBrush(Color.FromArgb(255, 0, 0, 255));
        private Brush brushRG = new SolidColorBrush(Color.FromArgb(255, 255, 255, 0));
        private Brush brushGB = new SolidColorBrush(Color.FromArgb(255, 0, 255, 255));
        private Brush brushBR = new SolidColorBrush(Color.FromArgb(255, 255, 0, 255));
        private Brush brushRGB = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        private Brush brushBrightness = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        /// <summary>
        /// One polygon per curve. Each polygon is reused across redraws: its points are cleared and
        /// rebuilt every time.
        /// </summary>
        private Polygon polygon_R = new Polygon();
        private Polygon polygon_G = new Polygon();
        private Polygon polygon_B = new Polygon();
        private Polygon polygon_RG = new Polygon();
        private Polygon polygon_GB = new Polygon();
        private Polygon polygon_BR = new Polygon();
        private Polygon polygon_RGB = new Polygon();
        private Polygon polygon_Brightness = new Polygon();

        /// <summary>
        /// Three vertical and three horizontal grid lines, indexed together in the constructor and
        /// in DrawHistogram.
        /// </summary>
        private List<Line> meshLineV = new List<Line>();
        private List<Line> meshLineH = new List<Line>();

        /// <summary>
        /// ヒストグラムデータのプロパティ
        /// </summary>
        public static readonly DependencyProperty HistogramDataProperty =
           DependencyProperty.Register("HistogramData",
               typeof(pcu.MANAGED_HISTOGRAM_DATA), typeof(HistogramView),
               new PropertyMetadata(null, OnHistogramDataChanged));
        public pcu.MANAGED_HISTOGRAM_DATA HistogramData
        {
            get { return (pcu.MANAGED_HISTOGRAM_DATA)GetValue(HistogramDataProperty); }
            set { SetValue(HistogramDataProperty, value); }
        }
        private static void OnHistogramDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            HistogramView histogramView = obj as HistogramView;
            // The new value is not passed on, because DrawHistogram reads the counts from the view
            // model's properties; this callback only triggers a redraw.
            histogramView.DrawHistogram();
        }

        /// <summary>
        /// The two switches below map these values to combo box indexes 0 to 4 in this order, so
        /// the selector's items must be listed in the same order.
        /// </summary>
        public enum HistogramDisplayMode
        {
            RGB, R, G, B, Brightness
        }

        /// <summary>
        /// 表示モードのプロパティ
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode",
                typeof(HistogramDisplayMode), typeof(HistogramView),
                new PropertyMetadata(HistogramDisplayMode.RGB, OnDisplayModeChanged));
        public HistogramDisplayMode DisplayMode
        {
            get { return (HistogramDisplayMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }
        private static void OnDisplayModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            HistogramView histogramView = obj as HistogramView;
            HistogramDisplayMode mode = (HistogramDisplayMode)e.NewValue;
            // Copies the mode into the combo box. When the change came from the combo box, the
            // index is already equal, so no second selection event fires.
            switch (mode)
            {
                case HistogramDisplayMode.RGB:
                    histogramView.comboBox.SelectedIndex = 0;
                    break;
                case HistogramDisplayMode.R:
                    histogramView.comboBox.SelectedIndex = 1;
                    break;
                case HistogramDisplayMode.G:
                    histogramView.comboBox.SelectedIndex = 2;
                    break;
                case HistogramDisplayMode.B:
                    histogramView.comboBox.SelectedIndex = 3;
                    break;
                case HistogramDisplayMode.Brightness:
                    histogramView.comboBox.SelectedIndex = 4;
                    break;
            }
            // Redraws every time, because which polygons are visible for a mode is decided only at
            // the end of DrawHistogram.
            histogramView.DrawHistogram();
        }

        /// <summary>
        /// レイアウト変更時に呼ばれるイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void histogramArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every coordinate is an absolute pixel value taken from the area's actual size, so a
            // size change needs a full rebuild.
            DrawHistogram();
        }

        /// <summary>
        /// ヒストグラムの表示モードが変更されたときに呼ばれるイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1, meaning no selection, falls to the default case and leaves the mode
            // unchanged.
            switch (comboBox.SelectedIndex)
            {
                case 0:
                    DisplayMode = HistogramDisplayMode.RGB;
                    break;
                case 1:
                    DisplayMode = HistogramDisplayMode.R;
                    break;
                case 2:
                    DisplayMode = HistogramDisplayMode.G;
                    break;
                case 3:
                    DisplayMode = HistogramDisplayMode.B;
                    break;
                case 4:
                    DisplayMode = HistogramDisplayMode.Brightness;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ヒストグラムを描画する。
        /// </summary>
        private void DrawHistogram()
        {
            PCUViewModel pcuViewModel = this.DataContext as PCUViewModel;
            // Draws nothing until a view model with histogram data is present, and any points from
            // an earlier draw stay as they are.
            if (pcuViewModel == null || pcuViewModel.Properties.HistogramData == null)
                return;

            // For example, a width of 200 gives vertical lines at x = 50, 100 and 150. The lines
            // run from 1 to size minus 1, one pixel in from each edge.
            double unitHeight = histogramArea.ActualHeight / 4;
            double unitWidth = histogramArea.ActualWidth / 4;
            for (int i = 0; i < 3; i++)
            {
                meshLineV[i].X1 = unitWidth * (i + 1);
                meshLineV[i].X2 = unitWidth * (i + 1);
                meshLineV[i].Y1 = 1;
                meshLineV[i].Y2 = histogramArea.ActualHeight - 1;
                meshLineH[i].X1 = 1;
                meshLineH[i].X2 = histogramArea.ActualWidth - 1;
                meshLineH[i].Y1 = unitHeight * (i + 1);
                meshLineH[i].Y2 = unitHeight * (i + 1);
            }

            // The loop below runs over the length of All and indexes R, G and B at each i, so
            // those arrays must be at least as long. The derived arrays are sized from R and All,
            // so all the arrays should have the same length.
            uint[] all = pcuViewModel.Properties.HistogramData.All;
            uint[] r = pcuViewModel.Properties.HistogramData.R;
            uint[] g = pcuViewModel.Properties.HistogramData.G;
            uint[] b = pcuViewModel.Properties.HistogramData.B;
            uint[] brightness = pcuViewModel.Properties.HistogramData.Brightness;
            uint[] rg = new uint[r.Count()];
            uint[] gb = new uint[r.Count()];
            uint[] br = new uint[r.Count()];
            uint[] rgb = new uint[all.Count()];
            for (int i = 0; i < all.Length; i++)
            {
                // The smaller of two counts is the height up to which both channel areas overlap.
                // For example, r=40, g=25, b=10 gives rg=25, gb=10, br=10 and rgb=10. Drawn on
                // top, yellow fills up to 25 and white up to 10.
                rg[i] = Math.Min(r[i], g[i]);
                gb[i] = Math.Min(g[i], b[i]);
                br[i] = Math.Min(b[i], r[i]);
                rgb[i] = Math.Min(rg[i], gb[i]);
            }

            int maxVal = (int)all.Select(p => p).Max();
            int brightnessMax= (int)brightness.Select(p => p).Max();
            // The vertical scale is the largest count among R, G, B and brightness, so the tallest
            // of these curves reaches the top edge. Overlap values never exceed their channels, so
            // they stay in range too.
            maxVal = Math.Max((int)r.Select(p => p).Max(), brightnessMax);
            maxVal = Math.Max((int)g.Select(p => p).Max(), maxVal);
            maxVal = Math.Max((int)b.Select(p => p).Max(), maxVal);

            // Points are rebuilt from scratch so that a size or data change leaves no stale
            // vertices.
            polygon_R.Points.Clear();
            polygon_G.Points.Clear();
            polygon_B.Points.Clear();
            polygon_RG.Points.Clear();
            polygon_GB.Points.Clear();
            polygon_BR.Points.Clear();
            polygon_RGB.Points.Clear();
            polygon_Brightness.Points.Clear();

            // Each outline starts at the bottom-left corner and ends at the bottom-right point
            // added after the loop. This closes the fill along the baseline instead of joining the
            // last bin straight back to the first.
            polygon_R.Points.Add(new Point(ConvertX(0), ConvertY(0, maxVal)));
            polygon_G.Points.Add(new Point(ConvertX(0), ConvertY(0, maxVal)));
            polygon_B.Points.Add(new Point(ConvertX(0), ConvertY(0, maxVal)));
            polygon_RG.Points.Add(new Point(ConvertX(0), ConvertY(0, maxVal)));
            polygon_GB.Points.Add(new Point(ConvertX(0), ConvertY(0, maxVal)));
            polygon_BR.Points.Add(new Point(ConvertX(0), ConvertY(0, maxVal)));
            polygon_RGB.Points.Add(new Point(ConvertX(0), ConvertY(0, maxVal)));
            polygon_Brightness.Points.Add(new Point(ConvertX(0), ConvertY(0, maxVal)));

            // Adds one point per bin at the bin's left edge. With 256 bins, the last point lands
            // at 255/256 of the width.
            for (int i = 0; i < r.Count(); i++)
            {
                Point newValueR = new Point();
                newValueR.X = ConvertX(i);
                newValueR.Y = ConvertY((int)r[i], maxVal);
                polygon_R.Points.Add(newValueR);

                Point newValueG = new Point();
                newValueG.X = ConvertX(i);
                newValueG.Y = ConvertY((int)g[i], maxVal);
                polygon_G.Points.Add(newValueG);

                Point newValueB = new Point();
                newValueB.X = ConvertX(i);
                newValueB.Y = ConvertY((int)b[i], maxVal);
                polygon_B.Points.Add(newValueB);

                Point newValueRG = new Point();
                newValueRG.X = ConvertX(i);
                newValueRG.Y = ConvertY((int)rg[i], maxVal);
                polygon_RG.Points.Add(newValueRG);

                Point newValueGB = new Point();
                newValueGB.X = ConvertX(i);
                newValueGB.Y = ConvertY((int)gb[i], maxVal);
                polygon_GB.Points.Add(newValueGB);

                Point newValueBR = new Point();
                newValueBR.X = ConvertX(i);
                newValueBR.Y = ConvertY((int)br[i], maxVal);
                polygon_BR.Points.Add(newValueBR);

                Point newValueRGB = new Point();
                newValueRGB.X = ConvertX(i);
                newValueRGB.Y = ConvertY((int)rgb[i], maxVal);
                polygon_RGB.Points.Add(newValueRGB);

                Point newValueBrightness = new Point();
                newValueBrightness.X = ConvertX(i);
                newValueBrightness.Y = ConvertY((int)brightness[i], maxVal);

                polygon_Brightness.Points.Add(newValueBrightness);
            }

            // ConvertX(256) equals the full width, so this closing point sits at the bottom-right
            // corner.
            polygon_R.Points.Add(new Point(ConvertX(256), ConvertY(0, maxVal)));
            polygon_G.Points.Add(new Point(ConvertX(256), ConvertY(0, maxVal)));
            polygon_B.Points.Add(new Point(ConvertX(256), ConvertY(0, maxVal)));
            polygon_RG.Points.Add(new Point(ConvertX(256), ConvertY(0, maxVal)));
            polygon_GB.Points.Add(new Point(ConvertX(256), ConvertY(0, maxVal)));
            polygon_BR.Points.Add(new Point(ConvertX(256), ConvertY(0, maxVal)));
            polygon_RGB.Points.Add(new Point(ConvertX(256), ConvertY(0, maxVal)));
            polygon_Brightness.Points.Add(new Point(ConvertX(256), ConvertY(0, maxVal)));

            // Hides every polygon first, then shows the current mode's set. RGB mode shows the
            // three channels and the four overlaps, while brightness is shown alone.
            polygon_R.Visibility = System.Windows.Visibility.Collapsed;
            polygon_G.Visibility = System.Windows.Visibility.Collapsed;
            polygon_B.Visibility = System.Windows.Visibility.Collapsed;
            polygon_RG.Visibility = System.Windows.Visibility.Collapsed;
            polygon_GB.Visibility = System.Windows.Visibility.Collapsed;
            polygon_BR.Visibility = System.Windows.Visibility.Collapsed;
            polygon_RGB.Visibility = System.Windows.Visibility.Collapsed;
            polygon_Brightness.Visibility = System.Windows.Visibility.Collapsed;
            switch (DisplayMode)
            {
                case HistogramDisplayMode.RGB:
                    polygon_R.Visibility = System.Windows.Visibility.Visible;
                    polygon_G.Visibility = System.Windows.Visibility.Visible;
                    polygon_B.Visibility = System.Windows.Visibility.Visible;
                    polygon_RG.Visibility = System.Windows.Visibility.Visible;
                    polygon_GB.Visibility = System.Windows.Visibility.Visible;
                    polygon_BR.Visibility = System.Windows.Visibility.Visible;
                    polygon_RGB.Visibility = System.Windows.Visibility.Visible;
                    break;
                case HistogramDisplayMode.R:
                    polygon_R.Visibility = System.Windows.Visibility.Visible;
                    break;
                case HistogramDisplayMode.G:
                    polygon_G.Visibility = System.Windows.Visibility.Visible;
                    break;
                case HistogramDisplayMode.B:
                    polygon_B.Visibility = System.Windows.Visibility.Visible;
                    break;
                case HistogramDisplayMode.Brightness:
                    polygon_Brightness.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// グラフ座標をX座標に変換する。
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private double ConvertX(int i)
        {
            // Each of the 256 bins gets width/256 pixels. For example, with a width of 512, bin
            // 128 maps to x = 256.
            return i * histogramArea.ActualWidth / 256;
        }

        /// <summary>
        /// グラフ座標をY座標に変換する。
        /// </summary>
        /// <param name="i"></param>
        /// <param name="maxVal"></param>
        /// <returns></returns>
        private double ConvertY(int i, int maxVal)
        {
            double height = histogramArea.ActualHeight;
            // WPF's Y axis grows downward, so the ratio is flipped: a count of 0 maps to the
            // bottom and maxVal to the top. For example, height 160, maxVal 1000 and count 250
            // give a ratio of 0.25 and y = 120. When maxVal is 0, a zero count divides to NaN.
            double ratio = (double)i / (double)maxVal;

            return (1 - ratio) * height;
        }
    }
}
