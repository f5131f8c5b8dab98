/*
 * Code-behind for a WPF panel that shows an adjusted image and an original image, each in its own
 * ScrollViewer. Dragging with the left button pans a viewer by capturing the mouse and keeping the
 * last pointer position, and the two viewers copy each other's scroll offsets so both show the
 * same area. The adjusted viewer also stores the visible center as a ratio of the canvas size in
 * the view model, so the same point stays centered when a zoom changes the extent. While a black
 * or white point picker mode is active, clicks run the tone-curve picker command instead of
 * panning. The panel also opens and closes a full-screen window and refreshes the monitor color
 * profile path when the main window moves or the full-screen grid lays out again. Most handlers
 * expect DataContext to be a PCUViewModel.
 */
using pcu;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PictureControlUtility2.View
{
    /// <summary>
    /// 画像プレビューのパネルクラス
    /// </summary>
    public partial class MainWindowPreviewPanel : UserControl
    {
        /// <summary>
        /// Explicit int values; the three mode click handlers write these into
        /// Properties.PreviewMode.
        /// </summary>
        public enum PreviewMode : int
        {
            Single = 0,
            DoubleHorizontal = 1,
            DoubleVertical = 2
        }

        public enum CompareTarget : int
        {
            BeforeAdjust = 0,
            CameraAdjust = 1,
            Base = 2
        }

        // ドラッグ用座標保存
        private Point? lastDragPoint = null;    // 補正後画像用
        /// <summary>
        /// Each drag point is non-null only while a pan is in progress on its viewer: set on button
        /// down, cleared on button up, and MouseMove pans only while it holds a value.
        /// </summary>
        private Point? lastDragPointOriginal = null;    // オリジナル画像用

        /// <summary>
        /// The default of -1 means no piccon is selected; OnCurrentPicconIDChanged reacts to every
        /// change.
        /// </summary>
        public static readonly DependencyProperty CurrentPicconIDProperty =
            DependencyProperty.Register("CurrentPicconID", typeof(int), typeof(MainWindowPreviewPanel),
            new PropertyMetadata(-1, OnCurrentPicconIDChanged));
        public int CurrentPicconID
        {
            get { return (int)GetValue(CurrentPicconIDProperty); }
            set { SetValue(CurrentPicconIDProperty, value); }
        }
        /// <summary>
        /// Reads the view model from the main window's DataContext, not this control's. The value
        /// -1 turns text multi-selection off, and any other ID turns it on.
        /// </summary>
        private static void OnCurrentPicconIDChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            PCUViewModel viewModel = App.AppMainWindow.DataContext as PCUViewModel;
            // テキスト編集部がピコン非選択のとき編集不可能にする
            if ((int)e.NewValue == -1)
                viewModel.Properties.IsTextMultiSelectionEnabled = false;
            else
                viewModel.Properties.IsTextMultiSelectionEnabled = true;
        }

        /// <summary>
        /// The Preview (tunneling) mouse-down event lets the panel see a press before child
        /// elements handle it. Only the adjusted viewer reports its size to the view model.
        /// </summary>
        public MainWindowPreviewPanel()
        {
            InitializeComponent();
            AdjustedImage_ScrollViewer.ScrollChanged += new ScrollChangedEventHandler(AdjustedImage_ScrollViewer_ScrollChanged);
            AdjustedImage_ScrollViewer.SizeChanged += new SizeChangedEventHandler(AdjustedImage_ScrollViewer_SizeChanged);
            AdjustedImage_ScrollViewer.MouseLeftButtonUp += new MouseButtonEventHandler(AdjustedImage_ScrollViewer_MouseLeftButtonUp);
            AdjustedImage_ScrollViewer.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(AdjustedImage_ScrollViewer_PreviewMouseLeftButtonDown);
            AdjustedImage_ScrollViewer.MouseMove += new MouseEventHandler(AdjustedImage_ScrollViewer_MouseMove);

            OriginalImage_ScrollViewer.ScrollChanged += new ScrollChangedEventHandler(OriginalImage_ScrollViewer_ScrollChanged);
            OriginalImage_ScrollViewer.MouseLeftButtonUp += new MouseButtonEventHandler(OriginalImage_ScrollViewer_MouseLeftButtonUp);
            OriginalImage_ScrollViewer.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OriginalImage_ScrollViewer_PreviewMouseLeftButtonDown);
            OriginalImage_ScrollViewer.MouseMove += new MouseEventHandler(OriginalImage_ScrollViewer_MouseMove);
        }

        /// <summary>
        /// Subscribing on Loaded means App.AppMainWindow already exists, so moving the main window
        /// triggers a monitor profile check.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            App.AppMainWindow.LocationChanged += new EventHandler(AppMainWindow_LocationChanged);
        }

        private void SetPreviewModeButton()
        {
        }

        /// <summary>
        /// Pans by the pointer movement since the last event. Subtracting the delta makes the
        /// content follow the pointer: dragging right 10 px from offset 100 scrolls to 90. The
        /// stored point is updated on each move, so every step uses only the newest movement.
        /// </summary>
        private void AdjustedImage_ScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (lastDragPoint != null)
            {
                var newDragPoint = e.GetPosition(AdjustedImage_ScrollViewer);
                var deltaX = newDragPoint.X - lastDragPoint.Value.X;
                var deltaY = newDragPoint.Y - lastDragPoint.Value.Y;

                lastDragPoint = newDragPoint;

                AdjustedImage_ScrollViewer.ScrollToHorizontalOffset(AdjustedImage_ScrollViewer.HorizontalOffset - deltaX);
                AdjustedImage_ScrollViewer.ScrollToVerticalOffset(AdjustedImage_ScrollViewer.VerticalOffset - deltaY);
            }
        }

        /// <summary>
        /// In picker mode the press goes to the picker command and no drag starts. Otherwise a drag
        /// starts only inside the viewport, which leaves presses on the scroll bars to the
        /// ScrollViewer. Capturing the mouse keeps MouseMove and button-up events coming when the
        /// pointer leaves the viewer.
        /// </summary>
        private void AdjustedImage_ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            if (viewModel.Properties.PickerStatus != PCUViewModel_Properties.PickerMode.None)
            {
                DoPickerCommand();
                return;
            }

            var point = e.GetPosition(AdjustedImage_ScrollViewer);
            if (point.X <= AdjustedImage_ScrollViewer.ViewportWidth && point.Y < AdjustedImage_ScrollViewer.ViewportHeight)
            {
                AdjustedImage_ScrollViewer.Cursor = Cursors.ScrollAll;
                lastDragPoint = point;
                Mouse.Capture(AdjustedImage_ScrollViewer);
            }
        }

        /// <summary>
        /// In picker mode the handler returns without changing anything; a press in that mode never
        /// started a drag, so there is no capture to release.
        /// </summary>
        private void AdjustedImage_ScrollViewer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            if (viewModel.Properties.PickerStatus != PCUViewModel_Properties.PickerMode.None)
            {
                return;
            }

            AdjustedImage_ScrollViewer.Cursor = Cursors.Arrow;
            AdjustedImage_ScrollViewer.ReleaseMouseCapture();
            lastDragPoint = null;
        }

        /// <summary>
        /// Same panning as the adjusted viewer, using its own drag point. The resulting scroll is
        /// then copied to the adjusted viewer by OriginalImage_ScrollViewer_ScrollChanged.
        /// </summary>
        private void OriginalImage_ScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (lastDragPointOriginal != null)
            {
                var newDragPoint = e.GetPosition(OriginalImage_ScrollViewer);
                var deltaX = newDragPoint.X - lastDragPointOriginal.Value.X;
                var deltaY = newDragPoint.Y - lastDragPointOriginal.Value.Y;

                lastDragPointOriginal = newDragPoint;

                OriginalImage_ScrollViewer.ScrollToHorizontalOffset(OriginalImage_ScrollViewer.HorizontalOffset - deltaX);
                OriginalImage_ScrollViewer.ScrollToVerticalOffset(OriginalImage_ScrollViewer.VerticalOffset - deltaY);
            }
        }

        /// <summary>
        /// Same rules as the adjusted viewer's mouse-down: picker mode runs the picker command, and
        /// otherwise a drag starts only inside the viewport.
        /// </summary>
        private void OriginalImage_ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            if (viewModel.Properties.PickerStatus != PCUViewModel_Properties.PickerMode.None)
            {
                DoPickerCommand();
                return;
            }

            var point = e.GetPosition(OriginalImage_ScrollViewer);
            if (point.X <= OriginalImage_ScrollViewer.ViewportWidth && point.Y < OriginalImage_ScrollViewer.ViewportHeight)
            {
                OriginalImage_ScrollViewer.Cursor = Cursors.ScrollAll;
                lastDragPointOriginal = point;
                Mouse.Capture(OriginalImage_ScrollViewer);
            }
        }

        private void OriginalImage_ScrollViewer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            if (viewModel.Properties.PickerStatus != PCUViewModel_Properties.PickerMode.None)
            {
                return;
            }

            OriginalImage_ScrollViewer.Cursor = Cursors.Arrow;
            OriginalImage_ScrollViewer.ReleaseMouseCapture();
            lastDragPointOriginal = null;
        }

        /// <summary>
        /// Pushes the viewer's rendered size into the main window's view model. The null check
        /// covers the case where that DataContext is not yet a PCUViewModel.
        /// </summary>
        private void AdjustedImage_ScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PCUViewModel viewModel = App.AppMainWindow.DataContext as PCUViewModel;
            if (viewModel != null)
            {
                viewModel.Properties.AdjustedImagePreviewSize = new Size(AdjustedImage_ScrollViewer.ActualWidth, AdjustedImage_ScrollViewer.ActualHeight);
            }
        }

        /// <summary>
        /// First copies this offset to the original viewer, then keeps ImageCenterRatio up to date.
        /// </summary>
        private void AdjustedImage_ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            if (viewModel != null)
            {
                OriginalImage_ScrollViewer.ScrollToHorizontalOffset(AdjustedImage_ScrollViewer.ContentHorizontalOffset);
                OriginalImage_ScrollViewer.ScrollToVerticalOffset(AdjustedImage_ScrollViewer.ContentVerticalOffset);
            }
            if (viewModel == null)
            {
                return;
            }

            // With automatic zoom the image is fitted, so the center is fixed at the middle.
            if (viewModel.Properties.IsZoomAuto)
            {
                viewModel.Properties.ImageCenterRatio = new Point(0.5, 0.5);
                return;
            }

            // Extent unchanged means a plain scroll; movements under 1 px are ignored. The ratio
            // is (offset + half the viewer size) / canvas size. For example, offset 300, width 400
            // and canvas 1000 give (300 + 200) / 1000 = 0.5.
            if (e.ExtentHeightChange == 0 && e.ExtentWidthChange == 0)
            {
                if (Math.Abs(e.HorizontalChange) >= 1 || Math.Abs(e.VerticalChange) >= 1)
                {
                    double centerX = AdjustedImage_ScrollViewer.HorizontalOffset + AdjustedImage_ScrollViewer.ActualWidth / 2.0;
                    double centerY = AdjustedImage_ScrollViewer.VerticalOffset + AdjustedImage_ScrollViewer.ActualHeight / 2.0;
                    viewModel.Properties.ImageCenterRatio = new Point(centerX / adjustedImageCanvas.ActualWidth, centerY / adjustedImageCanvas.ActualHeight);
                }
            }
            else if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
            {
                // Extent changed means a zoom, so the offset is rebuilt from the stored ratio to
                // keep the same point centered. For example, ratio 0.5 on a 2000 px canvas with a
                // 400 px viewer gives 1000 - 200 = 800.
                AdjustedImage_ScrollViewer.ScrollToHorizontalOffset(adjustedImageCanvas.ActualWidth * viewModel.Properties.ImageCenterRatio.X - AdjustedImage_ScrollViewer.ActualWidth / 2.0);
                AdjustedImage_ScrollViewer.ScrollToVerticalOffset(adjustedImageCanvas.ActualHeight * viewModel.Properties.ImageCenterRatio.Y - AdjustedImage_ScrollViewer.ActualHeight / 2.0);
            }
        }
        /// <summary>
        /// Copies offsets back to the adjusted viewer only while the original viewer is visible and
        /// actually moved. Once both offsets match, the copied call causes no further change, so
        /// the two viewers do not keep updating each other.
        /// </summary>
        private void OriginalImage_ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            if (viewModel != null)
            {
                if (OriginalImage_ScrollViewer.Visibility == Visibility.Visible)
                {
                    if (e.HorizontalChange != 0 || e.VerticalChange != 0)
                    {
                        AdjustedImage_ScrollViewer.ScrollToHorizontalOffset(OriginalImage_ScrollViewer.ContentHorizontalOffset);
                        AdjustedImage_ScrollViewer.ScrollToVerticalOffset(OriginalImage_ScrollViewer.ContentVerticalOffset);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a modal dialog owned by the main window and sharing this panel's view model; the
        /// call blocks until the dialog closes.
        /// </summary>
        private void PreviewAdjustment_Button_Click(object sender, RoutedEventArgs e)
        {
            PreviewAdjustmentWindow window = new PreviewAdjustmentWindow();
            window.DataContext = this.DataContext;
            window.Owner = App.AppMainWindow;
            window.ShowDialog();
        }

        /// <summary>
        /// Rotation runs through the view model's command, and only when CanExecute allows it.
        /// </summary>
        private void RotateCCW_Clicked(object sender, RoutedEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            if (viewModel.PreviewRotateCCW.CanExecute(null))
            {
                viewModel.PreviewRotateCCW.Execute(null);
            }
        }

        private void RotateCW_Clicked(object sender, RoutedEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            if (viewModel.PreviewRotateCW.CanExecute(null))
            {
                viewModel.PreviewRotateCW.Execute(null);
            }
        }

        /// <summary>
        /// Each mode button writes its PreviewMode value into the view model and then calls
        /// SetPreviewModeButton.
        /// </summary>
        private void SingleMode_Clicked(object sender, RoutedEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            viewModel.Properties.PreviewMode = MainWindowPreviewPanel.PreviewMode.Single;
            SetPreviewModeButton();
        }
        private void DoubleHorizontalMode_Clicked(object sender, RoutedEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            viewModel.Properties.PreviewMode = MainWindowPreviewPanel.PreviewMode.DoubleHorizontal;
            SetPreviewModeButton();
        }
        private void DoubleVerticalMode_Clicked(object sender, RoutedEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            viewModel.Properties.PreviewMode = MainWindowPreviewPanel.PreviewMode.DoubleVertical;
            SetPreviewModeButton();
        }

        /// <summary>
        /// Stores the pointer position in canvas coordinates for the view model. The canvas shows a
        /// picker cursor for BlackPoint or WhitePoint and an arrow when no picker is active; any
        /// other picker mode leaves the cursor as it was.
        /// </summary>
        private void OriginalImage_MouseMove(object sender, MouseEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            viewModel.Properties.MousePointOnImage = e.GetPosition(originalImageCanvas);
            if (viewModel.Properties.PickerStatus != PCUViewModel_Properties.PickerMode.None)
            {
                if (viewModel.Properties.PickerStatus == PCUViewModel_Properties.PickerMode.BlackPoint)
                {
                    originalImageCanvas.Cursor = CustomCursor.BlackPointCursor();
                }
                else if (viewModel.Properties.PickerStatus == PCUViewModel_Properties.PickerMode.WhitePoint)
                {
                    originalImageCanvas.Cursor = CustomCursor.WhitePointCursor();
                }
            }
            else
            {
                originalImageCanvas.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Same as the original image handler, but uses coordinates and the cursor of the adjusted
        /// canvas.
        /// </summary>
        private void AdjustedImage_MouseMove(object sender, MouseEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            viewModel.Properties.MousePointOnImage = e.GetPosition(adjustedImageCanvas);
            if (viewModel.Properties.PickerStatus != PCUViewModel_Properties.PickerMode.None)
            {
                if (viewModel.Properties.PickerStatus == PCUViewModel_Properties.PickerMode.BlackPoint)
                {
                    adjustedImageCanvas.Cursor = CustomCursor.BlackPointCursor();
                }
                else if (viewModel.Properties.PickerStatus == PCUViewModel_Properties.PickerMode.WhitePoint)
                {
                    adjustedImageCanvas.Cursor = CustomCursor.WhitePointCursor();
                }
            }
            else
            {
                adjustedImageCanvas.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Leaving either image clears both the pixel data and the pointer position, so nothing is
        /// reported for a pixel no longer under the pointer.
        /// </summary>
        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            viewModel.Properties.PixelData = null;
            viewModel.Properties.MousePointOnImage = null;
        }

        /// <summary>
        /// Runs ToneCurvePicker with a null parameter, and only when the command reports it can
        /// execute.
        /// </summary>
        private void DoPickerCommand()
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            if (viewModel.ToneCurvePicker.CanExecute(null))
                viewModel.ToneCurvePicker.Execute(null);
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetPreviewModeButton();
        }

        /// <summary>
        /// Created on the first switch to full screen and reused while full screen stays on. It is
        /// dropped after closing, so the next switch builds a new window.
        /// </summary>
        private FullScreenWindow fullScreenWindow = null;

        /// <summary>
        /// The button is bound two-way to Properties.FullScreenMode. A click raises Checked before
        /// the binding writes the flag, so the handler runs once the flag is set.
        /// </summary>
        private void button_Fullscreen_Toggled(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => button_Fullscreen_Checked(sender, e)));
        }

        /// <summary>
        /// Runs after the binding has updated FullScreenMode. DataContext is set again on each show
        /// so the window uses the current view model. The null-conditional call handles turning
        /// full screen off when no window was ever opened.
        /// </summary>
        private void button_Fullscreen_Checked(object sender, RoutedEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            if (viewModel.Properties.FullScreenMode)
            {
                if (fullScreenWindow == null)
                {
                    fullScreenWindow = new FullScreenWindow(App.AppMainWindow.GetFullScreenAreaGrid());
                }
                fullScreenWindow.DataContext = viewModel;
                fullScreenWindow.ShowAsFullScreen();
            }
            else
            {
                fullScreenWindow?.CloseFullScreen();
                fullScreenWindow = null;
            }
        }

        /// <summary>
        /// Both a layout change of the full-screen grid and a move of the main window can put the
        /// panel on another monitor, so both call CheckMonitorChanged.
        /// </summary>
        private void FullScreenAreaGrid_LayoutUpdated(object sender, EventArgs e)
        {
            CheckMonitorChanged();
        }

        private void AppMainWindow_LocationChanged(object sender, EventArgs e)
        {
            CheckMonitorChanged();
        }

        /// <summary>
        /// Looks up the color profile path of the monitor showing FullScreenAreaGrid and assigns it
        /// on every call, even when the value is unchanged.
        /// </summary>
        private void CheckMonitorChanged()
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            viewModel.Properties.MonitorColorProfilePath = PCUHelper.GetMonitorColorProfilePath(FullScreenAreaGrid);
        }
    }
}
