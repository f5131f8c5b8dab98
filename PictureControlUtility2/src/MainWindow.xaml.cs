/*
 * Code-behind for the main window. At construction it loads saved preferences into a new
 * PCUViewModel, restores or centres the window, and binds three dependency properties to
 * view-model paths. Their change callbacks collapse or restore the left and right grid columns.
 * Later events forward work to the view model: the Init command after the first render, CloseApp
 * on closing, LoadImage and ImportFile on file drop. Window bounds and the maximized flag are
 * written back into the preferences as the user moves, resizes or maximizes the window. A
 * LayoutUpdated handler shrinks columns whenever their widths add up to more than the dock panel's
 * width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PictureControlUtility2.View;
using System.Reflection;
using Screen = System.Windows.Forms.Screen;

namespace PictureControlUtility2
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Guards OnContentRendered so that the view model's Init command runs at most once.
		/// </summary>
		private bool _windowShown = false;

		/// <summary>
		/// Column widths saved at the moment a pane collapses, so they can be restored when it
		/// expands again.
		/// </summary>
		private GridLength oldFirstColumnLength = GridLength.Auto;
		private GridLength oldThirdColumnLength = GridLength.Auto;

		/// <summary>
		/// Bound in RecoverWindowState to Properties.Preferences.FirstPaneCollapsed. The callback
		/// fires only when the value actually changes, so a bound false does nothing against the
		/// default of false.
		/// </summary>
		public static readonly DependencyProperty IsFirstPaneCollapsedProperty =
			DependencyProperty.Register("IsFirstPaneCollapsed", typeof(bool), typeof(MainWindow),
				new PropertyMetadata(false, new PropertyChangedCallback(OnIsFirstPaneCollapsedPropertyChanged)));

		public static readonly DependencyProperty IsThirdPaneCollapsedProperty =
			DependencyProperty.Register("IsThirdPaneCollapsed", typeof(bool), typeof(MainWindow),
				new PropertyMetadata(false, new PropertyChangedCallback(OnIsThirdPaneCollapsedPropertyChanged)));

		public static readonly DependencyProperty IsHistogramVisibleProperty =
			DependencyProperty.Register("IsHistogramVisible", typeof(bool), typeof(MainWindow),
				new PropertyMetadata(false, new PropertyChangedCallback(OnIsHistogramVisibleChanged)));


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();

			this.SizeChanged += MainWindow_RectChanged;
			this.LocationChanged += MainWindow_RectChanged;
			this.StateChanged += MainWindow_StateChanged;

			// The view model must be the DataContext before RecoverWindowState runs, because that
			// method casts DataContext to PCUViewModel and loads preferences into it.
			var vm = new PCUViewModel();
			this.DataContext = vm;

			this.adjustControl.FloatingStatusChanging += RightPaneFloatWindow_FloatingStatusChanging;
			this.histogramControl.FloatingStatusChanging += RightPaneFloatWindow_FloatingStatusChanging;
			this.toneControl.FloatingStatusChanging += RightPaneFloatWindow_FloatingStatusChanging;


			RecoverWindowState();

			PreviewKeyDown += MainWindow_PreviewKeyDown;
		}

		/// <summary>
		///     MainWindow表示時にTabキーを押下すると、例外エラーが発生するテスト不具合を解消
		/// </summary>
		private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// PreviewKeyDown tunnels from the window down to its children, so handling Tab here
			// stops Tab navigation everywhere inside this window.
			if (e.Key == Key.Tab)
				e.Handled = true;
		}

		/// <summary>
		/// Show windows in primary screen when previous position is invisible.
		/// </summary>
		private void RecoverWindowState()
		{
			PCUViewModel vm = this.DataContext as PCUViewModel;

			PreferenceManager mgr = new PreferenceManager();
			mgr.LoadPreferenceData(vm);
			mgr.LoadWindowPosData(vm);


			Screen screen = PCUHelper.GetScreenFromWindow(this);

			// Dpi値を取得するのにリフレクションをつかっているのは、
			// DpiXなどのプロパティにアクセスするとクラスのコンストラクタで
			// 警告が発生し例外が発生することがあるため。
			// staticなプロパティにアクセスするだけで例外が発生するのは
			// WPFの挙動としてどうかと思われるが、そのまま使うしかない。
			// Dpi値の取得にリフレクションを使うのは以下のURLで紹介されているやり方を参照して選択した。
			// http://stackoverflow.com/questions/11124628/how-to-avoid-system-typeinitializationexception-in-wpf
			PropertyInfo dpiXInfo = typeof(SystemParameters).GetProperty("DpiX", BindingFlags.Static | BindingFlags.NonPublic);
			PropertyInfo dpiYInfo = typeof(SystemParameters).GetProperty("Dpi", BindingFlags.Static | BindingFlags.NonPublic);
			// Turns the system DPI into a scale factor against the 96 DPI baseline. For example,
			// 144 DPI gives 1.5, so a 1920-pixel working area spans 1280 WPF units.
			var dpiX = (Convert.ToDouble((int)dpiXInfo.GetValue(null, null)) / 96.0);
			var dpiY = (Convert.ToDouble((int)dpiYInfo.GetValue(null, null)) / 96.0);

			var screens = Screen.AllScreens;

			if (vm.Properties.Preferences.MainWindowRect != null)
			{
				var rect = vm.Properties.Preferences.MainWindowRect.Value;

				// The restore area is measured from the origin to the farthest right and bottom
				// edges of all working areas. For two 1920-wide screens side by side at scale 1.0,
				// surfaceWidth is 3840.
				double surfaceWidth = screens.Select(p => p.WorkingArea.X + p.WorkingArea.Width).Max() / dpiX;
				double surfaceHeight = screens.Select(p => p.WorkingArea.Y + p.WorkingArea.Height).Max() / dpiY;


				// Only the saved rectangle's bottom-right corner is tested. If it falls outside
				// the area, nothing is set here and the window keeps the size and position defined
				// in XAML.
				if (rect.Right >= 0 && rect.Right <= surfaceWidth
					&& rect.Bottom >= 0 && rect.Bottom <= surfaceHeight)
				{
					// 以前終了したときの位置に表示する
					this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
					this.Left = rect.Left;
					this.Top = rect.Top;
					this.Width = rect.Width;
					this.Height = rect.Height;
				}
			}
			else
			{
				// 起動時の位置を未確定として、表示したときにプライマリモニタの中央になるように計算する。
				double screenX = screen.WorkingArea.X / dpiX;
				double screenY = screen.WorkingArea.Y / dpiY;
				double screenWidth = screen.WorkingArea.Width / dpiX;
				double screenHeight = screen.WorkingArea.Height / dpiY;

				this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

				// Centres the window on the screen that holds it. For example, a working area 1280
				// units wide and a Width of 800 give Left = X + 240.
				Left = screenX + ((screenWidth - Width) / 2);
				Top = screenY + ((screenHeight - Height) / 2);
			}

			// The bindings are created after the preferences are loaded. A saved collapsed state
			// therefore reaches the callbacks, which can touch the columns because
			// InitializeComponent has already created them.
			Binding firstPaneBinding = new Binding("Properties.Preferences.FirstPaneCollapsed");
			this.SetBinding(IsFirstPaneCollapsedProperty, firstPaneBinding);

			Binding thirdPaneBinding = new Binding("Properties.Preferences.ThirdPaneCollapsed");
			this.SetBinding(IsThirdPaneCollapsedProperty, thirdPaneBinding);

			Binding histogramBinding = new Binding("Properties.IsHistogramVisible");
			this.SetBinding(IsHistogramVisibleProperty, histogramBinding);

		}

		protected override void OnContentRendered(EventArgs e)
		{
			base.OnContentRendered(e);

			if (_windowShown)
				return;

			_windowShown = true;

			DebugLog.WriteLine("First Initialize MainWindow");
			var vm = this.DataContext as PCUViewModel;

			// Init runs only after the first render, once the window is on screen, rather than in
			// the constructor.
			if (vm.Init.CanExecute(null))
				vm.Init.Execute(null);

			DebugLog.WriteLine("End Initializing MainWindow");
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Prevent arrow key from changing control focus.
			DisableFocusChangingWithArrowKeys();

			PCUViewModel vm = this.DataContext as PCUViewModel;
			// Maximizing happens only after the saved normal bounds have been applied, so they
			// stay as the restore size.
			if(vm.Properties.Preferences.IsMainWindowMaximized)
			{
				this.WindowState = WindowState.Maximized;
			}
		}

		/// <summary>
		/// Prevent arrow key from changing control focus.
		/// </summary>
		private void DisableFocusChangingWithArrowKeys()
		{
			// メインウィンドウ以外でも他の入力フィールドに矢印によるフォーカスの移動を生じさせてはいけない
			// Only buttons and expanders that exist in open windows when Loaded fires get the
			// handler. Controls created later are not covered.
			foreach (var item in Application.Current.Windows)
			{
				// Each open window is searched, not only this one, so buttons and expanders in
				// other windows also stop reacting to arrow keys.
				var WindowObject = item as Window;
				IEnumerable<Button> buttons = PCUHelper.FindVisualChildren<Button>(WindowObject);
				foreach (var control in buttons)
				{
					control.PreviewKeyDown += controls_PreviewKeyDown;
				}
				IEnumerable<Expander> expanders = PCUHelper.FindVisualChildren<Expander>(WindowObject);
				List<Expander> expanderList = expanders.ToList<Expander>();
				foreach (var control in expanderList)
				{
					control.PreviewKeyDown += controls_PreviewKeyDown;
				}
			}
		}

		private void controls_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
			{
				e.Handled = true;
			}
		}

		private void MainWindow_StateChanged(object sender, EventArgs e)
		{
			var vm = App.AppMainWindow.DataContext as PCUViewModel;
			// A Minimized state leaves the flag unchanged, so a window minimized from the
			// maximized state is still remembered as maximized.
			if(this.WindowState == WindowState.Maximized)
			{
				vm.Properties.Preferences.IsMainWindowMaximized = true;
			}
			else if(this.WindowState == WindowState.Normal)
			{
				vm.Properties.Preferences.IsMainWindowMaximized = false;
			}
		}

		private void MainWindow_RectChanged(object sender, EventArgs e)
		{
			var vm = this.DataContext as PCUViewModel;

			// The saved rectangle is overwritten on every move or resize, but only while both Left
			// and Top are greater than -32000.
			if ((this.Left > -32000) && (this.Top > -32000))
			{
				vm.Properties.Preferences.MainWindowRect = new Rect(this.Left, this.Top, this.Width, this.Height);
			}
		}

		void Window_Closed(object sender, EventArgs e)
		{
		}

		private void Root_Closing(object sender, CancelEventArgs e)
		{
			DebugLog.WriteLine("Closing MainWindow");

			var vm = this.DataContext as PCUViewModel;

			// After CloseApp runs, the Closing event is always cancelled, so this handler itself
			// never lets the window close.
			if (vm.CloseApp.CanExecute(null))
				vm.CloseApp.Execute(null);

			DebugLog.WriteLine("Ready for shutdown.");
			// Ready for shutdown.

			e.Cancel = true;
		}

		private void Window_Drop(object sender, DragEventArgs e)
		{
			var vm = this.DataContext as PCUViewModel;
			// Both error flags are cleared before each drop is checked, so flags from a previous
			// drop do not stay set.
			vm.Properties.IsInvalidExtensionImageFile = false;
			vm.Properties.IsInvalidImageFilePath = false;

			// ドラッグアンドドロップされたファイルの拡張子が
			// 有効な拡張子かを調べる。
			string[] entries = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (entries != null)
			{
				// ドラッグアンドドロップされたパスの一覧(files内に含まれるディレクトリは含まない)
				List<string> pathlist = new List<string>();

				foreach (var s in entries)
				{
					// ToUpper makes the extension check case-insensitive. A path without an
					// extension yields an empty string and counts as invalid.
					var ext = Path.GetExtension(s).ToUpper();

					// Entries are sorted in a single pass. For example, dropping a.nef, b.ncp and
					// c.jpg loads a.nef at once, sends b.ncp in one ImportFile call after the
					// loop, and sets the invalid-extension flag for c.jpg without stopping the
					// loop.
					if ((ext.CompareTo(".NCP") == 0) || (ext.CompareTo(".NP2") == 0))
					{
						pathlist.Add(s);
					}
					if (ext.CompareTo(".NEF") == 0)
					{
						vm.Properties.IsDisplayingLoadImageError = false;
						if (vm.LoadImage.CanExecute(s))
							vm.LoadImage.Execute(s);
					}

					if (ext != ".NCP" && ext != ".NP2" && ext != ".NEF")
					{
						vm.Properties.IsInvalidExtensionImageFile = true;
					}
				}

				if (pathlist.Count > 0)
				{
					if (vm.ImportFile.CanExecute(pathlist))
						vm.ImportFile.Execute(pathlist);
				}
			}
		}

		private void Window_DragOver(object sender, DragEventArgs e)
		{
			// AppAction.txtをダブルクリックしてこのアプリ起動するために
			// AppAction.txtは読めるが、AppActionはドラッグアンドドロップで受け付けないようにしたい。
			// ドラッグアンドドロップの処理からはファイルの拡張子がNCPとかそっち系のファイルしか
			// 考慮外の物であるという前提で処理がされているため、DragOver/Dropにてはじいてみる。
			var strings = e.Data.GetData(DataFormats.FileDrop) as string[];
			// The drop is accepted only if every entry has an accepted extension and none lies
			// directly inside a folder named App.DragDropTempFolderName. An empty array leaves
			// isValidFile true.
			bool isValidFile = false;

			if (strings != null )
			{
				isValidFile = true;
				foreach (var s in strings)
				{
					// 有効な拡張子かをチェック
					var ext = Path.GetExtension(s).ToUpper();

					if (ext != ".NCP" && ext != ".NP2" && ext != ".NEF")
					{
						isValidFile = false;
						break;
					}
					else
					{
						// 一時書きだし先のファイル上にドロップしようとしたのでこれはアウト
						string parentDir = System.IO.Path.GetFileName(Path.GetDirectoryName(s));
						if (parentDir == App.DragDropTempFolderName)
						{
							isValidFile = false;
							break;
						}
					}
				}
			}

			if (isValidFile)
			{
				e.Effects = DragDropEffects.Copy;
			}
			else
			{
				e.Effects = DragDropEffects.None;
			}
			e.Handled = true;
		}

		private void Window_DragEnter(object sender, DragEventArgs e)
		{
			// Refuses drags whose source offers only Move; Window_DragOver then decides the effect
			// for all other drags.
			if (e.AllowedEffects == DragDropEffects.Move)
			{
				e.Effects = DragDropEffects.None;
				e.Handled = true;
			}
		}


		public Panel GetFullScreenAreaGrid()
		{
			return this.PreviewPanel.FullScreenAreaGrid;
		}

		public bool IsFirstPaneCollapsed
		{
			get { return (bool)GetValue(IsFirstPaneCollapsedProperty); }
			set { SetValue(IsFirstPaneCollapsedProperty, value); }
		}
		private static void OnIsFirstPaneCollapsedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var newValue = (bool)e.NewValue;

			var control = obj as MainWindow;

			if (newValue)
			{
				// Stores the current width before zeroing it. MinWidth is cleared first, because a
				// MinWidth above zero would keep the column from shrinking to 0.
				control.oldFirstColumnLength = control.FirstPaneColumn.Width;
				control.FirstPaneColumn.MinWidth = 0;
				control.FirstPaneColumn.Width = new GridLength(0);
			}
			else
			{
				// A saved width of exactly 1* is restored as Auto; any other saved width is
				// restored as it was. Expanding before any collapse restores the initial value,
				// Auto.
				var width = ((control.oldFirstColumnLength.Value == 1.0) &&
					control.oldFirstColumnLength.IsStar) ?
					GridLength.Auto : control.oldFirstColumnLength;

				// Expanding the pane brings back a minimum width of 112 units for the left pane.
				control.FirstPaneColumn.MinWidth = 112.0;
				control.FirstPaneColumn.Width = width;
			}
		}

		public bool IsThirdPaneCollapsed
		{
			get { return (bool)GetValue(IsThirdPaneCollapsedProperty); }
			set { SetValue(IsThirdPaneCollapsedProperty, value); }
		}
		private static void OnIsThirdPaneCollapsedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var newValue = (bool)e.NewValue;

			var control = obj as MainWindow;

			if (newValue)
			{
				control.oldThirdColumnLength = control.ThirdPaneColumn.Width;
				control.ThirdPaneColumn.MinWidth = 0;
				control.ThirdPaneColumn.Width = new GridLength(0);
			}
			else
			{
				var width = ((control.oldThirdColumnLength.Value == 1.0) &&
					control.oldThirdColumnLength.IsStar) ?
					GridLength.Auto : control.oldThirdColumnLength;

				// Expanding the pane brings back a minimum width of 220 units for the right pane.
				control.ThirdPaneColumn.MinWidth = 220.0;
				control.ThirdPaneColumn.Width = width;

			}
		}

		public bool IsHistogramVisible
		{
			get { return (bool)GetValue(IsHistogramVisibleProperty); }
			set { SetValue(IsHistogramVisibleProperty, value); }
		}
		private static void OnIsHistogramVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var control = obj as MainWindow;
			// Showing or hiding the histogram changes whether the right pane has any docked panel
			// left, so the collapse decision is made again.
			control.thirdGridOperation();
		}

		private void RightPaneFloatWindow_FloatingStatusChanging(object sender, FloatingWindow.FloatEventArgs e)
		{
			this.thirdGridOperation();
		}

		private void thirdGridOperation()
		{
			PCUViewModel vm = this.DataContext as PCUViewModel;

			// The right pane collapses only when every panel it shows is floating: the adjustment
			// panel and the tone curve, and the histogram too when it is visible.
			if (this.adjustControl.IsFloating == true && this.toneControl.IsFloating == true
				&& (vm.Properties.IsHistogramVisible == false || this.histogramControl.IsFloating == true))
			{
				// 第3ペインを表示しない
				vm.Properties.Preferences.ThirdPaneCollapsed = true;
				// Besides setting the preference, which IsThirdPaneCollapsed is bound to, the
				// right splitter is hidden directly.
				this.RightSplitter.Visibility = Visibility.Collapsed;
			}
			else
			{
				// 第3ペインを表示する
				vm.Properties.Preferences.ThirdPaneCollapsed = false;
				this.RightSplitter.Visibility = Visibility.Visible;
			}
		}

		private void Grid_LayoutUpdated(object sender, EventArgs e)
		{
			//--------------------------------
			//	左ペインがカラム幅からはみ出そうになったら
			//	はみ出した分だけ真ん中のペインを縮める
			//--------------------------------
			var summary = FirstPaneColumn.ActualWidth
				+ SecondPaneColumn.ActualWidth
				+ ThirdPaneColumn.ActualWidth
				+ LeftSplitterColumn.ActualWidth
				+ RightSplitterColumn.ActualWidth;

			// ActualWidth values reflect the last layout pass, while Width changes made here take
			// effect in a later pass. For example, a 1000-wide dock panel with columns
			// 300+500+250+5+5 gives a gap of 60, so the middle column becomes 440 pixels if its
			// MinWidth allows it.
			var gap = summary - ParentDockPanel.ActualWidth;
			if ((gap > 0) && (SecondPaneColumn.MinWidth <= SecondPaneColumn.ActualWidth - gap))
			{
				SecondPaneColumn.Width = new GridLength(SecondPaneColumn.ActualWidth - gap, GridUnitType.Pixel);
			}

			//--------------------------------
			//	真ん中のペインがカラム幅からはみ出そうになったら
			//	はみ出した分だけ左のペインを縮める
			//--------------------------------
			summary = FirstPaneColumn.ActualWidth
				+ SecondPaneColumn.ActualWidth
				+ ThirdPaneColumn.ActualWidth
				+ LeftSplitterColumn.ActualWidth
				+ RightSplitterColumn.ActualWidth;

			gap = summary - ParentDockPanel.ActualWidth;
			// If the left column cannot absorb the whole gap without going under its MinWidth, it
			// is pinned at its MinWidth.
			if ((gap > 0) && (FirstPaneColumn.MinWidth <= FirstPaneColumn.ActualWidth - gap))
			{
				FirstPaneColumn.Width = new GridLength(FirstPaneColumn.ActualWidth - gap, GridUnitType.Pixel);
			}
			else if (gap > 0)
			{
				FirstPaneColumn.Width = new GridLength(FirstPaneColumn.MinWidth, GridUnitType.Pixel);
			}


			// With the right pane collapsed, the left column is capped so the middle column keeps
			// its minimum. For example, 1000 - 400 - 5 - 5 leaves at most 590 for the left column.
			if (ThirdPaneColumn.ActualWidth == 0)
			{
				// 真ん中のペインは真ん中のペインの最小幅を超えてはならない。
				var check = ParentDockPanel.ActualWidth
					- SecondPaneColumn.MinWidth
					- RightSplitterColumn.ActualWidth
					- LeftSplitterColumn.ActualWidth;

				if (check < FirstPaneColumn.ActualWidth)
				{
					FirstPaneColumn.Width = new GridLength(check, GridUnitType.Pixel);
				}
			}

			//--------------------------------
			//	ペインがカラム幅からはみ出そうになったら
			//	はみ出した分だけ右のペインを縮める
			//--------------------------------
			summary = FirstPaneColumn.ActualWidth
				+ SecondPaneColumn.ActualWidth
				+ ThirdPaneColumn.ActualWidth
				+ LeftSplitterColumn.ActualWidth
				+ RightSplitterColumn.ActualWidth;

			gap = summary - ParentDockPanel.ActualWidth;
			// The right column absorbs whatever overflow remains, down to its MinWidth.
			if ((gap > 0) && (ThirdPaneColumn.MinWidth <= ThirdPaneColumn.ActualWidth - gap))
			{
				ThirdPaneColumn.Width = new GridLength(ThirdPaneColumn.ActualWidth - gap, GridUnitType.Pixel);
			}
			else if (gap > 0)
			{
				ThirdPaneColumn.Width = new GridLength(ThirdPaneColumn.MinWidth, GridUnitType.Pixel);
			}
		}
	}

}
