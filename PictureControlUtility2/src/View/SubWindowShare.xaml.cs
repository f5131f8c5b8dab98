/*
 * Builds a floating panel with app, save and camera entries, and adds context-menu items that
 * switch the entries between icon-and-text, icon-only and text-only display, plus one that hides
 * the panel through the view model. All labels come from App.GetLang() localized strings. The app
 * button's menu gets its two boot items bound to the PCUViewModel's BootCNXD and BootVNXI commands
 * each time it is opened, either by AppClick or by the AppMenuOpen command. AppMouseEnter hides
 * that menu, and the opening paths set it visible again. Most handlers expect DataContext to be a
 * PCUViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;


namespace PictureControlUtility2.View
{
	/// <summary>
	/// SubWindowShare.xaml の相互作用ロジック
	/// </summary>
	public partial class SubWindowShare : FloatingWindow
	{
		/// <summary>
		/// These references are kept so dispAll_Click can tell, by comparing the sender, which
		/// display item was clicked.
		/// </summary>
		MenuItem dispAll;
		MenuItem dispIcon;
		MenuItem dispText;
		MenuItem close;


        public SubWindowShare()
        {

            this.InitializeComponent();

			this.FloatingWindowMinWidth = 256;
			this.FloatingWindowMaxWidth = double.PositiveInfinity;
			this.FloatingWindowMinHeight = 100;
            // MinHeight, MaxHeight and ExpandedHeight are all 100, while ClosingHeight is 25.
            this.FloatingWindowMaxHeight = 100;
			this.FloatingWindowClosingHeight = 25;
			this.FloatingWindowExpandedHeight = 100;

            this.DockPanel = this.DockGrid;
            this.FloatPanel = this.FloatGrid;

            // ContextMenu項目を追加する
            dispAll = new MenuItem();
            dispAll.Header = App.GetLang().GetLocalizedString("IDS_PCU_SHARING_MENU_FULL");
            dispAll.Click += new RoutedEventHandler(dispAll_Click);
            dispIcon = new MenuItem();
            dispIcon.Header = App.GetLang().GetLocalizedString("IDS_PCU_SHARING_MENU_ICON");
            // dispIcon and dispText share dispAll_Click, which branches on the sender.
            dispIcon.Click += new RoutedEventHandler(dispAll_Click);
            dispText = new MenuItem();
            dispText.Header = App.GetLang().GetLocalizedString("IDS_PCU_SHARING_MENU_TEXT");
            dispText.Click += new RoutedEventHandler(dispAll_Click);
            close = new MenuItem();
            close.Header = App.GetLang().GetLocalizedString("IDS_PCU_FLOATINGWINDOW_CLOSE");
            close.Click += new RoutedEventHandler(close_Click);

            // The items are appended, after a separator, to whatever contextMenu already holds.
            this.contextMenu.Items.Add(new Separator());
            this.contextMenu.Items.Add(dispAll);
            this.contextMenu.Items.Add(dispIcon);
            this.contextMenu.Items.Add(dispText);
            this.contextMenu.Items.Add(new Separator());
            this.contextMenu.Items.Add(close);

            text_app.Text = App.GetLang().GetLocalizedString("IDS_PCU_SHARING_APP");
            text_save.Text = App.GetLang().GetLocalizedString("IDS_PCU_SHARING_SAVE");
            text_camera.Text = App.GetLang().GetLocalizedString("IDS_PCU_SHARING_CAMERA");
            AppMenuBootCNXD.Header = App.GetLang().GetLocalizedString("IDS_PCU_SHARING_BOOT_CNXD");
            AppMenuBootVNXI.Header = App.GetLang().GetLocalizedString("IDS_PCU_SHARING_BOOT_VNXI");

        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            PCUViewModel data = this.DataContext as PCUViewModel;
            // DataContext must be a PCUViewModel; the as cast otherwise yields null and this
            // access throws.
            data.Properties.IsShareVisible = false;
        }

        /// <summary>
        /// Icon mode shows the three icons and collapses the three texts, text mode does the
        /// reverse, and full mode shows all six; any other sender leaves visibility as it is.
        /// </summary>
        private void dispAll_Click(object sender, RoutedEventArgs e)
        {
            if (sender == dispIcon)
            {
                icon_app.Visibility = System.Windows.Visibility.Visible;
                icon_camera.Visibility = System.Windows.Visibility.Visible;
                icon_save.Visibility = System.Windows.Visibility.Visible;
                text_app.Visibility = System.Windows.Visibility.Collapsed;
                text_camera.Visibility = System.Windows.Visibility.Collapsed;
                text_save.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (sender == dispText)
            {
                icon_app.Visibility =  System.Windows.Visibility.Collapsed;
                icon_camera.Visibility =  System.Windows.Visibility.Collapsed;
                icon_save.Visibility =  System.Windows.Visibility.Collapsed;
                text_app.Visibility =  System.Windows.Visibility.Visible;
                text_camera.Visibility =  System.Windows.Visibility.Visible;
                text_save.Visibility =  System.Windows.Visibility.Visible;
            }
            if (sender == dispAll)
            {
                icon_app.Visibility = System.Windows.Visibility.Visible;
                icon_camera.Visibility = System.Windows.Visibility.Visible;
                icon_save.Visibility = System.Windows.Visibility.Visible;
                text_app.Visibility = System.Windows.Visibility.Visible;
                text_camera.Visibility = System.Windows.Visibility.Visible;
                text_save.Visibility = System.Windows.Visibility.Visible;
            }

        }

        private void AppClick(object sender, RoutedEventArgs e)
        {
            PCUViewModel data = this.DataContext as PCUViewModel;
            // IsEnabled is refreshed from CanExecute(null) on each click, so the items reflect the
            // commands' state when the menu opens.
            this.AppMenuBootCNXD.IsEnabled = data.BootCNXD.CanExecute(null);
            this.AppMenuBootVNXI.IsEnabled = data.BootVNXI.CanExecute(null);
            this.AppMenuBootCNXD.Command = data.BootCNXD;
            this.AppMenuBootVNXI.Command = data.BootVNXI;

            Button o = sender as Button;
            // The sender must be a Button with a ContextMenu attached, or these lines throw.
            var myContextMenu = o.ContextMenu;
            // The menu is set visible here because AppMouseEnter hides it on hover.
            myContextMenu.Visibility = System.Windows.Visibility.Visible;
            myContextMenu.IsOpen = true;
        }

        private void AppMouseEnter(object sender, RoutedEventArgs e)
        {
            Button o = sender as Button;
            var myContextMenu = o.ContextMenu;
            // Hidden keeps the menu in layout but invisible until a click makes it visible again.
            myContextMenu.Visibility = System.Windows.Visibility.Hidden;
        }

		public ICommand AppMenuOpen
		{
			get
			{
				// The command is created on first read and the same instance is returned
				// afterwards.
				if (_appMenuOpen == null)
					_appMenuOpen = new DelegateCommand { ExecuteHandler = this.AppMenuOpenCommandExecute, CanExecuteHandler = this.AppMenuOpenCommandCanExecute };
				return _appMenuOpen;
			}
		}
		private ICommand _appMenuOpen;


		/// <summary>
		/// Same steps as AppClick, but it always uses appButton's menu instead of the sender's.
		/// </summary>
		private void AppMenuOpenCommandExecute(object o)
		{
            var data = this.DataContext as PCUViewModel;
            this.AppMenuBootCNXD.IsEnabled = data.BootCNXD.CanExecute(null);
            this.AppMenuBootVNXI.IsEnabled = data.BootVNXI.CanExecute(null);
            this.AppMenuBootCNXD.Command = data.BootCNXD;
            this.AppMenuBootVNXI.Command = data.BootVNXI;
            var myContextMenu = this.appButton.ContextMenu;
            myContextMenu.Visibility = System.Windows.Visibility.Visible;
            myContextMenu.IsOpen = true;
		}


		private bool AppMenuOpenCommandCanExecute(object o)
		{
			var d = this.DataContext as PCUViewModel;
			if (d == null)
				return false;
			// The menu can open when at least one boot command can run; it returns false when
			// DataContext is not a PCUViewModel.
			return (d.BootCNXD.CanExecute(null) || d.BootVNXI.CanExecute(null));
		}

    }
}
