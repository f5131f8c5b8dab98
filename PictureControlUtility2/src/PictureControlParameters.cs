/*
 * Holds one picture control entry as a bindable model built on PropertyBase. Plain stored values
 * (sliders, flags, filter and toning choices, name, comment, LUT data) sit beside computed
 * properties that bindings read. The computed ones come from two sources. PicconID's version bits
 * decide base or custom, the saved version and the Extension label. BasePicconID, through a fixed
 * ID-to-name table, gives names, short names, descriptions, icons and the monochrome flag. Each
 * setter raises a change only when the value differs, and setters whose values feed computed
 * properties re-raise those names too. Display text comes from App.GetLang() localized keys, and
 * icon getters build a new BitmapImage from a pack URI on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace PictureControlUtility2
{
    /// <summary>
    /// PicconID packs two things. The low 24 bits are the created number, and bits 24 and 25
    /// (0x01000000, 0x02000000) mark a version 1 or version 2 entry. An ID with neither bit set
    /// counts as a base entry. For example 0x02000005 reads as created number 5, saved version 2
    /// and custom, while 0x00000005 reads as base with saved version 0.
    /// </summary>
    public class PictureControlParameters : PropertyBase
    {
        private BitmapSource _thumbnail;
        private int _modifiedPictureControlVersion;
        private int _recordedPictureControlVersion;
        private bool _isValidParameters;
        private bool _isDetailAdjustApplied;
        private bool _isModified;
        private bool _isSelectable;
        private int _picconID;
        private int _basePicconID;
        private AdjustSliderValue _quickAdjust;
        private AdjustSliderValue _brightness;
        private AdjustSliderValue _contrast;
        private AdjustSliderValue _hue;
        private AdjustSliderValue _saturation;
        private AdjustSliderValue _sharpening;
        private AdjustSliderValue _toningSaturation;
        private bool _isAutoSaturationEnabled;
        private bool _isAutoSharpeningEnabled;
        private bool _isAutoContrastEnabled;
        private bool _isAutoClarityEnabled;
        private bool _canUseCustomCurve;
        private bool _usingCustomCurve;
        private string _name;
        private int _process;
        private AdjustSliderValue _clarity;
        private List<pcu.MANAGED_FILTER_ITEMINFO> _availableFilterList;
        private List<pcu.MANAGED_TONING_ITEMINFO> _availableToningList;
        private bool _canSetFilter;
        /// <summary>
        /// Starts at -1 until a filter is assigned. FilterTypeString looks this value up in
        /// AvailableFilterList and yields "" when no item matches.
        /// </summary>
        private int _filterType = -1;
        private bool _canSetToning;
        /// <summary>
        /// Starts at -1 like _filterType. ToningString resolves it against AvailableToningList.
        /// </summary>
        private int _toning = -1;
        /// <summary>
        /// Comment returns this stored text only for custom entries; base entries get a localized
        /// description instead.
        /// </summary>
        private string _comment;
        private string _copyright;
        private LUTParameters _lut_parameters;

        /// <summary>
        /// Every slider, both lists and LUTData start non-null. This lets the DisplayValue and Icon
        /// getters read IsAuto, CurrentValue and CanSetValue, and lets the string lookups run LINQ
        /// over the lists, without null checks. With the lists still empty, FilterTypeString and
        /// ToningString return "".
        /// </summary>
        public PictureControlParameters()
        {
            QuickAdjust = new AdjustSliderValue();
            Brightness = new AdjustSliderValue();
            Contrast = new AdjustSliderValue();
            Hue = new AdjustSliderValue();
            Saturation = new AdjustSliderValue();
            Sharpening = new AdjustSliderValue();
            ToningSaturation = new AdjustSliderValue();
            Clarity = new AdjustSliderValue();

            AvailableFilterList = new List<pcu.MANAGED_FILTER_ITEMINFO>();
            AvailableToningList = new List<pcu.MANAGED_TONING_ITEMINFO>();
            LUTData = new LUTParameters();
        }

        public BitmapSource Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                // Compares references, so assigning the same BitmapSource instance again raises
                // nothing.
                if (_thumbnail != value)
                {
                    _thumbnail = value;
                    RaisePropertyChanged("Thumbnail");
                }
            }
        }

        public int ModifiedPictureControlVersion
        {
            get { return _modifiedPictureControlVersion; }
            set
            {
                // Extension and every DisplayValue (through ValueFormatter) read this version.
                if (_modifiedPictureControlVersion != value)
                {
                    _modifiedPictureControlVersion = value;
                    RaisePropertyChanged("ModifiedPictureControlVersion");
                    RaisePropertyChanged("Extension");
                    RaisePropertyChanged("ValueFormatter");
                    RaisePropertyChanged("BrightnessDisplayValue");
                    RaisePropertyChanged("ContrastDisplayValue");
                    RaisePropertyChanged("HueDisplayValue");
                    RaisePropertyChanged("SaturationDisplayValue");
                    RaisePropertyChanged("SharpeningDisplayValue");
                    RaisePropertyChanged("ClarityDisplayValue");
                }
            }
        }

        /// <summary>
        /// Masks off the top 8 bits of PicconID and keeps the low 24. For example 0x01000123 gives
        /// 0x123 (291), and a base ID such as 0x00000040 comes back unchanged as 64.
        /// </summary>
        public int CreatedNumber
        {
            get
            {
                return PicconID & (0x00FFFFFF);
            }
        }

        /// <summary>
        /// Reads the version flag bits of PicconID. Bit 25 is tested first, so an ID with both
        /// 0x02000000 and 0x01000000 set reports 2. The result is 0 exactly when IsBasePiccon is
        /// true.
        /// </summary>
        public int SavedPictureControlVersion
        {
            get
            {
                int nPictureControlVersion = 0;
                if ((PicconID & (0x02000000)) == (0x02000000))
                {
                    nPictureControlVersion = 2;
                }
                else if ((PicconID & (0x01000000)) == (0x01000000))
                {
                    nPictureControlVersion = 1;
                }
                return nPictureControlVersion;
            }
        }

        public int RecordedPictureControlVersion
        {
            get { return _recordedPictureControlVersion; }
            set
            {
                if (_recordedPictureControlVersion != value)
                {
                    _recordedPictureControlVersion = value;
                    RaisePropertyChanged("RecordedPictureControlVersion");
                }
            }
        }

        /// <summary>
        /// Picks a localized label by version. The version stored in PicconID wins, and
        /// ModifiedPictureControlVersion decides only when that stored version is 0, that is, for a
        /// base entry. For example, a base entry with ModifiedPictureControlVersion 2 gets the
        /// IDS_PCU_NP2 text. With ModifiedPictureControlVersion 0 it falls through to the literal
        /// "UNKNOWN", which is not localized.
        /// </summary>
        public string Extension
        {
            get
            {
                switch (SavedPictureControlVersion)
                {
                    case 2:
                        return App.GetLang().GetLocalizedString("IDS_PCU_NP2");
                    case 1:
                        return App.GetLang().GetLocalizedString("IDS_PCU_NCP");
                    case 0:
                        switch (ModifiedPictureControlVersion)
                        {
                            case 2:
                                return App.GetLang().GetLocalizedString("IDS_PCU_NP2");
                            case 1:
                                return App.GetLang().GetLocalizedString("IDS_PCU_NCP");
                        }
                        // Leaving the outer switch here sends an unmatched modified version on to
                        // the "UNKNOWN" return below.
                        break;
                }
                return "UNKNOWN";
            }
        }

        public bool IsValidParameters
        {
            get { return _isValidParameters; }
            set
            {
                if (_isValidParameters != value)
                {
                    _isValidParameters = value;
                    RaisePropertyChanged("IsValidParameters");
                }
            }
        }

        public bool IsDetailAdjustApplied
        {
            get { return _isDetailAdjustApplied; }
            set
            {
                if (_isDetailAdjustApplied != value)
                {
                    _isDetailAdjustApplied = value;
                    RaisePropertyChanged("IsDetailAdjustApplied");
                }
            }
        }

        public bool IsModified
        {
            get { return _isModified; }
            set
            {
                if (_isModified != value)
                {
                    _isModified = value;
                    RaisePropertyChanged("IsModified");
                }
            }
        }

        /// <summary>
        /// The icon getters choose between their "_2" and "_1" image files by this flag, some also
        /// requiring the slider's CanSetValue.
        /// </summary>
        public bool IsSelectable
        {
            get { return _isSelectable; }
            set
            {
                if (_isSelectable != value)
                {
                    _isSelectable = value;
                    RaisePropertyChanged("IsSelectable");
                }
            }
        }

        public int PicconID
        {
            get { return _picconID; }
            set
            {
                // Besides its own change, this asks bindings to recompute IsBasePiccon,
                // IsCustomPiccon and Extension, which read the version bits of this ID.
                if (value != _picconID)
                {
                    _picconID = value;
                    RaisePropertyChanged("PicconID");
                    RaisePropertyChanged("IsBasePiccon");
                    RaisePropertyChanged("IsCustomPiccon");
                    RaisePropertyChanged("IsMonochrome");
                    RaisePropertyChanged("Extension");
                }
            }
        }

        public int BasePicconID
        {
            get { return _basePicconID; }
            set
            {
                // The names, and the icon, short name and monochrome flag that switch on
                // BasePicconName, are computed from BasePicconID, so they are re-raised with it.
                // Comment is not: the view model hands every Comment change to the engine.
                if (value != _basePicconID)
                {
                    _basePicconID = value;
                    RaisePropertyChanged("BasePicconID");
                    RaisePropertyChanged("BasePicconName");
                    RaisePropertyChanged("BasePicconNameForDisplay");
                    RaisePropertyChanged("IsMonochrome");
                    RaisePropertyChanged("Icon");
                    RaisePropertyChanged("ShortBasePicconName");
                }
            }
        }

        /// <summary>
        /// Builds the list icon from pack resources. Base entries map BasePicconName to a fixed
        /// image, and every custom entry shares one image. Only FLAT and custom entries switch
        /// between the "_2" file when IsSelectable and the "_1" file otherwise; the other base
        /// names always use "_2". A base entry whose BasePicconID is outside the name table leaves
        /// uri null, so the getter returns null instead of an image.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage Icon
        {
            get
            {
                System.Windows.Media.Imaging.BitmapImage img = null;
                Uri uri = null;
                // All list images sit under this pack folder; each case appends only a file name.
                string strPath = "pack://application:,,,/GraphicParts/01_Picture_Control_List_(PL)/";
                // IsBasePiccon reads the version bits of PicconID, while the switch below reads
                // BasePicconID, so both IDs together select the image.
                if (IsBasePiccon)
                {
                    switch (BasePicconName)
                    {
                        case "STANDARD":
                            uri = new Uri(strPath + "PLI1_2_36x16.png");
                            break;
                        case "NEUTRAL":
                            uri = new Uri(strPath + "PLI2_2_36x16.png");
                            break;
                        case "VIVID":
                            uri = new Uri(strPath + "PLI6_2_36x16.png");
                            break;
                        case "MONOCHROME":
                            uri = new Uri(strPath + "PLI7_2_36x16.png");
                            break;
                        case "D2XMODE1":
                            uri = new Uri(strPath + "PLI8_2_32x16.png");
                            break;
                        case "D2XMODE2":
                            uri = new Uri(strPath + "PLI9_2_32x16.png");
                            break;
                        case "D2XMODE3":
                            uri = new Uri(strPath + "PLI10_2_32x16.png");
                            break;
                        case "PORTRAIT":
                            uri = new Uri(strPath + "PLI4_2_36x16.png");
                            break;
                        case "LANDSCAPE":
                            uri = new Uri(strPath + "PLI5_2_36x16.png");
                            break;
                        case "FLAT":
                            if (IsSelectable)
                            {
                                uri = new Uri(strPath + "PLI3_2_36x16.png");
                            }
                            else
                            {
                                uri = new Uri(strPath + "PLI3_1_36x16.png");
                            }
                            break;
                    }
                }
                else
                {
                    // Custom entries ignore BasePicconName and use one image in a selectable or
                    // unselectable variant.
                    if (IsSelectable)
                    {
                        uri = new Uri(strPath + "PLI11_2_36x16.png");
                    }
                    else
                    {
                        if (IsSelectable == false)
                        {
                            uri = new Uri(strPath + "PLI11_1_36x16.png");
                        }
                    }
                }
                // A BitmapImage is created only when one of the cases above assigned a URI.
                if (uri != null)
                {
                    img = new System.Windows.Media.Imaging.BitmapImage(uri);
                }
                return img;
            }
        }

        /// <summary>
        /// Maps BasePicconID to a localization key through the same ten IDs as BasePicconName, then
        /// localizes it. An ID outside the table yields "" without calling the localizer.
        /// </summary>
        public string BasePicconNameForDisplay
        {
            get
            {
                string strName = "";
                switch (BasePicconID)
                {
                    case 1:
                        strName = "IDS_PCU_PCLIST_STANDARD";
                        break;
                    case 962:
                        strName = "IDS_PCU_PCLIST_NEWTRAL";
                        break;
                    case 195:
                        strName = "IDS_PCU_PCLIST_VIVID";
                        break;
                    case 1613:
                        strName = "IDS_PCU_PCLIST_MONOCHROME";
                        break;
                    case 20:
                        strName = "IDS_PCU_PCLIST_D2XMODE1";
                        break;
                    case 981:
                        strName = "IDS_PCU_PCLIST_D2XMODE2";
                        break;
                    case 214:
                        strName = "IDS_PCU_PCLIST_D2XMODE3";
                        break;
                    case 1158:
                        strName = "IDS_PCU_PCLIST_PORTRAIT";
                        break;
                    case 1223:
                        strName = "IDS_PCU_PCLIST_LANDSCAPE";
                        break;
                    case 654:
                        strName = "IDS_PCU_PCLIST_FLAT";
                        break;
                    default:
                        strName = "";
                        break;
                }
                // Only a matched ID reaches GetLocalizedString; the empty default short-circuits
                // to "".
                if (strName != "")
                {
                    return App.GetLang().GetLocalizedString(strName);
                }
                return "";
            }
        }

        /// <summary>
        /// Fixed table from numeric base ID to the upper-case key that Icon, ShortBasePicconName,
        /// IsMonochrome and Comment switch on. Any other ID, including the default 0, gives "".
        /// These strings must stay spelled exactly as in those switches, because a mismatch sends
        /// them silently to their default branches.
        /// </summary>
        public string BasePicconName
        {
            get
            {
                switch (BasePicconID)
                {
                    case 1:
                        return "STANDARD";
                    case 962:
                        return "NEUTRAL";
                    case 195:
                        return "VIVID";
                    case 1613:
                        return "MONOCHROME";
                    case 20:
                        return "D2XMODE1";
                    case 981:
                        return "D2XMODE2";
                    case 214:
                        return "D2XMODE3";
                    case 1158:
                        return "PORTRAIT";
                    case 1223:
                        return "LANDSCAPE";
                    case 654:
                        return "FLAT";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Localized short label keyed by BasePicconName. It covers the same ten bases and returns
        /// "" for anything else.
        /// </summary>
        public string ShortBasePicconName
        {
            get
            {
                switch (BasePicconName)
                {
                    case "STANDARD":
                        return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_STANDARD_SHORT");
                    case "NEUTRAL":
                        return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_NEWTRAL_SHORT");
                    case "VIVID":
                        return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_VIVID_SHORT");
                    case "MONOCHROME":
                        return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_MONOCHROME_SHORT");
                    case "D2XMODE1":
                        return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_D2XMODE1_SHORT");
                    case "D2XMODE2":
                        return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_D2XMODE2_SHORT");
                    case "D2XMODE3":
                        return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_D2XMODE3_SHORT");
                    case "PORTRAIT":
                        return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_PORTRAIT_SHORT");
                    case "LANDSCAPE":
                        return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_LANDSCAPE_SHORT");
                    case "FLAT":
                        return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_FLAT_SHORT");
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// An entry is base unless PicconID has bit 24 or bit 25 set; the created-number bits play
        /// no part. So PicconID 0 or 0x00000123 is base, while 0x01000123 and 0x02000123 are
        /// custom.
        /// </summary>
        public bool IsBasePiccon
        {
            get
            {
                if ((PicconID & (0x01000000)) == (0x01000000) ||
                    (PicconID & (0x02000000)) == (0x02000000))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Exact complement of IsBasePiccon, so the two always disagree.
        /// </summary>
        public bool IsCustomPiccon
        {
            get { return !IsBasePiccon; }
        }

        /// <summary>
        /// Depends only on BasePicconID through BasePicconName. It is true just for ID 1613,
        /// whether the entry itself is base or custom.
        /// </summary>
        public bool IsMonochrome
        {
            get
            {
                if (BasePicconName == "MONOCHROME")
                {
                    return true;
                }
                return false;
            }
        }

        public AdjustSliderValue QuickAdjust
        {
            get { return _quickAdjust; }
            set
            {
                if (_quickAdjust != value)
                {
                    _quickAdjust = value;
                    RaisePropertyChanged("QuickAdjust");
                }
            }
        }

        /// <summary>
        /// Composite format string shared by all the DisplayValue getters. Version 2 shows two
        /// decimals; any other version, including 0, shows a whole number. A current value of 3
        /// displays as "3.00" under version 2 and as "3" otherwise.
        /// </summary>
        public string ValueFormatter
        {
            get
            {
                string strValueFormatter = null;
                if (ModifiedPictureControlVersion == 2)
                {
                    strValueFormatter = "{0:0.00}";
                }
                else
                {
                    strValueFormatter = "{0:0}";
                }
                return strValueFormatter;
            }
        }

        /// <summary>
        /// Shows the localized AUTO text instead of a number while the slider is in auto mode;
        /// otherwise it formats CurrentValue with ValueFormatter. Contrast, Hue, Saturation,
        /// Sharpening and Clarity repeat this pattern.
        /// </summary>
        public string BrightnessDisplayValue
        {
            get
            {
                if (Brightness.IsAuto)
                {
                    return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_AUTO");
                }
                return String.Format(ValueFormatter, Brightness.CurrentValue);
            }
        }

        public AdjustSliderValue Brightness
        {
            get { return _brightness; }
            set
            {
                if (_brightness != value)
                {
                    _brightness = value;
                    RaisePropertyChanged("Brightness");
                }
            }
        }

        /// <summary>
        /// Uses the "_2" image only when the entry is selectable and the Brightness slider reports
        /// CanSetValue; either condition false gives "_1". A new BitmapImage is created on every
        /// read, so bindings receive a fresh instance each time.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage BrightnessIcon
        {
            get
            {
                System.Windows.Media.Imaging.BitmapImage img = null;
                string strPath = "";

                strPath = "pack://application:,,,/GraphicParts/01_Picture_Control_List_(PL)/";
                if (IsSelectable && Brightness.CanSetValue)
                {
                    strPath += "API26_2_20x20.png";
                }
                else
                {
                    strPath += "API26_1_20x20.png";
                }
                img = new System.Windows.Media.Imaging.BitmapImage(new Uri(strPath));
                return img;
            }
        }

        public string ContrastDisplayValue
        {
            get
            {
                if (Contrast.IsAuto)
                {
                    return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_AUTO");
                }
                return String.Format(ValueFormatter, Contrast.CurrentValue);
            }
        }

        public AdjustSliderValue Contrast
        {
            get { return _contrast; }
            set
            {
                if (_contrast != value)
                {
                    _contrast = value;
                    RaisePropertyChanged("Contrast");
                }
            }
        }

        /// <summary>
        /// Same two-condition rule as BrightnessIcon, checking Contrast.CanSetValue instead.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ContrastIcon
        {
            get
            {
                System.Windows.Media.Imaging.BitmapImage img = null;
                string strPath = "";

                strPath = "pack://application:,,,/GraphicParts/01_Picture_Control_List_(PL)/";
                if (IsSelectable && Contrast.CanSetValue)
                {
                    strPath += "API25_2_20x20.png";
                }
                else
                {
                    strPath += "API25_1_20x20.png";
                }
                img = new System.Windows.Media.Imaging.BitmapImage(new Uri(strPath));
                return img;
            }
        }

        public string HueDisplayValue
        {
            get
            {
                if (Hue.IsAuto)
                {
                    return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_AUTO");
                }
                return String.Format(ValueFormatter, Hue.CurrentValue);
            }
        }

        public AdjustSliderValue Hue
        {
            get { return _hue; }
            set
            {
                if (_hue != value)
                {
                    _hue = value;
                    RaisePropertyChanged("Hue");
                }
            }
        }

        /// <summary>
        /// Unlike the Brightness, Contrast and Clarity icons, this one ignores the slider's
        /// CanSetValue and follows IsSelectable alone.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage HueIcon
        {
            get
            {
                System.Windows.Media.Imaging.BitmapImage img = null;
                string strPath = "";

                strPath = "pack://application:,,,/GraphicParts/01_Picture_Control_List_(PL)/";
                if (IsSelectable)
                {
                    strPath += "API28_2_20x20.png";
                }
                else
                {
                    strPath += "API28_1_20x20.png";
                }
                img = new System.Windows.Media.Imaging.BitmapImage(new Uri(strPath));
                return img;
            }
        }

        public string SaturationDisplayValue
        {
            get
            {
                if (Saturation.IsAuto)
                {
                    return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_AUTO");
                }
                return String.Format(ValueFormatter, Saturation.CurrentValue);
            }
        }

        public AdjustSliderValue Saturation
        {
            get { return _saturation; }
            set
            {
                if (_saturation != value)
                {
                    _saturation = value;
                    RaisePropertyChanged("Saturation");
                }
            }
        }

        /// <summary>
        /// Follows IsSelectable alone, like HueIcon.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage SaturationIcon
        {
            get
            {
                System.Windows.Media.Imaging.BitmapImage img = null;
                string strPath = "";

                strPath = "pack://application:,,,/GraphicParts/01_Picture_Control_List_(PL)/";
                if (IsSelectable)
                {
                    strPath += "API27_2_20x20.png";
                }
                else
                {
                    strPath += "API27_1_20x20.png";
                }
                img = new System.Windows.Media.Imaging.BitmapImage(new Uri(strPath));
                return img;
            }
        }

        public string SharpeningDisplayValue
        {
            get
            {
                if (Sharpening.IsAuto)
                {
                    return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_AUTO");
                }
                return String.Format(ValueFormatter, Sharpening.CurrentValue);
            }
        }

        public AdjustSliderValue Sharpening
        {
            get { return _sharpening; }
            set
            {
                if (_sharpening != value)
                {
                    _sharpening = value;
                    RaisePropertyChanged("Sharpening");
                }
            }
        }

        /// <summary>
        /// Follows IsSelectable alone, like HueIcon and SaturationIcon.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage SharpeningIcon
        {
            get
            {
                System.Windows.Media.Imaging.BitmapImage img = null;
                string strPath = "";

                strPath = "pack://application:,,,/GraphicParts/01_Picture_Control_List_(PL)/";
                if (IsSelectable)
                {
                    strPath += "API23_2_20x20.png";
                }
                else
                {
                    strPath += "API23_1_20x20.png";
                }
                img = new System.Windows.Media.Imaging.BitmapImage(new Uri(strPath));
                return img;
            }
        }

        public AdjustSliderValue ToningSaturation
        {
            get { return _toningSaturation; }
            set
            {
                if (_toningSaturation != value)
                {
                    _toningSaturation = value;
                    RaisePropertyChanged("ToningSaturation");
                }
            }
        }

        public bool IsAutoSaturationEnabled
        {
            get { return _isAutoSaturationEnabled; }
            set
            {
                if (_isAutoSaturationEnabled != value)
                {
                    _isAutoSaturationEnabled = value;
                    RaisePropertyChanged("IsAutoSaturationEnabled");
                }
            }
        }

        public bool IsAutoSharpeningEnabled
        {
            get { return _isAutoSharpeningEnabled; }
            set
            {
                if (_isAutoSharpeningEnabled != value)
                {
                    _isAutoSharpeningEnabled = value;
                    RaisePropertyChanged("IsAutoSharpeningEnabled");
                }
            }
        }

        public bool IsAutoContrastEnabled
        {
            get { return _isAutoContrastEnabled; }
            set
            {
                if (_isAutoContrastEnabled != value)
                {
                    _isAutoContrastEnabled = value;
                    RaisePropertyChanged("IsAutoContrastEnabled");
                }
            }
        }

        public bool IsAutoClarityEnabled
        {
            get { return _isAutoClarityEnabled; }
            set
            {
                if (_isAutoClarityEnabled != value)
                {
                    _isAutoClarityEnabled = value;
                    RaisePropertyChanged("IsAutoClarityEnabled");
                }
            }
        }

        public bool CanUseCustomCurve
        {
            get { return _canUseCustomCurve; }
            set
            {
                if (_canUseCustomCurve != value)
                {
                    _canUseCustomCurve = value;
                    RaisePropertyChanged("CanUseCustomCurve");
                }
            }
        }

        /// <summary>
        /// UsingCustomCurveIcon reads this flag to decide whether any image is shown at all.
        /// </summary>
        public bool UsingCustomCurve
        {
            get { return _usingCustomCurve; }
            set
            {
                if (_usingCustomCurve != value)
                {
                    _usingCustomCurve = value;
                    RaisePropertyChanged("UsingCustomCurve");
                }
            }
        }

        /// <summary>
        /// Returns null while no custom curve is in use, so the list shows no image. Otherwise it
        /// picks the 16x16 "_2" or "_1" image by IsSelectable.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage UsingCustomCurveIcon
        {
            get
            {
                System.Windows.Media.Imaging.BitmapImage img = null;
                string strPath = "";

                if (UsingCustomCurve == false)
                {
                    return null;
                }

                strPath = "pack://application:,,,/GraphicParts/01_Picture_Control_List_(PL)/";
                if (IsSelectable)
                {
                    strPath += "PLI31_2_16x16.png";
                }
                else
                {
                    strPath += "PLI31_1_16x16.png";
                }
                img = new System.Windows.Media.Imaging.BitmapImage(new Uri(strPath));
                return img;
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public int Process
        {
            get { return _process; }
            set
            {
                if (_process != value)
                {
                    _process = value;
                    RaisePropertyChanged("Process");
                    RaisePropertyChanged("Extension");
                }
            }
        }

        /// <summary>
        /// Same AUTO-or-formatted rule as BrightnessDisplayValue. Like the other display values, it
        /// is re-raised from the ModifiedPictureControlVersion setter.
        /// </summary>
        public string ClarityDisplayValue
        {
            get
            {
                if (Clarity.IsAuto)
                {
                    return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_AUTO");
                }
                return String.Format(ValueFormatter, Clarity.CurrentValue);
            }
        }

        public AdjustSliderValue Clarity
        {
            get { return _clarity; }
            set
            {
                if (_clarity != value)
                {
                    _clarity = value;
                    RaisePropertyChanged("Clarity");
                }
            }
        }

        /// <summary>
        /// Two-condition rule like BrightnessIcon, using Clarity.CanSetValue.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ClarityIcon
        {
            get
            {
                System.Windows.Media.Imaging.BitmapImage img = null;
                string strPath = "";

                strPath = "pack://application:,,,/GraphicParts/01_Picture_Control_List_(PL)/";
                if (IsSelectable && Clarity.CanSetValue)
                {
                    strPath += "API24_2_20x20.png";
                }
                else
                {
                    strPath += "API24_1_20x20.png";
                }
                img = new System.Windows.Media.Imaging.BitmapImage(new Uri(strPath));
                return img;
            }
        }

        /// <summary>
        /// List&lt;T&gt; has no equality operator of its own, so the setter compares references.
        /// Adding or removing items in the current list raises nothing; only assigning a different
        /// list raises AvailableFilterList.
        /// </summary>
        public List<pcu.MANAGED_FILTER_ITEMINFO> AvailableFilterList
        {
            get { return _availableFilterList; }
            set
            {
                if (_availableFilterList != value)
                {
                    _availableFilterList = value;
                    RaisePropertyChanged("AvailableFilterList");
                }
            }
        }

        /// <summary>
        /// Same reference comparison as AvailableFilterList; changes made inside the current list
        /// are not raised.
        /// </summary>
        public List<pcu.MANAGED_TONING_ITEMINFO> AvailableToningList
        {
            get { return _availableToningList; }
            set
            {
                if (_availableToningList != value)
                {
                    _availableToningList = value;
                    RaisePropertyChanged("AvailableToningList");
                }
            }
        }

        public bool CanSetFilter
        {
            get { return _canSetFilter; }
            set
            {
                if (_canSetFilter != value)
                {
                    _canSetFilter = value;
                    RaisePropertyChanged("CanSetFilter");
                }
            }
        }

        public int FilterType
        {
            get { return _filterType; }
            set
            {
                if (_filterType != value)
                {
                    _filterType = value;
                    RaisePropertyChanged("FilterType");
                }
            }
        }

        /// <summary>
        /// Finds the first filter item whose FilterType equals the selected FilterType and returns
        /// its caption. It returns "" when none matches, for example while FilterType is still -1
        /// and no item carries -1.
        /// </summary>
        public string FilterTypeString
        {
            get
            {
                var query = from p in AvailableFilterList
                            where p.FilterType == FilterType
                            select p;

                // Count() and First() each enumerate the deferred query, so the list is walked
                // twice; with duplicates, the earliest matching item's caption wins.
                if (query != null && query.Count() != 0)
                {
                    return query.First().caption;
                }
                return "";
            }
        }

        public bool CanSetToning
        {
            get { return _canSetToning; }
            set
            {
                if (_canSetToning != value)
                {
                    _canSetToning = value;
                    RaisePropertyChanged("CanSetToning");
                }
            }
        }

        public int Toning
        {
            get { return _toning; }
            set
            {
                if (_toning != value)
                {
                    _toning = value;
                    RaisePropertyChanged("Toning");
                }
            }
        }

        /// <summary>
        /// Same lookup as FilterTypeString, matching ToningType against Toning in
        /// AvailableToningList and returning "" when nothing matches.
        /// </summary>
        public string ToningString
        {
            get
            {
                var query = from p in AvailableToningList
                            where p.ToningType == Toning
                            select p;

                if (query != null && query.Count() != 0)
                {
                    return query.First().caption;
                }
                return "";
            }
        }

        /// <summary>
        /// For base entries, the text is chosen by BasePicconName and localized, with "" for a base
        /// name outside the table. Only custom entries return the stored _comment. The setter
        /// stores and raises regardless, so text set on a base entry is kept but not returned until
        /// PicconID marks the entry custom.
        /// </summary>
        public string Comment
        {
            get
            {
                // IsBasePiccon reads PicconID while the switch reads BasePicconID, so a custom
                // entry always shows its own text even when its base ID is in the table.
                if (IsBasePiccon)
                {
                    switch (BasePicconName)
                    {
                        case "STANDARD":
                            return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_STANDARD_DESCRIPTION");
                        case "NEUTRAL":
                            return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_NEUTRAL_DESCRIPTION");
                        case "FLAT":
                            return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_FLAT_DESCRIPTION");
                        case "PORTRAIT":
                            return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_PORTRAIT_DESCRIPTION");
                        case "LANDSCAPE":
                            return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_LANDSCAPE_DESCRIPTION");
                        case "VIVID":
                            return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_VIVID_DESCRIPTION");
                        case "MONOCHROME":
                            return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_MONOCHROME_DESCRIPTION");
                        case "D2XMODE1":
                            return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_D2XMODE1_DESCRIPTION");
                        case "D2XMODE2":
                            return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_D2XMODE2_DESCRIPTION");
                        case "D2XMODE3":
                            return App.GetLang().GetLocalizedString("IDS_PCU_PCLIST_D2XMODE3_DESCRIPTION");
                        default:
                            return "";
                    }
                }
                else
                {
                    return _comment;
                }
            }
            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    RaisePropertyChanged("Comment");
                }
            }
        }

        public string Copyright
        {
            get { return _copyright; }
            set
            {
                if (_copyright != value)
                {
                    _copyright = value;
                    RaisePropertyChanged("Copyright");
                }
            }
        }

        /// <summary>
        /// Created in the constructor, so it starts non-null. Replacing the object raises LUTData,
        /// but changes made inside the LUTParameters instance are not raised by this class.
        /// </summary>
        public LUTParameters LUTData
        {
            get { return _lut_parameters; }
            set
            {
                if (_lut_parameters != value)
                {
                    _lut_parameters = value;
                    RaisePropertyChanged("LUTData");
                }
            }
        }

        private PictureControlUtility2.View.PicConItemPanel _viewPanel;
        /// <summary>
        /// Reference to the view panel that shows this entry. It is stored and raised like the
        /// other properties, and nothing in this class reads it.
        /// </summary>
        public PictureControlUtility2.View.PicConItemPanel ViewPanel
        {
            get { return _viewPanel; }
            set
            {
                if (_viewPanel != value)
                {
                    _viewPanel = value;
                    RaisePropertyChanged("ViewPanel");
                }
            }
        }
    }
}
