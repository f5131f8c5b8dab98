using System.Windows;

namespace PictureControlUtility2
{
    /// <summary>
    /// The value and range of one adjustment slider. Each property announces its own name when it
    /// changes; the view model listens for "CurrentValue" and "IsAuto" and tells the sliders
    /// apart by Type.
    /// </summary>
    public class AdjustSliderValue : PropertyBase
    {
        public enum SliderType
        {
            QuickAdjust,
            Sharpening,
            Clarity,
            Contrast,
            Brightness,
            Saturation,
            Hue,
            ToningSaturation,
            Exposure,
            WhiteBalance_Temperature,
            WhiteBalance_Tint
        }

        private SliderType _type;
        /// <summary>
        /// Nothing here keeps CurrentValue within Min and Max or on a Step boundary.
        /// </summary>
        private double _currentValue, _min, _max, _step, _defaultValue;
        private bool _canSetValue, _isAuto, _showDisabledText;
        private string _text, _disabledText;
        private Visibility _autoCheckBoxVisibility;

        public SliderType Type { get { return _type; } set { Set(ref _type, value, "Type"); } }
        /// <summary>
        /// Set is given each name as a string, so renaming a property without its string stops the
        /// view model hearing CurrentValue or IsAuto.
        /// </summary>
        public double CurrentValue { get { return _currentValue; } set { Set(ref _currentValue, value, "CurrentValue"); } }
        public double Min { get { return _min; } set { Set(ref _min, value, "Min"); } }
        public double Max { get { return _max; } set { Set(ref _max, value, "Max"); } }
        public double Step { get { return _step; } set { Set(ref _step, value, "Step"); } }
        public double DefaultValue { get { return _defaultValue; } set { Set(ref _defaultValue, value, "DefaultValue"); } }
        public bool CanSetValue { get { return _canSetValue; } set { Set(ref _canSetValue, value, "CanSetValue"); } }
        public bool IsAuto { get { return _isAuto; } set { Set(ref _isAuto, value, "IsAuto"); } }
        public bool ShowDisabledText { get { return _showDisabledText; } set { Set(ref _showDisabledText, value, "ShowDisabledText"); } }
        public string Text { get { return _text; } set { Set(ref _text, value, "Text"); } }
        public string DisabledText { get { return _disabledText; } set { Set(ref _disabledText, value, "DisabledText"); } }
        public Visibility AutoCheckBoxVisibility { get { return _autoCheckBoxVisibility; } set { Set(ref _autoCheckBoxVisibility, value, "AutoCheckBoxVisibility"); } }

        /// <summary>
        /// A copy of the values, with no listeners attached.
        /// </summary>
        public AdjustSliderValue CloneValue()
        {
            // Fields are set directly, not through the properties, so building the copy raises no
            // change notifications; the two strings are shared with the source.
            return new AdjustSliderValue()
            {
                _type = _type, _currentValue = _currentValue, _min = _min, _max = _max, _step = _step,
                _defaultValue = _defaultValue, _canSetValue = _canSetValue, _isAuto = _isAuto,
                _showDisabledText = _showDisabledText, _text = _text, _disabledText = _disabledText,
                _autoCheckBoxVisibility = _autoCheckBoxVisibility
            };
        }
    }
}
