/*
 * Copies the MANAGED_* structures returned by CdotNetRomeControl into the bindable parameter
 * objects, and wires those objects to OnRenderingParameterChanged. The AddEventHandler overloads
 * subscribe a parameter object and its nested sliders, so every change on them reaches the single
 * dispatcher in PCUViewModel.Setting. GetLUTParameters, GetPreviewAdjustmentParameters and
 * GetPicCon fill the curve, preview adjustment and piccon objects. When the source reports invalid
 * parameters, the latter two leave the target untouched and the curve is reset to an identity.
 * GetPicCon also derives disabled texts from the current ActiveDLighting state and piccon version.
 */
namespace PictureControlUtility2
{
    using pcu;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System;
    using PictureControlUtility2.View;


    using System.Windows.Media.Imaging;

    using System.Windows;
    using System.Windows.Controls;




    partial class PCUViewModel : PropertyBase
    {
        #region Init

        public void UpdateGamma()
        {
            // Gamma is applied by the worker's SetGamma job.
            m_threadControl.AddTask(ThreadControl.JobType.SetGamma);
        }

        /// <summary>
        /// Subscribes the parameter object and each slider object in it. Each slider reports itself
        /// as sender, which the IsAuto and CurrentValue branches of OnRenderingParameterChanged
        /// read for its Type. Calling this twice on the same object subscribes twice and runs the
        /// handler twice.
        /// </summary>
        public void AddEventHandler(PictureControlParameters prop)
        {
            prop.PropertyChanged += OnRenderingParameterChanged;
            prop.QuickAdjust.PropertyChanged += OnRenderingParameterChanged;
            prop.Sharpening.PropertyChanged += OnRenderingParameterChanged;
            prop.Clarity.PropertyChanged += OnRenderingParameterChanged;
            prop.Contrast.PropertyChanged += OnRenderingParameterChanged;
            prop.Brightness.PropertyChanged += OnRenderingParameterChanged;
            prop.Saturation.PropertyChanged += OnRenderingParameterChanged;
            prop.Hue.PropertyChanged += OnRenderingParameterChanged;
            prop.ToningSaturation.PropertyChanged += OnRenderingParameterChanged;
        }

        public void AddEventHandler(PreviewAdjustmentParameters prop)
        {
            // Done under Properties.paLockObject, which RemoveEventHandler also takes, so
            // attaching and detaching on the preview adjustment do not interleave.
            lock (this.Properties.paLockObject)
            {
                prop.PropertyChanged += OnRenderingParameterChanged;
                prop.Exposure.PropertyChanged += OnRenderingParameterChanged;
                prop.WhiteBalance_Temperature.PropertyChanged += OnRenderingParameterChanged;
                prop.WhiteBalance_Tint.PropertyChanged += OnRenderingParameterChanged;
            }
        }

        /// <summary>
        /// Detaches the same four subscriptions the matching AddEventHandler attached, under the
        /// same lock.
        /// </summary>
        public void RemoveEventHandler(PreviewAdjustmentParameters prop)
        {
            lock (this.Properties.paLockObject)
            {
                prop.PropertyChanged -= OnRenderingParameterChanged;
                prop.Exposure.PropertyChanged -= OnRenderingParameterChanged;
                prop.WhiteBalance_Temperature.PropertyChanged -= OnRenderingParameterChanged;
                prop.WhiteBalance_Tint.PropertyChanged -= OnRenderingParameterChanged;
            }
        }

        public void AddEventHandler(LUTParameters prop)
        {
            // Only the curve object itself is subscribed; it has no nested sliders.
            prop.PropertyChanged += OnRenderingParameterChanged;
        }

        public void GetLUTParameters(MANAGED_LUT_PARAMETERS param, LUTParameters prop)
        {
            // Shorthand that also copies GammaLevel.
            GetLUTParameters(param, prop, true);
        }

