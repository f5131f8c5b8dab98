/*
 * Carries the engine's results to the UI: the PCURESULT codes, curve anchors, choice-list items,
 * histogram and curve data, and two settings snapshots. Each adjustable value travels with its own
 * min, max and step, and usually a CanSet flag, so a control can be configured from the snapshot
 * alone. The item classes return their caption from ToString, so a list control can show them as
 * they are.
 */
using System;
using System.Collections.Generic;

namespace pcu
{
    /// <summary>
    /// Result of every engine call. Success is 0, under the three names the callers use; errors
    /// are negative. (PCURESULT)1 is the warning from SetPicconVersion that the current entry had
    /// unsaved changes.
    /// </summary>
    public enum PCURESULT
    {
        /// <summary>
        /// Three names of the one value 0, so a result compares equal to whichever name the caller
        /// uses.
        /// </summary>
        PCU_SUCCESS = 0,
        PCU_RETURN_SUCCESS = 0,
        NCC_PARAMETERS_OK = 0,
        /// <summary>
        /// The general failure, returned for a null frame, an unknown id or an unwritable path.
        /// </summary>
        PCU_RETURN_ERR_FAILED = -1,
        /// <summary>
        /// Returned by ReadPicconFile and ImportPicconFile for a file that can't be read or has
        /// another layout.
        /// </summary>
        PCU_RETURN_ERR_FILELOADFAILED = -2,
        /// <summary>
        /// ImportPicconFile's result when the file's base is an Optional Picture Control that is
        /// not installed.
        /// </summary>
        PCU_RETURN_INVALID_DATA = -3,
        PCU_RETURN_ERR_RGBTONECURVE_ANCHORPOINT = -4,
    }

