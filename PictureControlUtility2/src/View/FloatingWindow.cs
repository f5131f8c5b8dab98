/*
 * Moves one content panel (FloatPanel) between a host panel (DockPanel) and a borderless, owned,
 * resizable window. Setting IsFloating drives the whole switch through its change callback. The
 * Float and Dock menu items only set that flag. Float raises FloatingStatusChanging, builds the
 * window, moves FloatPanel into it and restores the last bounds from FloatingPositionRect if they
 * are still on screen. Window events then keep that rect current, hold the window in the Normal
 * state, drag it by its top strip and turn a close into closing the main window. Dock reverses
 * these steps, and IsContentExpanded and IsVisible resize or hide the window while it exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using WF = System.Windows.Forms;
using System.Windows.Shell;

namespace PictureControlUtility2.View
{
    /// <summary>
    /// The protected FloatingWindow* size limits default to 0 and are copied onto the window in
    /// Float, so they need real values before the panel first floats.
    /// </summary>
    public class FloatingWindow : UserControl
    {
        public enum FloatingStatus
        {
            Docked,
            Floating
        }

        public class FloatEventArgs : EventArgs
        {
            /// <summary>
            /// The state being switched to; the event is raised before anything is moved, so
            /// handlers still see the old layout.
            /// </summary>
            public FloatingStatus Status;
        }

        public delegate void FloatEventHandler(object sender, FloatEventArgs e);
        /// <summary>
        /// Raised at the start of both Float and Dock, before FloatPanel changes parent.
        /// </summary>
        public event FloatEventHandler FloatingStatusChanging;

        protected virtual void OnFloatingStatusChanging(FloatEventArgs e)
        {
            if (this.FloatingStatusChanging != null) this.FloatingStatusChanging(this, e);
        }

        public delegate void FloatWindowDraggingEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised on a left-button press within the top 20 DIPs of the floating window, the strip
        /// that acts as its title bar.
        /// </summary>
        public event FloatWindowDraggingEventHandler FloatingWindowDragging;


        /// <summary>
        /// Null while docked: Dock sets it back to null, and the IsContentExpanded callback and the
        /// deferred-float handler both test for null.
        /// </summary>
        protected Window FloatWindow;
        /// <summary>
        /// Shared by every button passed to MenuButton_Clicked; Float and Dock swap menuFloat and
        /// menuDock at position 0, so only the action that applies is offered.
        /// </summary>
        protected ContextMenu contextMenu;

        private MenuItem menuFloat;
        private MenuItem menuDock;

        protected double FloatingWindowMinWidth { get; set; }
        protected double FloatingWindowMinHeight { get; set; }
        protected double FloatingWindowMaxWidth { get; set; }
        protected double FloatingWindowMaxHeight { get; set; }
        /// <summary>
        /// Client height of the collapsed window; the window's min and max height become this plus
        /// two resize-frame border heights, e.g. 30 + 2 × 4 = 38.
        /// </summary>
        protected double FloatingWindowClosingHeight { get; set; }
        /// <summary>
        /// Captured from ActualHeight on collapse and reapplied on expand, so the user's height
        /// survives a collapse.
        /// </summary>
        protected double FloatingWindowExpandedHeight { get; set; }

        public bool IsContentExpanded
        {
            get { return (bool)GetValue(IsContentExpandedProperty); }
            set { SetValue(IsContentExpandedProperty, value); }
        }
        public static readonly DependencyProperty IsContentExpandedProperty =
            DependencyProperty.Register("IsContentExpanded", typeof(bool), typeof(FloatingWindow), new PropertyMetadata(true, OnIsContentExpandedChanged));

        private static void OnIsContentExpandedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            FloatingWindow flw = obj as FloatingWindow;

            // While docked there is no window to resize; Float reads IsContentExpanded itself when
            // it builds one.
            if (flw.FloatWindow == null) return;

            if ((bool)e.NewValue)
            {
                //CONTENTS - EXPANDED
                flw.FloatWindow.MinHeight = flw.FloatingWindowMinHeight;
                flw.FloatWindow.MaxHeight = flw.FloatingWindowMaxHeight;
                flw.FloatWindow.Height = flw.FloatingWindowExpandedHeight;
            }
            else
            {
                //CONTENTS - COLLAPSED
                flw.FloatingWindowExpandedHeight = flw.FloatWindow.ActualHeight;
                flw.FloatWindow.MinHeight = flw.FloatingWindowClosingHeight + SystemParameters.ResizeFrameHorizontalBorderHeight * 2;
                flw.FloatWindow.MaxHeight = flw.FloatingWindowClosingHeight + SystemParameters.ResizeFrameHorizontalBorderHeight * 2;

                //contents will be auto-adjusted by maxheight resizing
            }
        }

        public FloatingWindow()
        {
            // Only menuFloat is added here, because the control starts docked.
            contextMenu = new ContextMenu();

            menuDock = new MenuItem();
            menuFloat = new MenuItem();

            menuFloat.Header = App.GetLang().GetLocalizedString("IDS_PCU_FLOATINGWINDOW_FLOAT");
			menuFloat.Click += menuFloat_Click;
            menuDock.Header = App.GetLang().GetLocalizedString("IDS_PCU_FLOATINGWINDOW_DOCK");
            menuDock.Click += menuDock_Click;
            contextMenu.Items.Add(menuFloat);

            // The old value is null here, so the callback's docking branch is skipped and Dock
            // never runs against a window that does not exist.
            IsFloating = false;
        }

        protected void menuDock_Click(object sender, RoutedEventArgs e)
        {
            IsFloating = false;
        }

        private void Dock()
        {
            //fire docking event
            var eArg = new FloatEventArgs();
            eArg.Status = FloatingStatus.Docked;
            OnFloatingStatusChanging(eArg);

            // The callback runs after the value has changed, so IsFloating is already false here;
            // that lets the Close below pass FloatWindow_Closing without being cancelled.
            contextMenu.Items.Remove(menuDock);
            contextMenu.Items.Insert(0, menuFloat);

            // Content is cleared before FloatPanel is added to DockPanel, because a visual can
            // have only one parent.
            FloatWindow.Content = null;
            DockPanel.Children.Add(FloatPanel);

            FloatWindow.Close();
            FloatWindow = null;

            //remove dummyborder that was to prevent undesirable resize when floating
            var dummyBorder = PCUHelper.FindVisualChild<Border>(this, "dummyBorder");
            FloatPanel.Children.Remove(dummyBorder);
    
            // Returns focus to the main window, which the closed floating window may have held.
            App.AppMainWindow.Activate();
        }

        private void Float()
        {
            //fire floating event
            var eArg = new FloatEventArgs();
            eArg.Status = FloatingStatus.Floating;
            OnFloatingStatusChanging(eArg);

            contextMenu.Items.Remove(menuFloat);
            contextMenu.Items.Insert(0, menuDock);

            // A new window is built on every float and discarded on dock, so handlers attached
            // below never pile up on a reused window.
            FloatWindow = new Window();

            var fw_chrome = new WindowChrome();


            //dummyborder is added to prevent Window resize to (0,0) wxh
            var dummyBorder = new Border();
            dummyBorder.BorderThickness = new Thickness(1);
            dummyBorder.BorderBrush = Brushes.WhiteSmoke;
            dummyBorder.Name = "dummyBorder";
            FloatPanel.Children.Add(dummyBorder);

            // With no caption area and WindowStyle.None, the window has no title bar of its own,
            // so dragging is done by the preview mouse handlers.
            fw_chrome.GlassFrameThickness = new Thickness(0);
            fw_chrome.CornerRadius = new CornerRadius(0);
            fw_chrome.CaptionHeight = 0d;
            
            FloatWindow.SetValue(WindowChrome.WindowChromeProperty, fw_chrome);

            FloatWindow.ResizeMode = ResizeMode.CanResize;
            // Sharing the main window's resources lets FloatPanel's styles resolve the same way
            // they did when docked; the owner keeps the window above the main window.
            FloatWindow.Resources = App.AppMainWindow.Resources;
            FloatWindow.Owner = App.AppMainWindow;
            FloatWindow.DataContext = this.DataContext;
            FloatPanel.DataContext = this.DataContext;

            FloatWindow.Background = DockPanel.Background;

            FloatWindow.MinWidth = FloatingWindowMinWidth;
            FloatWindow.MaxWidth = FloatingWindowMaxWidth;

            if (IsContentExpanded)
            {
                FloatWindow.MinHeight = FloatingWindowMinHeight;
                FloatWindow.MaxHeight = FloatingWindowMaxHeight;
            }
            else
            {
                // Same collapsed clamp as in the IsContentExpanded callback.
                FloatWindow.MinHeight = FloatingWindowClosingHeight + SystemParameters.ResizeFrameHorizontalBorderHeight * 2;
                FloatWindow.MaxHeight = FloatingWindowClosingHeight + SystemParameters.ResizeFrameHorizontalBorderHeight * 2;
            }

            // On the first float the window opens 20 device pixels right and below the control's
            // top-left corner. PointToScreen gives device pixels and M11/M22 are the scale
            // factors, so at 150% a point of (300, 200) becomes (320 / 1.5, 220 / 1.5) = (213.3,
            // 146.7) DIPs; width and height come from ActualWidth/ActualHeight, which are already
            // DIPs.
            if (FloatingPositionRect == null)
            {
                var ptTopLeft = this.PointToScreen(new Point(0, 0));
                var source = PresentationSource.FromVisual(this);
                var matrix = source.CompositionTarget.TransformToDevice;
                double dpiX = matrix.M11;
                double dpiY = source.CompositionTarget.TransformToDevice.M22;

                FloatingPositionRect = new Rect((ptTopLeft.X + 20) / dpiX, (ptTopLeft.Y + 20) / dpiY, this.ActualWidth, this.ActualHeight);
            }

            var allScreen = WF.Screen.AllScreens;

            // The rightmost and bottommost working-area edges over all screens, in WinForms screen
            // pixels.
            int maxRight = allScreen.Select(p => p.WorkingArea.X + p.WorkingArea.Width).Max();
            int maxBottom = allScreen.Select(p => p.WorkingArea.Y + p.WorkingArea.Height).Max();
  
            // The saved bounds are applied only if they overlap the combined screen extent and the
            // helper accepts them; otherwise Left, Top, Width and Height stay unset and the window
            // takes its default placement and size.
            if (!(FloatingPositionRect.Value.Left >= maxRight || FloatingPositionRect.Value.Right <= 0 || FloatingPositionRect.Value.Top >= maxBottom || FloatingPositionRect.Value.Bottom <= 0)
                && PCUHelper.GetIsRectInWorkingArea(FloatingPositionRect.Value))
            {
                FloatWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                FloatWindow.Left = FloatingPositionRect.Value.Left;
                FloatWindow.Top = FloatingPositionRect.Value.Top;
                FloatWindow.Width = FloatingPositionRect.Value.Width;
                FloatWindow.Height = FloatingPositionRect.Value.Height;
            }

            // Every move or resize overwrites FloatingPositionRect, so the next Float reopens the
            // window where it was left.
            FloatWindow.LocationChanged += _floatWindow_RectChanged;
            FloatWindow.SizeChanged += _floatWindow_RectChanged;
            FloatWindow.StateChanged += FloatWindow_StateChanged;

            // Removed from the dock before it becomes the window's Content, because it cannot have
            // two parents.
            DockPanel.Children.Remove(FloatPanel);

            FloatWindow.PreviewMouseDown += _floatWindow_MouseDown;
            FloatWindow.PreviewMouseMove += FloatWindow_MouseMove;
            FloatWindow.PreviewMouseUp += FloatWindow_PreviewMouseUp;
            FloatWindow.Closing += FloatWindow_Closing;
            FloatWindow.PreviewKeyDown += FloatWindow_PreviewKeyDown;
            FloatWindow.WindowStyle = WindowStyle.None;
            FloatWindow.ResizeMode = ResizeMode.CanResize;

            FloatWindow.Content = FloatPanel;
            FloatWindow.ShowInTaskbar = false;
            // A panel that is closed floats unseen: IsVisible shows the window when it turns on.
            if (IsVisible)
            {
                FloatWindow.Show();
            }
            // Setting Topmost and then clearing it brings the new window to the front without
            // leaving it pinned above other applications.
            FloatWindow.Topmost = true;
            FloatWindow.Topmost = false;
        }

        private void FloatWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Tab is swallowed so focus does not cycle out of the floating content; Alt+Space is
            // swallowed so the system menu does not open.
            if (e.Key == System.Windows.Input.Key.Tab)
            {
                e.Handled = true;
                return;
            }
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt && e.SystemKey == System.Windows.Input.Key.Space)
                e.Handled = true;
        }

        private void FloatWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While floating, a close request (Alt+F4, for instance) is cancelled and closes the
            // main window instead; Dock closes the window only after IsFloating is false.
            if (IsFloating == true)
            {
                e.Cancel = true;
                App.AppMainWindow.Close();
            }
        }

        private void FloatWindow_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Ends any drag and restores the resize mode that FloatWindow_MouseMove may have
            // switched off.
            isDragging = false;
            FloatWindow.ResizeMode = ResizeMode.CanResize;
            FloatWindow.UpdateLayout();
        }

        private void FloatWindow_StateChanged(object sender, EventArgs e)
        {
            // Maximize and minimize are undone at once, so the window stays in the Normal state.
            if (FloatWindow.WindowState != WindowState.Normal)
                FloatWindow.WindowState = WindowState.Normal;
        }

        protected void menuFloat_Click(object sender, RoutedEventArgs e)
        {
            IsFloating = true;
        }

        private void _floatWindow_RectChanged(object sender, EventArgs e)
        {
            // Bounds are stored in DIPs from Left/Top and the actual size, the same units Float
            // applies them in.
            FloatingPositionRect = new Rect(FloatWindow.Left, FloatWindow.Top, FloatWindow.ActualWidth, FloatWindow.ActualHeight);
        }

        private Size RestoreSize;
        private bool isDragging;

        private void _floatWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // A press below the strip clears the flag, so MouseMove ignores the later moves.
                if (e.GetPosition(FloatWindow).Y < 20)
                {
                    FloatingWindowDragging?.Invoke(this, EventArgs.Empty);

                    isDragging = true;
                }
                else
                {
                    isDragging = false;
                }
            }
        }

        private void FloatWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!isDragging) return;

            HitTestResult result = VisualTreeHelper.HitTest(FloatWindow, e.GetPosition(null));
            // Moves continue only when the point hits a Rectangle or a Grid (or no visual), so
            // pressing a button inside the strip does not move the window.
            if (result == null || result.VisualHit != null && !(result.VisualHit is Rectangle) && !(result.VisualHit is Grid))
                return;

            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && isDragging)
            {
                // Resizing is switched off during DragMove, which runs until the button is
                // released, and then switched back on.
                if (FloatWindow.ResizeMode != ResizeMode.NoResize)
                {
                    RestoreSize = new Size(FloatWindow.ActualWidth, FloatWindow.ActualHeight);
                    FloatWindow.ResizeMode = ResizeMode.NoResize;
                    FloatWindow.UpdateLayout();
                }

                FloatWindow.DragMove();

                FloatWindow.ResizeMode = ResizeMode.CanResize;
                FloatWindow.UpdateLayout();
            }

            e.Handled = false;
        }

        /// <summary>
        /// The panel that holds FloatPanel while docked; its Background is copied to the floating
        /// window.
        /// </summary>
        public Panel DockPanel
        {
            get { return (Panel)GetValue(DockPanelProperty); }
            set { SetValue(DockPanelProperty, value); }
        }
        public static readonly DependencyProperty DockPanelProperty =
            DependencyProperty.Register("DockPanel", typeof(Panel), typeof(FloatingWindow));

        /// <summary>
        /// The panel that changes parent: a child of DockPanel while docked, the window's Content
        /// while floating.
        /// </summary>
        public Panel FloatPanel
        {
            get { return (Panel)GetValue(FloatPanelProperty); }
            set { SetValue(FloatPanelProperty, value); }
        }
        public static readonly DependencyProperty FloatPanelProperty =
            DependencyProperty.Register("FloatPanel", typeof(Panel), typeof(FloatingWindow));

        /// <summary>
        /// The last floating bounds in DIPs; null until the panel first floats.
        /// </summary>
        public Rect? FloatingPositionRect
        {
            get { return (Rect?)GetValue(FloatingPositionRectProperty); }
            set { SetValue(FloatingPositionRectProperty, value); }
        }        
        public static readonly DependencyProperty FloatingPositionRectProperty =
            DependencyProperty.Register("FloatingPositionRect", typeof(Rect?), typeof(FloatingWindow));


        /// <summary>
        /// Starts as null. True floats the panel; false docks it only when the previous value was
        /// not null. Setting the value it already has does nothing, since the callback fires only
        /// on a change.
        /// </summary>
        public bool? IsFloating
        {
            get { return (bool?)GetValue(IsFloatingProperty); }
            set { SetValue(IsFloatingProperty, value); }
        }
        public static readonly DependencyProperty IsFloatingProperty =
            DependencyProperty.Register("IsFloating", typeof(bool?), typeof(FloatingWindow),
            new PropertyMetadata(null, OnIsFloatingPropertyChanged));

        private static void OnIsFloatingPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            FloatingWindow floatObj = obj as FloatingWindow;

            if ((bool?)e.NewValue == true)
            {
                // A panel saved as floating waits until the main window is shown (a /CCP2:HIDE
                // start shows it later): the floating window needs a shown owner.
                if (!App.AppMainWindow.IsVisible)
                {
                    // The handler checks the state again when it runs, so a panel docked in the
                    // meantime, or already floated, is left alone.
                    App.AppMainWindow.ContentRendered += (s, a) => { if (floatObj.IsFloating == true && floatObj.FloatWindow == null) floatObj.Float(); };
                    return;
                }
                floatObj.Float();
            }
            else if (e.OldValue != null && ((bool?)e.NewValue) == false)
            {
                floatObj.Dock();
            }
        }

        protected void MenuButton_Clicked(object sender, RoutedEventArgs e)
        {
            var clickedButton = ((Button)sender);
            // The shared menu is attached to whichever button was clicked; a second click closes
            // it.
            clickedButton.ContextMenu = contextMenu;
            clickedButton.ContextMenu.IsOpen = !clickedButton.ContextMenu.IsOpen;
        }

        /// <summary>
        /// The control's own flag, default true; it collapses the control and hides the floating
        /// window together.
        /// </summary>
        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(FloatingWindow),
            new PropertyMetadata(true, OnIsVisibleChanged));

        private static void OnIsVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            FloatingWindow floatObj = obj as FloatingWindow;
            var newValue = (bool)e.NewValue;

            // When floating, the whole window is hidden. The control collapses either way, so a
            // panel docked later shows as the flag says.
            if (floatObj.IsFloating == true)
            {
                floatObj.FloatWindow.Visibility = newValue ? Visibility.Visible : Visibility.Hidden;
            }
            floatObj.Visibility = newValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