        public void GetLUTParameters(MANAGED_LUT_PARAMETERS param, LUTParameters prop, bool updateGammaLevel)
        {
            // Invalid data gives a neutral curve. White levels are 1.0, black levels 0.0, there
            // are no anchor points, and the LUT is a 256-entry identity where entry i holds i, so
            // 0 maps to 0 and 255 to 255. Gamma and GammaLevel keep their earlier values.
            if (!param.isValidParameters)
            {
                prop.WhiteInLevel = 1.0;
                prop.WhiteOutLevel = 1.0;
                prop.BlackInLevel = 0.0;
                prop.BlackOutLevel = 0.0;
                prop.AnchorPointList = new List<PCUPoint>();
                int lutLength = 256;
                prop.Lut = new int[lutLength];
                int[] identityLut = new int[lutLength];
                for (int i = 0; i < prop.Lut.Length; i++)
                {
                    identityLut[i] = i;
                }
                prop.Lut = identityLut;
            }
            else
            {
                prop.WhiteInLevel = param.WhiteLevel;
                prop.WhiteOutLevel = param.WhiteOutLevel;
                prop.BlackInLevel = param.BlackLevel;
                prop.BlackOutLevel = param.BlackOutLevel;
                // Anchor points are rebuilt as new PCUPoint objects. The LUT array is assigned by
                // reference, so prop and param share it.
                var points = new List<PCUPoint>();
                for (int i = 0; i < param.Points.Length; i++)
                {
                    PCUPoint point = param.Points[i];
                    points.Add(new PCUPoint(point.X, point.Y));
                }
                prop.AnchorPointList = points;
                prop.Lut = param.LUT;
                prop.Gamma = param.Gamma;
                // GammaLevel is copied only when requested, while Gamma always is.
                if (updateGammaLevel)
                {
                    prop.GammaLevel = param.GammaLevel;
                }
            }
        }

        public void GetPreviewAdjustmentParameters(MANGAGE_ADJUSTMENT_PREVIEW_DATA param, PreviewAdjustmentParameters prop)
        {
            // Invalid data leaves every field as it was.
            if (!param.isValidParameters)
            {
                return;
            }

            prop.PreviewRotationDegree = param.Rotation;
            {
                // Exposure uses a fixed step of 0.01 and no auto checkbox; its value and range
                // come from param.
                AdjustSliderValue values = prop.Exposure;
                values.Type = AdjustSliderValue.SliderType.Exposure;
                values.AutoCheckBoxVisibility = Visibility.Hidden;
                values.CanSetValue = true;
                values.CurrentValue = param.Exposure;
                values.Max = param.Exposure_max;
                values.Min = param.Exposure_min;
                values.Step = 0.01;
            }
            // Both option lists are cleared and refilled. Each caption arrives as a resource key
            // and is replaced in place on the item by its localized text.
            prop.AvailableWhiteBalanceList.Clear();
            foreach (var wbinfo in param.availableTypeList)
            {
                wbinfo.caption = App.GetLang().GetLocalizedString(wbinfo.caption);
                prop.AvailableWhiteBalanceList.Add(wbinfo);
            }

            //プロパティが選んでる設定を = 読み込んでいる写真の元々のセッティング
            prop.WhiteBalance = param.WhiteBalanceType;
            {
                // Temperature steps by 1.0 and tint by 0.01. For both, CurrentValue is assigned
                // after Max and Min.
                AdjustSliderValue values = prop.WhiteBalance_Temperature;
                values.Type = AdjustSliderValue.SliderType.WhiteBalance_Temperature;
                values.AutoCheckBoxVisibility = Visibility.Hidden;
                values.CanSetValue = true;
                values.Max = param.WhiteBalanceTemperature_max;
                values.Min = param.WhiteBalanceTemperature_min;
                values.Step = 1.0;
                values.CurrentValue = param.WhiteBalanceTemperature;

            }
            {
                AdjustSliderValue values = prop.WhiteBalance_Tint;
                values.Type = AdjustSliderValue.SliderType.WhiteBalance_Tint;
                values.AutoCheckBoxVisibility = Visibility.Hidden;
                values.CanSetValue = true;
                values.Step = 0.01;
                values.Max = param.WhiteBalanceTint_max;
                values.Min = param.WhiteBalanceTint_min;
                values.CurrentValue = param.WhiteBalanceTint; //＝元々のセッティングの値

                //***	Active D-Lightingその元々の設定	***

                prop.AvailableADLList.Clear();
                // The ActiveDLighting choices are rebuilt the same way as the white balance list.
                foreach (var adlinfo in param.availableADLList)
                {
                    adlinfo.caption = App.GetLang().GetLocalizedString(adlinfo.caption);
                    prop.AvailableADLList.Add(adlinfo);
                }

                //元々のセッティング
                prop.ActiveDLighting = param.ADL;
                // The unchanged value is kept beside the current one. GetPicCon falls back to it
                // when ActiveDLighting is 0.
                prop.ActiveDLightingUnchangedValue = param.ADLUnchangedValue;
                prop.CanEnableADL = param.CanEnableADL;
            }
        }

