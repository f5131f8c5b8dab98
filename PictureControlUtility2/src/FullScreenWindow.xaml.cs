/*
 * Shows an existing panel in a borderless, maximized window by moving the panel out of its
 * original parent into ContentGrid, and moves it back when full screen ends. The constructor
 * records the panel's parent and data context. Once the window is loaded, it strips the
 * system-menu style and hooks the window procedure to swallow certain system-key messages.
 * ShowAsFullScreen and CloseFullScreen are guarded by isShown, so each acts only once per
 * show/close cycle. hasMaximizedOnce tells the SizeChanged handler when to force the window back
 * to maximized.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;


namespace PictureControlUtility2
{
    /// <summary>
    /// FullScreenWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FullScreenWindow : Window
    {
        /// <summary>
        /// Win32 imports used to read and rewrite the style bits of this window's handle.
        /// </summary>
        [DllImport("user32")]
        extern static int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32")]
        extern static int SetWindowLong(IntPtr hWnd,
            int nIndex, int dwLong);

        const int GWL_STYLE = (-16);
        const int WS_SYSMENU = 0x00080000;


        public FullScreenWindow(Panel childPanel)
        {
            InitializeComponent();

            //親ウインドウを設定
            this.Owner = App.AppMainWindow;
            // The parent is captured before the panel is moved, so CloseFullScreen knows where to
            // put it back.
            this.OriginalParent = childPanel.Parent as Panel;
            this.ChildPanel = childPanel;
            // Sharing the panel's DataContext lets CloseButton_Click reach the same PCUViewModel
            // the panel is bound to.
            this.DataContext = childPanel.DataContext;

            //アルトキーを無効にする処理
            Loaded += (o, e) =>
            {
                // The window handle exists only once the window has been created, so the style
                // change and the hook are done in Loaded rather than in the constructor.
                var hwnd = new WindowInteropHelper(this).Handle;
                var value = GetWindowLong(hwnd, GWL_STYLE);
                // Clearing the WS_SYSMENU bit removes the system menu from this window's style.
                SetWindowLong(hwnd, GWL_STYLE,
                    value & ~WS_SYSMENU);
                HwndSource src = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                src.AddHook(WndProc);

            };

            //ウインドウのちらつき対策
            SizeChanged += (o, e) =>
            {

                // Before the first ShowAsFullScreen and after CloseFullScreen, size changes are
                // left alone; in between, any size change that leaves the window non-maximized is
                // undone.
                if (hasMaximizedOnce)
                {
                    if (WindowState != System.Windows.WindowState.Maximized)
                    {
                        WindowState = System.Windows.WindowState.Maximized;
                    }
                }
            };

        }

        const int WM_SYSKEYDOWN = 0x0104;
        const int WM_SYSCOMMAND = 0x0112;
        const int SC_KEYMENU = 0xF100;

        
        private Panel ChildPanel;
        private Panel OriginalParent;

        private bool isShown = false;
        private bool hasMaximizedOnce = false;

        /// <summary>
        /// Marks WM_SYSKEYDOWN with one specific key code, and the SC_KEYMENU system command, as
        /// handled so WPF does not process them further; all other messages pass through untouched.
        /// </summary>
        static IntPtr WndProc(IntPtr hwnd, int msg,
            IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSKEYDOWN && wParam.ToInt32() == 0x73)
            {
                handled = true;
            }

            if (msg == WM_SYSCOMMAND && wParam.ToInt32() == SC_KEYMENU)
            {
                handled = true;
            }

            return IntPtr.Zero;
        }


        public void ShowAsFullScreen()
        {
            // A second call while already shown returns early, so the panel is not moved twice.
            if (isShown)
                return;

            isShown = true;

            //最大化を解除する
            this.WindowState = System.Windows.WindowState.Normal;

            this.Topmost = false;


            //親ウインドウがあるディスプレイを検索する
            var currentScreen = PCUHelper.GetScreenFromWindow(Window.GetWindow(this.ChildPanel));

            //他のディスプレイが存在するなら、そちらを表示先にするため検出する
            System.Windows.Forms.Screen screen = currentScreen;
            // With two or more displays, the first display whose device name differs from the one
            // holding the panel's window is chosen; with one display, the current one is used.
            if (System.Windows.Forms.Screen.AllScreens.Count() > 1)
                screen = System.Windows.Forms.Screen.AllScreens.Where(p => p.DeviceName != currentScreen.DeviceName).First();

            //親パネルから削除
            OriginalParent.Children.Remove(ChildPanel);
            // The panel is removed from its parent first because a WPF element can have only one
            // logical parent.
            ContentGrid.Children.Add(ChildPanel);
           

            //表示先の最大化ウインドウを表示する
            //先に枠を解除しておく

            this.WindowStyle = System.Windows.WindowStyle.None;


            // Putting the window's corner at the chosen screen's bounds before showing makes the
            // following maximize take effect on that screen.
            this.Top = screen.Bounds.Top;
            this.Left = screen.Bounds.Left;



            this.Show();
            this.WindowState = System.Windows.WindowState.Maximized;

            // Toggling Topmost on and off around Focus brings the window to the front once without
            // leaving it always on top.
            this.Topmost = true;
            this.Focus();
            this.Topmost = false;


            // Hidden rather than Collapsed, so the original parent keeps its layout space while
            // the panel is away.
            OriginalParent.Visibility = System.Windows.Visibility.Hidden;
            // Set last, so the SizeChanged handler does not force maximization during the setup
            // above.
            hasMaximizedOnce = true;

        }



        public void CloseFullScreen()
        {
            if (!isShown)
                return;

            isShown = false;
            hasMaximizedOnce = false;
            
            this.Owner = null;

            // The panel goes back into OriginalParent through Children.Add, so it ends up as that
            // parent's last child rather than at its former index.
            ContentGrid.Children.Remove(ChildPanel);
            OriginalParent.Children.Add(ChildPanel);

            //ウインドウを閉じる
            this.Visibility = System.Windows.Visibility.Collapsed;
            // The window is collapsed rather than closed, keeping the same instance usable for a
            // later ShowAsFullScreen.
            OriginalParent.Visibility = System.Windows.Visibility.Visible;

        }

        // 閉じる
        private void CloseButton_Click(object sender,RoutedEventArgs e)
        {
            var vm = this.DataContext as PCUViewModel;


            // Only the view model flag is cleared here; this handler neither moves the panel nor
            // hides the window.
            vm.Properties.FullScreenMode = false;

        }

    }
}
