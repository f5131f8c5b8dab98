/*
 * Lets the user adjust the preview's Active D-Lighting, exposure and white balance (preset,
 * temperature, tint) while edits go straight into the shared view model's PreviewAdjustment
 * object, so the preview follows them live. When the window loads it copies the current parameters
 * into tempParameters, and closing without OK puts that copy back if any of five compared values
 * changed. The three text boxes are clamped to their slider value's Min and Max and reformatted on
 * Enter, on focus loss and on every slider move, and their numbers are written back to the view
 * model. The window position is saved to preferences on every move and restored in the
 * constructor.
 */
#region using
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Input;
using PictureControlUtility2.View.CustomControl;
#endregion

namespace PictureControlUtility2
{
    /// <summary>
    /// PreviewAdjustmentWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class PreviewAdjustmentWindow : System.Windows.Window
    {
        /// <summary>
        /// Set only by OK_Click and read by the Closing handler to decide whether the edits are
        /// kept or rolled back.
        /// </summary>
        bool isClickOK;
        /// <summary>
        /// Snapshot built in Window_Loaded; the Closing handler dereferences it, so it relies on
        /// Loaded having run first.
        /// </summary>
        PreviewAdjustmentParameters tempParameters;

        public PreviewAdjustmentWindow()
        {
            InitializeComponent();

            // Hooked here so every way of closing, Cancel or the title bar alike, passes through
            // the rollback check.
            Closing += PreviewAdjustmentWindow_Closing;

            this.Owner = App.AppMainWindow;
            isClickOK = false;

            PCUViewModel viewModel = App.AppMainWindow.DataContext as PCUViewModel;
            // Only Left and Top are restored; the stored width and height are ignored here.
            if (viewModel.Properties.Preferences.PreviewAdjustmentWindowRect != null)
            {
                this.Left = viewModel.Properties.Preferences.PreviewAdjustmentWindowRect.Value.Left;
                this.Top = viewModel.Properties.Preferences.PreviewAdjustmentWindowRect.Value.Top;
            }

            // Slider has no change event for Minimum or Maximum, so per-instance AddValueChanged
            // on the dependency properties is used to rebuild the temperature ticks.
            System.ComponentModel.DependencyPropertyDescriptor source;
            source = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(Slider.MinimumProperty, typeof(Slider));
            if (source != null)
            {
                // Places five evenly spaced ticks, e.g. Minimum 2500 and Maximum 10000 give d =
                // 7500 and ticks 2500, 4375, 6250, 8125 and 10000.
                source.AddValueChanged(temperature_slider, (e, o) =>
                {
                    double d = temperature_slider.Maximum - temperature_slider.Minimum;
                    temperature_slider.Ticks.Clear();
                    temperature_slider.Ticks.Add(temperature_slider.Minimum);
                    temperature_slider.Ticks.Add(temperature_slider.Minimum + d / 4.0);
                    temperature_slider.Ticks.Add(temperature_slider.Minimum + d / 2.0);
                    temperature_slider.Ticks.Add(temperature_slider.Minimum + d * 3.0 / 4.0);
                    temperature_slider.Ticks.Add(temperature_slider.Maximum);
                });
            }
            // Same rebuild for Maximum, so the ticks follow whichever bound changes; changing both
            // bounds rebuilds twice, the second time with both new values.
            source = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(Slider.MaximumProperty, typeof(Slider));
            if (source != null)
            {
                source.AddValueChanged(temperature_slider, (e, o) =>
                {
                    double d = temperature_slider.Maximum - temperature_slider.Minimum;
                    temperature_slider.Ticks.Clear();
                    temperature_slider.Ticks.Add(temperature_slider.Minimum);
                    temperature_slider.Ticks.Add(temperature_slider.Minimum + d / 4.0);
                    temperature_slider.Ticks.Add(temperature_slider.Minimum + d / 2.0);
                    temperature_slider.Ticks.Add(temperature_slider.Minimum + d * 3.0 / 4.0);
                    temperature_slider.Ticks.Add(temperature_slider.Maximum);
                });
            }
        }

        private void PreviewAdjustmentWindow_Closing(object sender, CancelEventArgs e)
        {
            // Rollback happens only when the window closes without OK.
            if (!isClickOK)
            {
                PCUViewModel viewModel = this.DataContext as PCUViewModel;
                // Only these five values are compared; if none differ, the live object stays in
                // place untouched.
                if (tempParameters.ActiveDLighting != viewModel.Properties.PreviewAdjustment.ActiveDLighting
                    || tempParameters.Exposure.CurrentValue != viewModel.Properties.PreviewAdjustment.Exposure.CurrentValue
                    || tempParameters.WhiteBalance != viewModel.Properties.PreviewAdjustment.WhiteBalance
                    || tempParameters.WhiteBalance_Temperature.CurrentValue != viewModel.Properties.PreviewAdjustment.WhiteBalance_Temperature.CurrentValue
                    || tempParameters.WhiteBalance_Tint.CurrentValue != viewModel.Properties.PreviewAdjustment.WhiteBalance_Tint.CurrentValue)
                {
                    // The whole live object is swapped for the snapshot, which is then passed to
                    // the view model's AddEventHandler.
                    viewModel.Properties.PreviewAdjustment = tempParameters;
                    viewModel.AddEventHandler(tempParameters);
                }
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the window handle exists, which the icon removal needs.
            PCUHelper.RemoveIcon(this);    
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The flag must be set before Close, because Close raises Closing, which reads it.
            isClickOK = true;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // No rollback here; the Closing handler does it because isClickOK is still false.
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            PreviewAdjustmentParameters p = viewModel.Properties.PreviewAdjustment;
            // Slider values are copied with CloneValue and lists with ToList, so later live edits
            // to the view model's objects leave the snapshot unchanged.
            tempParameters = new PreviewAdjustmentParameters();
            tempParameters.PreviewZoomRatio = p.PreviewZoomRatio;
            tempParameters.Exposure = p.Exposure.CloneValue();
            tempParameters.WhiteBalance = p.WhiteBalance;
            tempParameters.WhiteBalance_Temperature = p.WhiteBalance_Temperature.CloneValue();
            tempParameters.WhiteBalance_Tint = p.WhiteBalance_Tint.CloneValue();
            tempParameters.ActiveDLightingUnchangedValue = p.ActiveDLightingUnchangedValue;
            tempParameters.AvailableADLList = p.AvailableADLList.ToList();
            tempParameters.AvailableWhiteBalanceList = p.AvailableWhiteBalanceList.ToList();
            tempParameters.ActiveDLighting = p.ActiveDLighting;
            tempParameters.CanEnableADL = p.CanEnableADL;
            tempParameters.PreviewZoomRatio = p.PreviewZoomRatio;
            tempParameters.PreviewRotationDegree = p.PreviewRotationDegree;

            // The selection is set before the handler is attached, so this first selection doesn't
            // run the ADL prompt logic.
            combo_ADL.SelectedValue = viewModel.Properties.PreviewAdjustment.ActiveDLighting;
            combo_ADL.SelectionChanged += this.ADLComboBox_SelectionChanged;
            combo_WB.DropDownClosed += this.WBComboBox_DropDownClosed;

            exposure_tb.Text = viewModel.Properties.PreviewAdjustment.Exposure.CurrentValue.ToString();
            wbTemp_tb.Text = viewModel.Properties.PreviewAdjustment.WhiteBalance_Temperature.CurrentValue.ToString();
            wbTint_tb.Text = viewModel.Properties.PreviewAdjustment.WhiteBalance_Tint.CurrentValue.ToString();
            // Formats the initial text, e.g. an exposure of 0.5 shows as "0.50".
            ValidateTextValue(exposure_tb);
            ValidateTextValue(wbTemp_tb);
            ValidateTextValue(wbTint_tb);
        }

        private void ADLComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            var viewModel = this.DataContext as PCUViewModel;
            if (viewModel.Properties.PreviewAdjustment == null || comboBox.SelectedItem == null)
            {
                return;
            }

            var ADL = comboBox.SelectedItem as pcu.MANAGED_ADL_ITEMINFO;
            // With no previously selected item there is nothing to compare against, so the change
            // is ignored.
            if (e.RemovedItems.Count == 0)
            {
                return;
            }

            var oldADL = e.RemovedItems[0] as pcu.MANAGED_ADL_ITEMINFO;

            if (viewModel.Properties.PreviewAdjustment == null)
            {
                return;
            }

            // An ADL entry of 0 stands for the unchanged setting and is mapped to
            // ActiveDLightingUnchangedValue, e.g. if that value is OFF, moving from entry 0 to a
            // higher entry counts as switching from OFF to on.
            int oldADLValue = oldADL.ADL == 0 ? viewModel.Properties.PreviewAdjustment.ActiveDLightingUnchangedValue : oldADL.ADL;
            int newADLValue = ADL.ADL == 0 ? viewModel.Properties.PreviewAdjustment.ActiveDLightingUnchangedValue : ADL.ADL;

            // The prompt appears only on a switch from OFF to on for an IsD2XModeCameraImage image
            // with PicCon version 1; MessageBoxCheck is evaluated last, so no dialog appears
            // unless the other checks pass.
            if (oldADLValue == (int)ActiveDLightingValue.OFF 
                && newADLValue > (int)ActiveDLightingValue.OFF
                && viewModel.Properties.IsD2XModeCameraImage == true
                && viewModel.Properties.CurrentPicConVersion == 1
                && MessageBoxCheck.Show(MessageBoxCheckType.ApplyADL) == (int)MessageBoxResult.No)
            {
                // This re-raises SelectionChanged; in that nested call the old value is on and the
                // new one is OFF, so no prompt appears and ActiveDLighting becomes OFF before this
                // outer call stores OFF again.
                combo_ADL.SelectedValue = (int)ActiveDLightingValue.OFF;
            }
            viewModel.Properties.PreviewAdjustment.ActiveDLighting = (int)combo_ADL.SelectedValue;
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Width and Height are saved too, though the constructor reads back only Left and Top.
            Rect rect = new Rect(this.Left, this.Top, this.Width, this.Height);
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            viewModel.Properties.Preferences.PreviewAdjustmentWindowRect = rect;
        }

        private void WBComboBox_DropDownClosed(object sender, EventArgs e)
        {
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            // Notifies listeners of "WhiteBalance" on Properties once the preset list closes.
            viewModel.Properties.RaisePropertyChanged("WhiteBalance");
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void textbox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            // Only Enter commits; other keys just edit the text.
            if (e.Key == Key.Return)
            {
                // Validation runs first so the conversion below reads clamped, reformatted text,
                // e.g. typing 5 into an exposure box with Max 2 gives "2.00", CurrentValue 2, and
                // the text is selected.
                bool validated = this.ValidateTextValue(textbox);
                PCUViewModel viewModel = this.DataContext as PCUViewModel;
                AdjustSliderValue aparam = null;
                // The box's Name picks which slider value receives the number.
                switch (textbox.Name)
                {
                    case "exposure_tb":
                        aparam = viewModel.Properties.PreviewAdjustment.Exposure;
                        break;
                    case "wbTemp_tb":
                        aparam = viewModel.Properties.PreviewAdjustment.WhiteBalance_Temperature;
                        break;
                    case "wbTint_tb":
                        aparam = viewModel.Properties.PreviewAdjustment.WhiteBalance_Tint;
                        break;
                }
                aparam.CurrentValue = System.Convert.ToDouble(textbox.Text);
                // Selecting the corrected text lets the user type over it at once.
                if (!validated) textbox.SelectAll();
            }
        }

        /// <summary>
        /// Same commit as Enter, but triggered when focus leaves a text box.
        /// </summary>
        private void textbox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            bool validated = this.ValidateTextValue(textbox);
            PCUViewModel viewModel = this.DataContext as PCUViewModel;
            AdjustSliderValue aparam = null;
            switch (textbox.Name)
            {
                case "exposure_tb":
                    aparam = viewModel.Properties.PreviewAdjustment.Exposure;
                    break;
                case "wbTemp_tb":
                    aparam = viewModel.Properties.PreviewAdjustment.WhiteBalance_Temperature;
                    break;
                case "wbTint_tb":
                    aparam = viewModel.Properties.PreviewAdjustment.WhiteBalance_Tint;
                    break;
            }
            aparam.CurrentValue = System.Convert.ToDouble(textbox.Text);

            if (!validated)
            {
                textbox.SelectAll();
                // Marking the preview event handled cancels the focus change, so focus stays in
                // the box until its text is valid.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns true only when the text parses and lies within [Min, Max]; otherwise it rewrites
        /// the text with the nearer bound or, if parsing fails, with the current value. Ranges come
        /// from the main window's DataContext, not this window's.
        /// </summary>
        private bool ValidateTextValue(TextBox textBox)
        {
            PCUViewModel viewModel = App.AppMainWindow.DataContext as PCUViewModel;
            AdjustSliderValue aparam = null;
            string format = "";
            double min = 0.0;
            double max = 0.0;
            switch (textBox.Name)
            {
                case "exposure_tb":
                    min = viewModel.Properties.PreviewAdjustment.Exposure.Min;
                    max = viewModel.Properties.PreviewAdjustment.Exposure.Max;
                    aparam = viewModel.Properties.PreviewAdjustment.Exposure;
                    format = "{0:0.00}";
                    break;
                case "wbTemp_tb":
                    min = viewModel.Properties.PreviewAdjustment.WhiteBalance_Temperature.Min;
                    max = viewModel.Properties.PreviewAdjustment.WhiteBalance_Temperature.Max;
                    aparam = viewModel.Properties.PreviewAdjustment.WhiteBalance_Temperature;
                    // Temperature is shown without decimals, so 5234.6 becomes "5235"; exposure
                    // and tint keep two decimals.
                    format = "{0:0}";
                    break;
                case "wbTint_tb":
                    min = viewModel.Properties.PreviewAdjustment.WhiteBalance_Tint.Min;
                    max = viewModel.Properties.PreviewAdjustment.WhiteBalance_Tint.Max;
                    aparam = viewModel.Properties.PreviewAdjustment.WhiteBalance_Tint;
                    format = "{0:0.00}";
                    break;
                default:
                    break;
            }

            double value = 0.0;
            bool result = true;
            try
            {
                value = System.Convert.ToDouble(textBox.Text);
                if (value < min)
                {
                    // Below-range input is replaced by Min, e.g. -7 with Min -5 becomes "-5.00"
                    // for tint.
                    textBox.Text = String.Format(format, min);
                    result = false;
                }
                else if (max < value)
                {
                    textBox.Text = String.Format(format, max);
                    result = false;
                }
                else
                {
                    // An in-range value is only reformatted, e.g. "1" becomes "1.00".
                    textBox.Text = String.Format(format, value);
                }
            }
            catch (Exception)
            {
                // Unparsable text falls back to the value the view model already holds.
                textBox.Text = String.Format(format, aparam.CurrentValue);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Each slider move re-runs validation on its matching text box so that box's text stays
        /// clamped and consistently formatted.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            TextBox textBox = null;
            Slider slider = sender as Slider;
            switch (slider.Name)
            {
                case "exposure_slider":
                    textBox = exposure_tb;
                    break;
                case "temperature_slider":
                    textBox = wbTemp_tb;
                    break;
                case "tint_slider":
                    textBox = wbTint_tb;
                    break;
            }
            ValidateTextValue(textBox);
        }
    }
}