        public void GetPicCon(MANAGED_PCU_PARAMETERS param, PictureControlParameters prop)
        {
            // Invalid data leaves every field as it was.
            if (!param.isValidParameters)
            {
                return;
            }


            prop.BasePicconID = param.BasePicconID;
            prop.PicconID = param.PictureControlID;
            prop.Name = param.Name;
            prop.Process = param.Process;
            prop.UsingCustomCurve = param.UsingCustomCurve;
            prop.IsSelectable = param.isSelectable;

            prop.ModifiedPictureControlVersion = param.ModifiedPictureControlVersion;
            prop.RecordedPictureControlVersion = param.RecordedPictureControlVersion;

            prop.IsDetailAdjustApplied = param.IsDetailAdjustApplied;
            prop.Comment = param.Comment;
            prop.Copyright = param.Copyright;

            // Thumbnail
            if (param.Thumbnail != null)
            {
                // A supplied thumbnail is converted for WPF. Without one, a custom piccon gets a
                // file-type icon by saved version: 1 gives the NCP icon and 2 the NP2 icon. Every
                // other case keeps the existing thumbnail.
                BitmapImage thumbnail = PCUHelper.ConvertBitmapForWPF(param.Thumbnail);
                prop.Thumbnail = thumbnail;
            }
            else if (prop.IsCustomPiccon)
            {
                // カスタムピクチャーコントロールでサムネイルのデータ入っていないのは、テンプレートファイルのバージョンが古い
                if (prop.SavedPictureControlVersion == 1)
                {
                    string url = "pack://application:,,,/GraphicParts/FileIcon/NCP/ic_64.png";

                    BitmapImage b = new BitmapImage(new Uri(url));
                    // Frozen so the image can be used from threads other than the one that created
                    // it.
                    b.Freeze();

                    prop.Thumbnail = b;
                }
                else if (prop.SavedPictureControlVersion == 2)
                {
                    string url = "pack://application:,,,/GraphicParts/FileIcon/NP2/ic_64.png";

                    BitmapImage b = new BitmapImage(new Uri(url));
                    b.Freeze();

                    prop.Thumbnail = b;
                }
            }

            //*********	quick adjustment	*********

            {
                // QuickAdjust receives its range, step and label but no CurrentValue here, and it
                // has no auto checkbox.
                AdjustSliderValue data = prop.QuickAdjust;
                data.Type = AdjustSliderValue.SliderType.QuickAdjust;
                data.CanSetValue = param.CanSetQuickAdjust;
                data.Max = param.QuickAdjust_max;
                data.Min = param.QuickAdjust_min;
                data.Step = param.QuickAdjust_step;
                data.Text = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_QUICKADJUST");
                data.AutoCheckBoxVisibility = Visibility.Collapsed;
            }

            //*********	sharpening	*********

            {
                AdjustSliderValue values = prop.Sharpening;
                values.Type = AdjustSliderValue.SliderType.Sharpening;
                values.CanSetValue = true;
                values.Max = param.Sharpening_max;
                values.Min = param.Sharpening_min;
                values.Step = param.Sharpening_step;
                values.CurrentValue = param.Sharpening;
                values.Text = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_SHARPENING");
                // Sharpening, clarity, contrast and saturation get a visible auto checkbox. They
                // are also the four whose IsAuto changes queue a job in
                // OnRenderingParameterChanged.
                values.AutoCheckBoxVisibility = Visibility.Visible;
                values.IsAuto = param.IsAutoSharpeningEnabled;
            }

            //*********	Clarity	*********

            {
                AdjustSliderValue values = prop.Clarity;
                values.Type = AdjustSliderValue.SliderType.Clarity;
                values.CanSetValue = param.CanSetClarity;
                values.Max = param.Clarity_max;
                values.Min = param.Clarity_min;
                values.Step = param.Clarity_step;
                values.CurrentValue = param.Clarity;
                values.Text = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_CLARITY");
                values.AutoCheckBoxVisibility = Visibility.Visible;
                values.IsAuto = param.IsAutoClarityEnabled;
            }

            // Active D-Lighting管理状態
            int ad = this.Properties.PreviewAdjustment.ActiveDLighting;
            // An ActiveDLighting of 0 falls back to ActiveDLightingUnchangedValue. For example, 0
            // with an unchanged value of 3 gives adl 3, while a set value of 2 gives 2.
            int adl = ad == 0 ? this.Properties.PreviewAdjustment.ActiveDLightingUnchangedValue : ad;

            //*********	contrastについて	*********
            {
                AdjustSliderValue values = prop.Contrast;
                values.Type = AdjustSliderValue.SliderType.Contrast;
                values.CanSetValue = param.CanSetContrast;
                values.Max = param.Contrast_max;
                values.Min = param.Contrast_min;
                values.Step = param.Contrast_step;
                values.CurrentValue = param.Contrast;
                values.Text = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_CONTRAST");
                values.AutoCheckBoxVisibility = Visibility.Visible;
                values.IsAuto = param.IsAutoContrastEnabled;

                // The ActiveDLighting text takes precedence over the custom-curve text. With adl
                // above OFF on version 1, the slider shows the ActiveDLighting reason even when a
                // custom curve is in use.
                if (adl > (int)ActiveDLightingValue.OFF && this.Properties.CurrentPicConVersion == 1)
                {
                    values.DisabledText = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_CONTRAST_DISABLED_TEXT_ADL");
                    values.ShowDisabledText = true;
                }
                else if (prop.UsingCustomCurve)
                {
                    values.DisabledText = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_CONTRAST_DISABLED_TEXT_CUSTOM_TONE_CURVE");
                    values.ShowDisabledText = true;
                }
                else
                {
                    values.ShowDisabledText = false;
                }
            }

            //*********	brightness	*********

            {
                AdjustSliderValue data = prop.Brightness;
                data.Type = AdjustSliderValue.SliderType.Brightness;
                data.CanSetValue = param.CanSetBrightness;
                data.Max = param.Brightness_max;
                data.Min = param.Brightness_min;
                data.Step = param.Brightness_step;
                data.CurrentValue = param.Brightness;
                data.Text = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_BRIGHTNESS");
                data.AutoCheckBoxVisibility = Visibility.Hidden;
            }

            // Active D-Lighting管理状態の初期化
            {
                // Same order of precedence for brightness: the ActiveDLighting text on version 1
                // first, then the custom-curve text, otherwise no disabled text.
                if (adl > (int)ActiveDLightingValue.OFF
                    && this.Properties.CurrentPicConVersion == 1)
                {
                    AdjustSliderValue data = prop.Brightness;
                    data.DisabledText = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_BRIGHTNESS_DISABLED_TEXT_ADL");
                    data.ShowDisabledText = true;
                }
                else if (prop.UsingCustomCurve)
                {
                    AdjustSliderValue data = prop.Brightness;
                    data.DisabledText = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_BRIGHTNESS_DISABLED_TEXT_CUSTOM_TONE_CURVE");
                    data.ShowDisabledText = true;
                }
                else
                {
                    AdjustSliderValue data = prop.Brightness;
                    data.ShowDisabledText = false;
                }
            }

            //*********	Customize Tone Curveの Switch	*********

            if (adl > (int)ActiveDLightingValue.OFF
                && this.Properties.CurrentPicConVersion == 1 && this.Properties.IsD2XModeCameraImage)
            {
                // The custom curve switch is refused only when all three conditions hold: adl
                // above OFF, version 1, and IsD2XModeCameraImage.
                prop.CanUseCustomCurve = false;
            }
            else
            {
                prop.CanUseCustomCurve = true;
            }

            //*********	Saturation	*********

            {
                AdjustSliderValue data = prop.Saturation;
                data.Type = AdjustSliderValue.SliderType.Saturation;
                data.CanSetValue = param.CanSetSaturation;
                data.Max = param.Saturation_max;
                data.Min = param.Saturation_min;
                data.Step = param.Saturation_step;
                data.CurrentValue = param.Saturation;
                data.Text = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_SATURATION");
                data.AutoCheckBoxVisibility = Visibility.Visible;
                data.IsAuto = param.IsAutoSaturationEnabled;
            }

            //*********	Hue	*********

            {
                AdjustSliderValue data = prop.Hue;
                data.Type = AdjustSliderValue.SliderType.Hue;
                data.CanSetValue = param.CanSetHue;
                data.Max = param.Hue_max;
                data.Min = param.Hue_min;
                data.Step = param.Hue_step;
                data.CurrentValue = param.Hue;
                data.Text = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_HUE");
                data.AutoCheckBoxVisibility = Visibility.Hidden;
            }

            //*********	Filter Effect	*********

            prop.CanSetFilter = param.CanSetFilter;
            // The list is refilled before FilterType is assigned, and toning follows the same
            // order.
            prop.AvailableFilterList.Clear();
            foreach (var iteminfo in param.FilterList)
            {
                prop.AvailableFilterList.Add(iteminfo);
            }
            prop.FilterType = param.FilterType;

            //*********	Toning Effect	*********

            prop.CanSetToning = param.CanSetToning;
            prop.AvailableToningList.Clear();
            foreach (var iteminfo in param.ToningList)
            {
                prop.AvailableToningList.Add(iteminfo);
            }
            prop.Toning = param.ToningType;

            //*********	Toning Saturation	*********
            {
                // Toning saturation gets its range and value from param and has no auto checkbox.
                AdjustSliderValue data = prop.ToningSaturation;
                data.Type = AdjustSliderValue.SliderType.ToningSaturation;
                data.CanSetValue = param.CanSetToningSaturation;
                data.Max = param.ToningSaturation_max;
                data.Min = param.ToningSaturation_min;
                data.Step = param.ToningSaturation_step;
                data.CurrentValue = param.ToningSaturation;
                data.Text = App.GetLang().GetLocalizedString("IDS_PCU_ADJUSTMENT_TONING_SATURATION");
                data.AutoCheckBoxVisibility = Visibility.Hidden;
            }
        }
        #endregion
    }
}
