/*
 * Edits display preferences held on the main window's PCUViewModel. The constructor restores the
 * last stored window position and loads the three check boxes from the preferences. Reset changes
 * only the boxes, and nothing reaches the model until OK copies them back and saves through
 * PreferenceManager. Moving the window writes its rectangle into the preferences at once, whether
 * the window is later closed by OK or by Cancel.
 */
using System;

namespace PictureControlUtility2.View
{
    /// <summary>
    /// PreferenceWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class PreferenceWindow : System.Windows.Window
    {
        public PreferenceWindow()
        {
            InitializeComponent();

            this.Owner = App.AppMainWindow;
            PCUViewModel vmodel = App.AppMainWindow.DataContext as PCUViewModel;
            System.Windows.Rect? rect = vmodel.Properties.Preferences.PreferenceWindowRect;
            if (rect != null)
            {
                // Only the position is restored; the Width and Height stored in the rectangle are
                // not applied.
                this.Left = vmodel.Properties.Preferences.PreferenceWindowRect.Value.Left;
                this.Top = vmodel.Properties.Preferences.PreferenceWindowRect.Value.Top;
            }
            InitializeCheckBoxes();
        }

        private void InitializeCheckBoxes()
        {
            PCUViewModel vmodel = App.AppMainWindow.DataContext as PCUViewModel;
            ParametersVisibleCheckBox.IsChecked = vmodel.Properties.Preferences.IsParametersVisible;
            ThumbnailVisibleCheckBox.IsChecked = vmodel.Properties.Preferences.IsThumbnailVisible;
			D2XModeVisibleCheckBox.IsChecked = vmodel.Properties.Preferences.IsD2XModeVisible;
        }

        private void ResetToDefaultCheckBoxes()
        {
            ParametersVisibleCheckBox.IsChecked = false;
            // Defaults: thumbnails shown, parameters and D2X mode hidden.
            ThumbnailVisibleCheckBox.IsChecked = true;
            D2XModeVisibleCheckBox.IsChecked = false;
        }

        private void ResetConfirmButton_Clicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Takes effect immediately, whatever button then closes the window.
            MessageBoxCheck.ClearAll();
        }

        private void buttonOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // IsChecked.Value needs IsChecked to be non-null, which holds as long as the boxes
            // stay two-state.
            PCUViewModel vmodel = this.DataContext as PCUViewModel;
            vmodel.Properties.Preferences.IsParametersVisible = ParametersVisibleCheckBox.IsChecked.Value;
            vmodel.Properties.Preferences.IsThumbnailVisible = ThumbnailVisibleCheckBox.IsChecked.Value;
            vmodel.Properties.Preferences.IsD2XModeVisible = D2XModeVisibleCheckBox.IsChecked.Value;
            PreferenceManager preferenceManager = new PreferenceManager();
            preferenceManager.SavePreferenceData(vmodel);
            this.Close();
        }

        private void buttonCancel_Clicked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void buttonReset_Clicked(object sender, System.Windows.RoutedEventArgs e)
        {
            ResetToDefaultCheckBoxes();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Runs on every move, so the stored rectangle always follows the latest position.
            System.Windows.Rect rect = new System.Windows.Rect(this.Left, this.Top, this.Width, this.Height);
            PCUViewModel vmodel = this.DataContext as PCUViewModel;
            vmodel.Properties.Preferences.PreferenceWindowRect = rect;
        }
    }
}
