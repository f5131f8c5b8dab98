/*
 * Holds UI preference state for the application: visibility of the thumbnail, parameter and D2X
 * areas, and whether the main window is maximized. It also keeps the rectangles of the main window
 * and the dialog and floating windows, the last export and open folders, floating states, pane
 * collapse and width values, and expander states. Each property keeps its value in a private
 * backing field. Only a real change reaches RaisePropertyChanged, called with the property's own
 * name. defaultImagePath separately builds a file path under the application's base directory.
 */
using System;
using System.Windows;

namespace PictureControlUtility2
{
    /// <summary>
    /// Derives from PropertyBase for RaisePropertyChanged. Every setter here follows the same
    /// order: compare, store, then notify. The store must come before the notification, or a
    /// handler that reads the property in response would still see the old value.
    /// </summary>
    internal class PreferenceData : PropertyBase
    {
        /// <summary>Default image file path
        /// </summary>
        public static String defaultImagePath()
        {
            // Plain concatenation adds no separator, so the file ends up inside the base directory
            // only because BaseDirectory normally ends with one. The path is rebuilt on each call,
            // and nothing here checks that the file exists.
            return AppDomain.CurrentDomain.BaseDirectory + "PicCon.bin";
        }

        /// <summary>Is Thumbnail Area Visible
        /// </summary>
        public bool IsThumbnailVisible
        {
            set {
                // The equality guard makes assigning the current value a no-op. For example,
                // setting true when the field is already true neither writes nor notifies, so
                // listeners only hear about real changes.
                if (_isThumbnailVisible != value) {
                    _isThumbnailVisible = value;
                    // The literal must match the property name exactly; renaming the property
                    // without updating this string leaves listeners watching a name that is never
                    // raised.
                    RaisePropertyChanged ("IsThumbnailVisible");
                }
            }
            get {
                return _isThumbnailVisible;
            }
        }
        /// <summary>
        /// Starts true, so the thumbnail area counts as visible until something assigns false; the
        /// parameter area flag below has the same default.
        /// </summary>
        private bool _isThumbnailVisible = true;

        /// <summary>Is Parameter Area Visible
        /// </summary>
        public bool IsParametersVisible
        {
            set {
                if (_isParametersVisible != value) {
                    _isParametersVisible = value;
                    RaisePropertyChanged ("IsParametersVisible");
                }
            }
            get {
                return _isParametersVisible;
            }
        }
        private bool _isParametersVisible = true;

        /// <summary>Is D2X Mode shoot Visible
        /// </summary>
        public bool IsD2XModeVisible
        {
            set {
                if (_isD2XModeVisible != value) {
                    _isD2XModeVisible = value;
                    RaisePropertyChanged ("IsD2XModeVisible");
                }
            }
            get {
                return _isD2XModeVisible;
            }
        }
        /// <summary>
        /// Left at the bool default of false, unlike the two visibility flags above.
        /// </summary>
        private bool _isD2XModeVisible;

        /// <summary>Is Main Window Maximized
        /// </summary>
        public bool IsMainWindowMaximized
        {
            set {
                if (_isMainWindowMaximized != value) {
                    _isMainWindowMaximized = value;
                    RaisePropertyChanged ("IsMainWindowMaximized");
                }
            }
            get {
                return _isMainWindowMaximized;
            }
        }
        /// <summary>
        /// Defaults to false, so the main window is treated as not maximized until assigned.
        /// </summary>
        private bool _isMainWindowMaximized;

        /// <summary>Main Window Rectangle
        /// </summary>
        public Rect? MainWindowRect {
            set {
                // For Rect? the != is the lifted operator. Null versus any rectangle counts as a
                // change, and two rectangles compare by X, Y, Width and Height, so moving a window
                // by one unit notifies while assigning identical bounds does not.
                if (_mainWindowRect != value) {
                    _mainWindowRect = value;
                    RaisePropertyChanged ("MainWindowRect");
                }
            }
            get {
                return _mainWindowRect;
            }
        }
        /// <summary>
        /// Null until assigned, which keeps "no bounds stored" apart from every real rectangle,
        /// including an empty one; the other window rectangle fields below work the same way.
        /// </summary>
        private Rect? _mainWindowRect;

        /// <summary>Sharing Window Rectangle
        /// </summary>
        public Rect? SharingFloatingWindowRect {
            set {
                // Each window rectangle is independent: setting this one raises only its own name
                // and leaves the main window and other floating windows untouched.
                if (_sharingFloatingWindowRect != value) {
                    _sharingFloatingWindowRect = value;
                    RaisePropertyChanged ("SharingFloatingWindowRect");
                }
            }
            get {
                return _sharingFloatingWindowRect;
            }
        }
        private Rect? _sharingFloatingWindowRect;

