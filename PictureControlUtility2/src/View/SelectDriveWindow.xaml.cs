using System.Windows;
using System.Windows.Controls;

namespace PictureControlUtility2.View
{
    /// <summary>
    /// Chooses one of several memory cards. SelectedDrivePath is the bare drive letter ("E").
    /// </summary>
    public partial class SelectDriveWindow : Window
    {
        public string SelectedDrivePath { get; private set; }

        public SelectDriveWindow()
        {
            InitializeComponent();
            this.Owner = App.AppMainWindow;
        }

        private void driveListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // OK is enabled only while something is selected, so OK_Click always has an item to
            // read.
            OKButton.IsEnabled = driveListBox.SelectedItem != null;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The list items must be RemovableDeviceInfo, because any other type makes the as-cast
            // null and this line throws.
            SelectedDrivePath = (driveListBox.SelectedItem as RemovableDeviceInfo).drive;
            this.DialogResult = true;
        }
    }
}
