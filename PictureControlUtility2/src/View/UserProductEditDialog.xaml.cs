using System;
using System.Windows;

namespace PictureControlUtility2.View
{
    /// <summary>
    /// Edit > Manage Camera List: adds products of the full list to the user's list and deletes
    /// them from it, through the view model's AddNewUserProduct and DeleteUserProduct.
    /// </summary>
    public partial class UserProductEditDialog : Window
    {
        public UserProductEditDialog()
        {
            InitializeComponent();
            this.Owner = App.AppMainWindow;
        }

        /// <summary>
        /// Reopens where it was last closed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PCUViewModel vm = this.DataContext as PCUViewModel;
            Rect? rect = vm.Properties.Preferences.ProductListDialogWindowRect;
            if (rect != null)
            {
                this.Left = rect.Value.Left;
                this.Top = rect.Value.Top;
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            PCUViewModel vm = this.DataContext as PCUViewModel;
            if (vm != null)
            {
                vm.Properties.Preferences.ProductListDialogWindowRect = new Rect(this.Left, this.Top, this.Width, this.Height);
            }
        }
    }
}