    /// <summary>An anchor of the tone curve, both coordinates 0..1.</summary>
    public class PCUPoint
    {
        /// <summary>
        /// Single precision, while the engine's anchors (_position) are doubles.
        /// </summary>
        public PCUPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }
        public float Y { get; set; }
    }

    public class MANAGED_FILTER_ITEMINFO
    {
        public int FilterType { get; set; }
        public string caption { get; set; }
        /// <summary>
        /// Returning the caption lets combo boxes, which show items through ToString, list these
        /// records directly.
        /// </summary>
        public override string ToString() { return caption; }
    }

    public class MANAGED_TONING_ITEMINFO
    {
        public int ToningType { get; set; }
        public string caption { get; set; }
        public override string ToString() { return caption; }
    }

    public class MANAGED_WB_ITEMINFO
    {
        public int WhiteBalanceType { get; set; }
        public string caption { get; set; }
        public override string ToString() { return caption; }
    }

    public class MANAGED_ADL_ITEMINFO
    {
        public int ADL { get; set; }
        public string caption { get; set; }
        public override string ToString() { return caption; }
    }

    public class MANAGED_PIXEL_DATA
    {
        public int red { get; set; }
        public int green { get; set; }
        public int blue { get; set; }
    }

    public class MANAGED_HISTOGRAM_DATA
    {
        public uint[] All { get; set; }
        public uint[] R { get; set; }
        public uint[] G { get; set; }
        public uint[] B { get; set; }
        public uint[] Brightness { get; set; }
        public uint[] CustomCurvePre { get; set; }
        public uint[] CustomCurvePost { get; set; }
    }

    public class MANAGED_LUT_PARAMETERS
    {
        public bool isValidParameters { get; set; }
        public double WhiteLevel { get; set; }
        public double WhiteOutLevel { get; set; }
        public double BlackLevel { get; set; }
        public double BlackOutLevel { get; set; }
        public double Gamma { get; set; }
        public double GammaLevel { get; set; }
        public PCUPoint[] Points { get; set; }
        public int[] LUT { get; set; }
    }

    /// <summary>
    /// Filled by GetAdjustmentPreview under the frame's lock; min and max come from the engine's
    /// clamp constants.
    /// </summary>
    public class MANGAGE_ADJUSTMENT_PREVIEW_DATA
    {
        public bool isValidParameters { get; set; }
        public int Rotation { get; set; }
        public double Exposure { get; set; }
        public double Exposure_min { get; set; }
        public double Exposure_max { get; set; }
        public IEnumerable<MANAGED_WB_ITEMINFO> availableTypeList { get; set; }
        public int WhiteBalanceType { get; set; }
        /// <summary>
        /// A double here, though the engine keeps the temperature as an int between 2500 and 10000.
        /// </summary>
        public double WhiteBalanceTemperature { get; set; }
        public double WhiteBalanceTemperature_min { get; set; }
        public double WhiteBalanceTemperature_max { get; set; }
        public double WhiteBalanceTint { get; set; }
        public double WhiteBalanceTint_min { get; set; }
        public double WhiteBalanceTint_max { get; set; }
        public IEnumerable<MANAGED_ADL_ITEMINFO> availableADLList { get; set; }
        public int ADL { get; set; }
        public int ADLUnchangedValue { get; set; }
        public bool CanEnableADL { get; set; }
    }

    public class MANAGED_PCU_PARAMETERS
    {
        public bool isValidParameters { get; set; }
        /// <summary>
        /// False when the base is an Optional Picture Control that is not installed, or for Flat
        /// prepared as version 1.
        /// </summary>
        public bool isSelectable { get; set; }
        public bool UsingCustomCurve { get; set; }
        /// <summary>
        /// Set once any value other than quick adjust, or a filter, toning or auto flag, is
        /// changed; the process setting leaves it as it is.
        /// </summary>
        public bool IsDetailAdjustApplied { get; set; }
        public int BasePicconID { get; set; }
        public int PictureControlID { get; set; }
        public int Process { get; set; }
        /// <summary>
        /// The version the values are prepared for; RecordedPictureControlVersion is the loaded
        /// image's own, or 0 without an image.
        /// </summary>
        public int ModifiedPictureControlVersion { get; set; }
        public int RecordedPictureControlVersion { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string Copyright { get; set; }
        public System.Drawing.Bitmap Thumbnail { get; set; }

        /// <summary>
        /// Quick adjust has a range (-2..2) but no value here; it shifts sharpening, contrast and
        /// saturation from their stored values.
        /// </summary>
        public bool CanSetQuickAdjust { get; set; }
        public double QuickAdjust_min { get; set; }
        public double QuickAdjust_max { get; set; }
        /// <summary>
        /// Every step is 0.25 when prepared for version 2 and 1 otherwise.
        /// </summary>
        public double QuickAdjust_step { get; set; }

        public double Sharpening { get; set; }
        public double Sharpening_min { get; set; }
        public double Sharpening_max { get; set; }
        public double Sharpening_step { get; set; }
        public bool IsAutoSharpeningEnabled { get; set; }

        public bool CanSetClarity { get; set; }
        public double Clarity { get; set; }
        public double Clarity_min { get; set; }
        public double Clarity_max { get; set; }
        public double Clarity_step { get; set; }
        public bool IsAutoClarityEnabled { get; set; }

        /// <summary>
        /// Contrast and brightness can't be set while the custom curve is in use.
        /// </summary>
        public bool CanSetContrast { get; set; }
        public double Contrast { get; set; }
        public double Contrast_min { get; set; }
        public double Contrast_max { get; set; }
        public double Contrast_step { get; set; }
        public bool IsAutoContrastEnabled { get; set; }

        public bool CanSetBrightness { get; set; }
        public double Brightness { get; set; }
        public double Brightness_min { get; set; }
        public double Brightness_max { get; set; }
        public double Brightness_step { get; set; }

        /// <summary>
        /// Saturation and hue can be set for every base except monochrome.
        /// </summary>
        public bool CanSetSaturation { get; set; }
        public double Saturation { get; set; }
        public double Saturation_min { get; set; }
        public double Saturation_max { get; set; }
        public double Saturation_step { get; set; }
        public bool IsAutoSaturationEnabled { get; set; }

        public bool CanSetHue { get; set; }
        public double Hue { get; set; }
        public double Hue_min { get; set; }
        public double Hue_max { get; set; }
        public double Hue_step { get; set; }

        /// <summary>
        /// Filter, toning and toning saturation are set only for a monochrome base, whose record
        /// carries the five filter and ten toning choices.
        /// </summary>
        public bool CanSetFilter { get; set; }
        public IEnumerable<MANAGED_FILTER_ITEMINFO> FilterList { get; set; }
        public int FilterType { get; set; }

        public bool CanSetToning { get; set; }
        public IEnumerable<MANAGED_TONING_ITEMINFO> ToningList { get; set; }
        public int ToningType { get; set; }

        public bool CanSetToningSaturation { get; set; }
        public double ToningSaturation { get; set; }
        public double ToningSaturation_min { get; set; }
        public double ToningSaturation_max { get; set; }
        public double ToningSaturation_step { get; set; }
    }
}
