/*
 * Shows an about window over the application's main window, displaying the running assembly's file
 * version, and closes on any mouse press.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace PictureControlUtility2.View
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();

            Owner = App.AppMainWindow;

            FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            VersionText.Text = "Ver." + ver.FileMajorPart + "." + ver.FileMinorPart + "." + ver.FileBuildPart;

        }

        // 画面クリックでウインドウを閉じる
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close();
        }

    }
}
