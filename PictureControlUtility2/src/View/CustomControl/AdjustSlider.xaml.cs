/*
 * Code-behind for a slider control whose data context is an AdjustSliderValue supplying Min, Max,
 * Step, CurrentValue and DefaultValue. Slider moves and checkbox clicks raise
 * AdjustedSliderValueChanged. Text typed in the box is rounded to Step, clamped to Min and Max,
 * and written to CurrentValue on Enter, and keyboard focus stays in the box while its text fails
 * that check. A tick button marks the default value on the track: its margins are recomputed when
 * the slider value, size or bound source changes or when the bound DefaultValue changes, and
 * clicking it sets CurrentValue back to the default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace PictureControlUtility2.View.CustomControl
{
    public partial class AdjustSlider : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the value is Visible until something sets it.
        /// </summary>
        public static readonly DependencyProperty TitleVisibilityProperty =
            DependencyProperty.Register(
                "TitleVisibility",
                typeof(Visibility),
                typeof(AdjustSlider)
            );
        public static readonly DependencyProperty DisabledProperty =
            DependencyProperty.Register(
                "Disabled",
                typeof(bool),
                typeof(AdjustSlider)
            );
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(
                "ImageSource",
                typeof(ImageSource),
                typeof(AdjustSlider)
            );
        public static readonly DependencyProperty DisabledImageSourceProperty =
            DependencyProperty.Register(
                "DisabledImageSource",
                typeof(ImageSource),
                typeof(AdjustSlider)
            );
        /// <summary>
        /// Registered under the name SliderColumnSpan, which is the name XAML and bindings use; the
        /// span defaults to one column.
        /// </summary>
        public static readonly DependencyProperty SliderColumnSpanSourceProperty =
            DependencyProperty.Register(
                "SliderColumnSpan",
                typeof(int),
                typeof(AdjustSlider),
                new PropertyMetadata(1)
            );

        /// <summary>
        /// Any change, whether set directly or through the binding made in the constructor, runs
        /// OnDefaultValueChanged, which moves the tick button.
        /// </summary>
        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register(
                "DefaultValue",
                typeof(double),
                typeof(AdjustSlider),
                new PropertyMetadata(0.0, OnDefaultValueChanged)
            );

        public AdjustSlider()
        {
            InitializeComponent();
            // Binds this control's DefaultValue to the data context's DefaultValue, so a change
            // there repositions the tick button without the data object calling this control.
            SetBinding(DefaultValueProperty, new Binding("DefaultValue"));
        }

        public Visibility TitleVisibility
        {
            get
            {
                return ((Visibility)(this.GetValue(TitleVisibilityProperty)));
            }
            set
            {
                this.SetValue(TitleVisibilityProperty, value);
            }
        }

        public bool Disabled
        {
            get
            {
                return ((bool)(this.GetValue(DisabledProperty)));
            }
            set
            {
                this.SetValue(DisabledProperty, value);
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                return ((ImageSource)(this.GetValue(ImageSourceProperty)));
            }
            set
            {
                this.SetValue(ImageSourceProperty, value);
            }
        }

        public ImageSource DisabledImageSource
        {
            get
            {
                return ((ImageSource)(this.GetValue(DisabledImageSourceProperty)));
            }
            set
            {
                this.SetValue(DisabledImageSourceProperty, value);
            }
        }

        public int SliderColumnSpan
        {
            get
            {
                return ((int)(this.GetValue(SliderColumnSpanSourceProperty)));
            }
            set
            {
                this.SetValue(SliderColumnSpanSourceProperty, value);
            }
        }

        public double DefaultValue
        {
            get
            {
                return ((double)(this.GetValue(DefaultValueProperty)));
            }
            set
            {
                this.SetValue(DefaultValueProperty, value);
            }
        }

        private static void OnDefaultValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            AdjustSlider target = obj as AdjustSlider;
            target.DefaultTickButtonPositionUpdate();
        }

        /// <summary>
        /// Raised with empty arguments, so subscribers get no value from the event itself.
        /// </summary>
        public event EventHandler AdjustedSliderValueChanged;

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (AdjustedSliderValueChanged != null)
            {
                AdjustedSliderValueChanged(this, EventArgs.Empty);
            }
            DefaultTickButtonPositionUpdate();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (AdjustedSliderValueChanged != null)
            {
                AdjustedSliderValueChanged(this, EventArgs.Empty);
            }
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Validation runs first so the text is already rounded and clamped when it is
                // parsed into CurrentValue; if it had to be corrected, the text is selected so the
                // change is visible.
                bool IsValidTextValue = ValidateTextValue();
                AdjustSliderValue s = this.DataContext as AdjustSliderValue;
                s.CurrentValue = Convert.ToDouble(textBox.Text);
                if (IsValidTextValue == false)
                {
                    textBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Rewrites textBox.Text as a side effect and returns false whenever it had to change what
        /// was typed: off-step, out of range or unparseable. When CurrentPicConVersion in the main
        /// window's view model is 2, values are shown with two decimals; otherwise default
        /// formatting is used.
        /// </summary>
        private bool ValidateTextValue()
        {
            PCUViewModel mainWindowVM = App.AppMainWindow.DataContext as PCUViewModel;
            string format = (mainWindowVM.Properties.CurrentPicConVersion == 2) ? "{0:0.00}" : "{0}";

            // 表示ステップ単位へ丸める(四捨五入)
            AdjustSliderValue s = this.DataContext as AdjustSliderValue;
            int n = 0;
            double ConvertedValue = 0;
            bool IsValid = true;
            try
            {
                if (Convert.ToDouble(textBox.Text) >= 0)
                {
                    // Rounds half away from zero in step units. With Step 0.5 and input 1.3: 1.3 /
                    // 0.5 = 2.6, plus 0.5 gives 3.1, floor gives n = 3, so the text becomes 1.5,
                    // or 1.50 with two decimals.
                    n = Convert.ToInt32(Math.Floor(Convert.ToDouble(textBox.Text) / s.Step + 0.5));
                }
                else
                {
                    // The negative case mirrors it: -1.3 / 0.5 = -2.6, minus 0.5 gives -3.1,
                    // truncation gives n = -3, so the text becomes -1.5.
                    n = Convert.ToInt32(Math.Truncate(Convert.ToDouble(textBox.Text) / s.Step - 0.5));
                }
                if (n * s.Step != Convert.ToDouble(textBox.Text))
                {
                    double b = (Convert.ToDouble(textBox.Text) >= 0) ? Math.Floor(n + 0.5) : Math.Ceiling(n - 0.5);
                    textBox.Text = string.Format(format, b * s.Step);
                    IsValid = false;
                }

                // Max/Min値の補正
                ConvertedValue = Convert.ToDouble(textBox.Text);
                // Clamping reads the possibly rewritten text, so a value already rounded to the
                // step can still be replaced by Min or Max; an in-range value is only reformatted
                // and still counts as valid.
                if (ConvertedValue < s.Min)
                {
                    textBox.Text = string.Format(format, s.Min);
                    IsValid = false;
                }
                else if (s.Max < ConvertedValue)
                {
                    textBox.Text = string.Format(format, s.Max);
                    IsValid = false;
                }
                else
                {
                    textBox.Text = string.Format(format, ConvertedValue);
                }
            }
            catch (Exception)
            {
                // Any exception inside the try, such as text that does not parse as a number,
                // resets the box to 0 and reports it as invalid.
                textBox.Text = string.Format(format, 0);
                IsValid = false;
            }
            return IsValid;
        }

        private void textBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Marking the preview event handled cancels the focus change, so focus stays in the
            // box. Because the text has already been corrected, the next attempt to leave passes
            // validation and succeeds.
            if (ValidateTextValue() == false)
            {
                textBox.SelectAll();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Places the button over the default value on the slider track. For example, Min -3, Max 3
        /// and default 0 give a factor of 0.5. A 232-pixel slider leaves w = 232 - 32 = 200, and a
        /// 10-pixel button then gets left 95.5 and right 94.5. Until the range arrives (Min = Max)
        /// there is no position, and the button stays where it is.
        /// </summary>
        public void DefaultTickButtonPositionUpdate()
        {
            AdjustSliderValue s = this.DataContext as AdjustSliderValue;
            if (s != null && s.Max > s.Min)
            {
                double factor = (s.DefaultValue - s.Min) / (s.Max - s.Min);
                double sliderThumbWidth = 16;   // スライダーのスレッド幅
                double w = slider.RenderSize.Width - sliderThumbWidth * 2.0;     // 描画面積からスレッドの太さを減じる
                double buttonWidth = defaultTickButton.RenderSize.Width; // 表示ボタンの太さ

                // 中心位置をずらすため、0.5ボタン幅分左にずらす。0.5ピクセルずらすことでボタン端の表示が鮮明になる
                double left = w * factor - (buttonWidth / 2.0) + 0.5;
                double right = w - left - buttonWidth;
                // Thickness is a struct, so the margin is copied, changed and assigned back; Top
                // and Bottom keep their values.
                Thickness margin = defaultTickButton.Margin;
                margin.Left = left;
                margin.Right = right;
                defaultTickButton.Margin = margin;
            }
        }

        /// <summary>
        /// A new slider width changes the track width w, so the tick has to move.
        /// </summary>
        private void Slider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DefaultTickButtonPositionUpdate();
        }

        private void Slider_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            DefaultTickButtonPositionUpdate();
        }

        private void DefaultTickButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the bound value resets; the tick stays where it is because DefaultValue is
            // unchanged.
            AdjustSliderValue s = this.DataContext as AdjustSliderValue;
            s.CurrentValue = s.DefaultValue;
        }
    }
}