        /// <summary>Histogram Window Rectangle
        /// </summary>
        public Rect? HistogramFloatingWindowRect {
            set {
                if (_histogramFloatingWindowRect != value) {
                    _histogramFloatingWindowRect = value;
                    RaisePropertyChanged ("HistogramFloatingWindowRect");
                }
            }
            get {
                return _histogramFloatingWindowRect;
            }
        }
        private Rect? _histogramFloatingWindowRect;

        /// <summary>Adjust Window Rectangle
        /// </summary>
        public Rect? AdjustFloatingWindowRect {
            set {
                if (_adjustFloatingWindowRect != value) {
                    _adjustFloatingWindowRect = value;
                    RaisePropertyChanged ("AdjustFloatingWindowRect");
                }
            }
            get {
                return _adjustFloatingWindowRect;
            }
        }
        private Rect? _adjustFloatingWindowRect;

        /// <summary>Tone Curve Window Rectangle
        /// </summary>
        public Rect? ToneCurveFloatingWindowRect {
            set {
                if (_toneCurveFloatingWindowRect != value) {
                    _toneCurveFloatingWindowRect = value;
                    RaisePropertyChanged ("ToneCurveFloatingWindowRect");
                }
            }
            get {
                return _toneCurveFloatingWindowRect;
            }
        }
        private Rect? _toneCurveFloatingWindowRect;

        /// <summary>Product List Dialog Window Rectangle
        /// </summary>
        public Rect? ProductListDialogWindowRect {
            set {
                if (_productListDialogWindowRect != value) {
                    _productListDialogWindowRect = value;
                    RaisePropertyChanged ("ProductListDialogWindowRect");
                }
            }
            get {
                return _productListDialogWindowRect;
            }
        }
        private Rect? _productListDialogWindowRect;

        /// <summary>PreviewAdjustment Window Rectangle
        /// </summary>
        public Rect? PreviewAdjustmentWindowRect {
            set {
                if (_previewAdjustmentWindowRect != value) {
                    _previewAdjustmentWindowRect = value;
                    RaisePropertyChanged ("PreviewAdjustmentWindowRect");
                }
            }
            get {
                return _previewAdjustmentWindowRect;
            }
        }
        private Rect? _previewAdjustmentWindowRect;

        /// <summary>Preference Dialog Window Rectangle
        /// </summary>
        public Rect? PreferenceWindowRect {
            set {
                if (_preferenceWindowRect != value) {
                    _preferenceWindowRect = value;
                    RaisePropertyChanged ("PreferenceWindowRect");
                }
            }
            get {
                return _preferenceWindowRect;
            }
        }
        private Rect? _preferenceWindowRect;

        /// <summary>ExportFile Dialog Window Rectangle
        /// </summary>
        public Rect? ExportFileWindowRect {
            set {
                if (_exportFileWindowRect != value) {
                    _exportFileWindowRect = value;
                    RaisePropertyChanged ("ExportFileWindowRect");
                }
            }
            get {
                return _exportFileWindowRect;
            }
        }
        private Rect? _exportFileWindowRect;

        /// <summary>Export Folder Path
        /// </summary>
        public string LastExportFolderPath
        {
            set {
                // String != compares contents, not references, so an equal string built elsewhere
                // raises nothing. Null and the empty string count as different values, so moving
                // between them notifies.
                if (_lastExportFolderPath != value) {
                    _lastExportFolderPath = value;
                    RaisePropertyChanged ("LastExportFolderPath");
                }
            }
            get {
                return _lastExportFolderPath;
            }
        }
        /// <summary>
        /// Null until first assigned, so readers must handle a missing folder; the open-folder
        /// field below starts the same way.
        /// </summary>
        private string _lastExportFolderPath;

        /// <summary>Open Folder Path
        /// </summary>
        public string LastOpenImageFolderPath
        {
            set {
                if (_lastOpenImageFolderPath != value) {
                    _lastOpenImageFolderPath = value;
                    RaisePropertyChanged ("LastOpenImageFolderPath");
                }
            }
            get {
                return _lastOpenImageFolderPath;
            }
        }
        private string _lastOpenImageFolderPath;

        /// <summary>Sharing Floating State
        /// </summary>
        public bool? SharingFloatingState
        {
            set {
                // A bool? has three states that all differ from one another, so going from null to
                // false is a change and raises a notification, just as false to true does.
                if (_sharingFloatingState != value) {
                    _sharingFloatingState = value;
                    RaisePropertyChanged ("SharingFloatingState");
                }
            }
            get {
                return _sharingFloatingState;
            }
        }
        /// <summary>
        /// Null until assigned, kept distinct from false; the other floating-state, pane-collapsed
        /// and expander fields below share this default.
        /// </summary>
        private bool? _sharingFloatingState;

