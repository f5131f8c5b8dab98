using System.Windows;
using System.Windows.Controls;

namespace PictureControlUtility2.View
{
    /// <summary>
    /// Asks the name and comment of a new custom picture control, starting from the current
    /// one's. The comment is kept only by version 2 files, so it is off for version 1.
    /// </summary>
    public partial class SaveAsNewWindow : Window
    {
        public string NameString { get { return NameTextBox.Text; } }
        public string CommentString { get { return CommentTextBox.Text; } }

        public SaveAsNewWindow()
        {
            InitializeComponent();
            this.Owner = App.AppMainWindow;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PCUViewModel vm = this.DataContext as PCUViewModel;
            NameTextBox.Text = vm.Properties.PictureControlParameters.Name ?? "";
            CommentTextBox.IsEnabled = vm.Properties.CurrentPicConVersion != 1;
            // As in the export dialog: no comment is kept while the box is off.
            CommentTextBox.Text = CommentTextBox.IsEnabled ? vm.Properties.PictureControlParameters.Comment ?? "" : "";
            NameTextBox.SelectAll();
            NameTextBox.Focus();
        }

        /// <summary>
        /// OK needs a name of printable ASCII (' ' to '~'), as a rename does.
        /// </summary>
        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            OKButton.IsEnabled = PicConItemPanel.IsValidName(NameTextBox.Text);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
