/*
 * Holds preview adjustment state: zoom ratio, a rotation angle kept to quarter turns, and exposure
 * and white-balance slider values. It also keeps the selected white balance and ADL numbers and
 * the lists of available white balance and ADL items. The constructor creates the three slider
 * objects, tags each with its slider type and starts both lists empty, so the getters return
 * objects right after construction. Setters store a changed value and report its name through
 * RaisePropertyChanged; the rotation setter first filters and normalizes its input.
 */
using System;
using System.Collections.Generic;

namespace PictureControlUtility2
{
    internal class PreviewAdjustmentParameters : PropertyBase
    {
        public bool SuppressEvent = false;

        public PreviewAdjustmentParameters()
        {
            // Each slider object gets its Type right after creation, so code receiving one of the
            // three can tell exposure, temperature and tint apart by the object alone.
            Exposure = new AdjustSliderValue ();
            Exposure.Type = AdjustSliderValue.SliderType.Exposure;

            WhiteBalance_Temperature = new AdjustSliderValue ();
            WhiteBalance_Temperature.Type = AdjustSliderValue.SliderType.WhiteBalance_Temperature;

            WhiteBalance_Tint = new AdjustSliderValue ();
            WhiteBalance_Tint.Type = AdjustSliderValue.SliderType.WhiteBalance_Tint;

            // The lists start empty rather than null, so binding to or iterating them works before
            // any real items are assigned.
            AvailableWhiteBalanceList = new List<pcu.MANAGED_WB_ITEMINFO> ();

            AvailableADLList = new List<pcu.MANAGED_ADL_ITEMINFO> ();
        }

        /// <summary>Preview ZoomRatio
        /// </summary>
        public double PreviewZoomRatio
        {
            set {
                // Exact double comparison: any difference, however small, counts as a change and
                // notifies.
                if (_previewZoomRatio != value) {
                    _previewZoomRatio = value;
                    RaisePropertyChanged ("PreviewZoomRatio");
                }
            }
            get {
                return _previewZoomRatio;
            }
        }
        private double _previewZoomRatio;

        /// <summary>Preview Rotation Degree
        /// </summary>
        public int PreviewRotationDegree
        {
            set {
                int newval = value;
                // Only multiples of 90 are accepted. Anything else, such as 45, returns without
                // storing or notifying and leaves the previous angle in place.
                if (newval % 90 != 0) {
                    return;
                }
                // Negative angles are raised one full turn at a time; for example, -450 becomes
                // -90 and then 270.
                while (newval < 0) {
                    newval += 360;
                }
                // Folds large angles into one turn, for example 450 to 90 and 360 to 0, so the
                // stored value is always 0, 90, 180 or 270.
                newval = newval % 360;

                // Compares the normalized angle, so setting -90 when 270 is stored raises nothing.
                if (_previewRotationDegree != newval) {
                    _previewRotationDegree = newval;
                    RaisePropertyChanged ("PreviewRotationDegree");
                }
            }
            get {
                return _previewRotationDegree;
            }
        }
        /// <summary>
        /// Starts at 0, which is already within the normalized range.
        /// </summary>
        private int _previewRotationDegree;

        /// <summary>Exposure
        /// </summary>
        public AdjustSliderValue Exposure
        {
            set {
                if (_exposure != value) {
                    _exposure = value;
                    RaisePropertyChanged ("Exposure");
                }
            }
            get {
                return _exposure;
            }
        }
        private AdjustSliderValue _exposure;

        /// <summary>Available White Balance List
        /// </summary>
        public List<pcu.MANAGED_WB_ITEMINFO> AvailableWhiteBalanceList
        {
            set {
                // List comparison is by reference. A new list with the same items still notifies,
                // while adding to or removing from the current list raises nothing here.
                if (_availableWhiteBalanceList != value) {
                    _availableWhiteBalanceList = value;
                    RaisePropertyChanged ("AvailableWhiteBalanceList");
                }
            }
            get {
                return _availableWhiteBalanceList;
            }
        }
        private List<pcu.MANAGED_WB_ITEMINFO> _availableWhiteBalanceList;

        /// <summary>Available ADL List
        /// </summary>
        public List<pcu.MANAGED_ADL_ITEMINFO> AvailableADLList
        {
            set {
                if (_availableADLList != value) {
                    _availableADLList = value;
                    RaisePropertyChanged ("AvailableADLList");
                }
            }
            get {
                return _availableADLList;
            }
        }
        private List<pcu.MANAGED_ADL_ITEMINFO> _availableADLList;

        /// <summary>White Balance
        /// </summary>
        public int WhiteBalance
        {
            set {
                if (_whitebalance != value) {
                    _whitebalance = value;
                    RaisePropertyChanged ("WhiteBalance");
                }
            }
            get {
                return _whitebalance;
            }
        }
        private int _whitebalance;

        /// <summary>White Balance Temperature
        /// </summary>
        public AdjustSliderValue WhiteBalance_Temperature
        {
            set {
                if (_whitebalance_temperature != value) {
                    _whitebalance_temperature = value;
                    RaisePropertyChanged ("WhiteBalance_Temperature");
                }
            }
            get {
                return _whitebalance_temperature;
            }
        }
        private AdjustSliderValue _whitebalance_temperature;

        /// <summary>White Balance Tint
        /// </summary>
        public AdjustSliderValue WhiteBalance_Tint
        {
            set {
                if (_whitebalance_tint != value) {
                    _whitebalance_tint = value;
                    RaisePropertyChanged ("WhiteBalance_Tint");
                }
            }
            get {
                return _whitebalance_tint;
            }
        }
        private AdjustSliderValue _whitebalance_tint;

        /// <summary>Can Enable ADL
        /// </summary>
        public bool CanEnableADL
        {
            set {
                if (_canEnableADL != value) {
                    _canEnableADL = value;
                    RaisePropertyChanged ("CanEnableADL");
                }
            }
            get {
                return _canEnableADL;
            }
        }
        private bool _canEnableADL;

        /// <summary>ADL Unchanged Value
        /// </summary>
        public int ActiveDLightingUnchangedValue
        {
            set {
                // Same compare-then-notify pattern as ActiveDLighting below; the two numbers are
                // stored separately and neither setter touches the other.
                if (_activeDLightingUnchangedValue != value) {
                    _activeDLightingUnchangedValue = value;
                    RaisePropertyChanged ("ActiveDLightingUnchangedValue");
                }
            }
            get {
                return _activeDLightingUnchangedValue;
            }
        }
        private int _activeDLightingUnchangedValue;

        /// <summary>ADL
        /// </summary>
        public int ActiveDLighting
        {
            set {
                if (_activedlighting != value) {
                    _activedlighting = value;
                    RaisePropertyChanged ("ActiveDLighting");
                }
            }
            get {
                return _activedlighting;
            }
        }
        private int _activedlighting;


    }
}