        /// <summary>Histogram Floating State
        /// </summary>
        public bool? HistogramFloatingState
        {
            set {
                if (_histogramFloatingState != value) {
                    _histogramFloatingState = value;
                    RaisePropertyChanged ("HistogramFloatingState");
                }
            }
            get {
                return _histogramFloatingState;
            }
        }
        private bool? _histogramFloatingState;

        /// <summary>Adjust Floating State
        /// </summary>
        public bool? AdjustFloatingState
        {
            set {
                if (_adjustFloatingState != value) {
                    _adjustFloatingState = value;
                    RaisePropertyChanged ("AdjustFloatingState");
                }
            }
            get {
                return _adjustFloatingState;
            }
        }
        private bool? _adjustFloatingState;

        /// <summary>Tone Curve Floating State
        /// </summary>
        public bool? ToneCurveFloatingState
        {
            set {
                if (_toneCurveFloatingState != value) {
                    _toneCurveFloatingState = value;
                    RaisePropertyChanged ("ToneCurveFloatingState");
                }
            }
            get {
                return _toneCurveFloatingState;
            }
        }
        private bool? _toneCurveFloatingState;

        /// <summary>First Pane Collapsed
        /// </summary>
        public bool? FirstPaneCollapsed
        {
            set {
                // Same tri-state rule as the floating states: null, true and false are each
                // distinct values here.
                if (_firstPaneCollapsed != value) {
                    _firstPaneCollapsed = value;
                    RaisePropertyChanged ("FirstPaneCollapsed");
                }
            }
            get {
                return _firstPaneCollapsed;
            }
        }
        private bool? _firstPaneCollapsed;

        /// <summary>First Pane Width
        /// </summary>
        public GridLength? FirstPaneWidth
        {
            set {
                // GridLength? equality covers both the number and the unit type. For example, 200
                // pixels and 200 star differ, so changing either one notifies, and null versus any
                // width is a change.
                if (_firstPaneWidth != value) {
                    _firstPaneWidth = value;
                    RaisePropertyChanged ("FirstPaneWidth");
                }
            }
            get {
                return _firstPaneWidth;
            }
        }
        /// <summary>
        /// Null until assigned, so no width is implied for the first pane until a caller supplies
        /// one; the third pane width below behaves alike.
        /// </summary>
        private GridLength? _firstPaneWidth;

        /// <summary>Third Pane Collapsed
        /// </summary>
        public bool? ThirdPaneCollapsed
        {
            set {
                if (_thirdPaneCollapsed != value) {
                    _thirdPaneCollapsed = value;
                    RaisePropertyChanged ("ThirdPaneCollapsed");
                }
            }
            get {
                return _thirdPaneCollapsed;
            }
        }
        private bool? _thirdPaneCollapsed;

        /// <summary>Third Pane Width
        /// </summary>
        public GridLength? ThirdPaneWidth
        {
            set {
                if (_thirdPaneWidth != value) {
                    _thirdPaneWidth = value;
                    RaisePropertyChanged ("ThirdPaneWidth");
                }
            }
            get {
                return _thirdPaneWidth;
            }
        }
        private GridLength? _thirdPaneWidth;

        /// <summary>Preview Adjust Expanded
        /// </summary>
        public bool? PreviewAdjustExpanded
        {
            set {
                // The three expander flags each notify independently, so expanding one section
                // raises only that section's name.
                if (_previewAdjustExpanded != value) {
                    _previewAdjustExpanded = value;
                    RaisePropertyChanged ("PreviewAdjustExpanded");
                }
            }
            get {
                return _previewAdjustExpanded;
            }
        }
        private bool? _previewAdjustExpanded;

        /// <summary>Quick Adjust Expanded
        /// </summary>
        public bool? QuickAdjustExpanded
        {
            set {
                if (_quickAdjustExpanded != value) {
                    _quickAdjustExpanded = value;
                    RaisePropertyChanged ("QuickAdjustExpanded");
                }
            }
            get {
                return _quickAdjustExpanded;
            }
        }
        private bool? _quickAdjustExpanded;

        /// <summary>Detail Adjust Expanded
        /// </summary>
        public bool? DetailAdjustExpanded
        {
            set {
                if (_detailAdjustExpanded != value) {
                    _detailAdjustExpanded = value;
                    RaisePropertyChanged ("DetailAdjustExpanded");
                }
            }
            get {
                return _detailAdjustExpanded;
            }
        }
        private bool? _detailAdjustExpanded;
    }
}
