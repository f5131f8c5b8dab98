/*
 * Constructs the view model and routes property changes from Properties and the subscribed
 * parameter objects to ThreadControl. The constructor creates the worker controller and product
 * list manager, then calls InitProperties. InitProperties builds Properties and subscribes it, the
 * curve data and the piccon parameters to OnRenderingParameterChanged. That handler matches on the
 * property name alone and mostly queues one job per change. A few branches also raise the zoom
 * flags, show a process-mismatch notice, or call SetName and SetComment directly.
 */
namespace PictureControlUtility2
{
    using pcu;
    using System.ComponentModel;
    using System;
    using PictureControlUtility2.View;



    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Application MainWindow DataContext
    /// </summary>
    partial class PCUViewModel : PropertyBase
    {
        #region Constructors

        public PCUViewModel()
        {
            // m_threadControl is created before InitProperties, because changes on the subscribed
            // objects queue jobs on it.
            m_threadControl = new ThreadControl();
            m_productListManager = new ProductListManager();
            InitProperties();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize PCUViewModel_Properties
        /// </summary>
        private void InitProperties()
        {
            // Properties, LUTData and PictureControlParameters are subscribed here.
            // PreviewAdjustment is not; InitCommandExecute subscribes it when no saved adjustment
            // is recovered.
            this.Properties = new PCUViewModel_Properties();
            this.Properties.PropertyChanged += OnRenderingParameterChanged;

            AddEventHandler(this.Properties.PictureControlParameters.LUTData);
            AddEventHandler(this.Properties.PictureControlParameters);
        }

        #endregion

        public PCUViewModel_Properties Properties
        {
            get
            {
                return _properties;
            }
            set
            {
                // Raises Properties only when a different object is assigned. Assigning the same
                // instance does nothing.
                if (_properties != value)
                {
                    _properties = value;
                    RaisePropertyChanged("Properties");
                }
            }
        }

        /// <summary>
        /// Runs on whichever thread raised the change. Only the name is compared, so the same name
        /// from any subscribed object takes the same branch. Names with no branch are ignored.
        /// </summary>
        private void OnRenderingParameterChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LoadingImageFilePath")
            {
                // Skipped until init has finished; InitCommandExecute queues the first load
                // itself.
                if (!this.Init.CanExecute(null))
                {
                    m_threadControl.AddTask(ThreadControl.JobType.LoadImageFile);
                }
            }
            else if (e.PropertyName == "ApplyPreview")
            {
                // An explicit preview request re-renders through GetPreviewBitmap.
                m_threadControl.AddTask(ThreadControl.JobType.GetPreviewBitmap);
            }
            else if (e.PropertyName == "PreviewDoubledModeCompareTarget")
            {
                // In Single mode, a change of compare target does not re-render.
                if (this.Properties.PreviewMode != MainWindowPreviewPanel.PreviewMode.Single)
                {
                    m_threadControl.AddTask(ThreadControl.JobType.GetPreviewBitmap);
                }
            }
            else if (e.PropertyName == "PreviewZoomRatio")
            {
                // Zoom changes get their own job rather than a full re-render.
                m_threadControl.AddTask(ThreadControl.JobType.UpdatePreviewZoomRatio);
                // The zoom flags read the ratio, so they change with it.
                foreach (string name in new[] { "IsZoomAuto", "IsZoom50", "IsZoom100", "IsZoom200", "IsZoom400" })
                    this.Properties.RaisePropertyChanged(name);
            }
            else if (e.PropertyName == "ImageCenterRatio" || e.PropertyName == "AdjustedImagePreviewSize")
            {
                // A change of visible centre or preview size re-renders the preview.
                m_threadControl.AddTask(ThreadControl.JobType.GetPreviewBitmap);
            }
            else if (e.PropertyName == "CurrentPicConVersion")
            {

                // A version change is pushed to the worker. If the process no longer matches, a
                // notice is shown without waiting for it to close.
                m_threadControl.AddTask(ThreadControl.JobType.SetPicconVersion);

                //プロセスが一致していなければメッセージをだす
                if (this.Properties.IsCurrentProcessMatch == false)
                {
                    PCUHelper.ShowMessageBoxOnMainThreadNoWait(MessageBoxCheckType.ProcessMismatch);
                }
            }
            else if (e.PropertyName == "RecordedPictureControlVersion")
            {
                //プロセスが一致していなければメッセージをだす
                if (this.Properties.IsCurrentProcessMatch == false)
                {
                    // A recorded version change shows the same mismatch notice but queues no job.
                    PCUHelper.ShowMessageBoxOnMainThreadNoWait(MessageBoxCheckType.ProcessMismatch);
                }
            }
            else if (e.PropertyName == "CurrentPictureControlID")
            {
                // A new current ID is pushed to the worker. ConfirmSave also queues this job
                // directly.
                m_threadControl.AddTask(ThreadControl.JobType.SetPicconID);
            }
            else if (e.PropertyName == "IsAuto")
            {
                // IsAuto is expected from a slider, whose Type picks the job. Brightness and any
                // other type queue nothing.
                AdjustSliderValue adjustSliderValue = sender as AdjustSliderValue;
                switch (adjustSliderValue.Type)
                {
                    case AdjustSliderValue.SliderType.Sharpening:
                        m_threadControl.AddTask(ThreadControl.JobType.SetSharpeningAuto);
                        break;

                    case AdjustSliderValue.SliderType.Clarity:
                        m_threadControl.AddTask(ThreadControl.JobType.SetClarityAuto);
                        break;

                    case AdjustSliderValue.SliderType.Contrast:
                        m_threadControl.AddTask(ThreadControl.JobType.SetContrastAuto);
                        break;

                    case AdjustSliderValue.SliderType.Saturation:
                        m_threadControl.AddTask(ThreadControl.JobType.SetSaturationAuto);
                        break;

                    case AdjustSliderValue.SliderType.Brightness:
                    default:
                        break;
                }
            }
            else if (e.PropertyName == "PreviewRotationDegree")
            {
                // Set by the rotation commands once PreviewAdjustment is subscribed.
                m_threadControl.AddTask(ThreadControl.JobType.RotatePreviewImage);
            }
            else if (e.PropertyName == "Name")
            {
                // Name and Comment are passed to ThreadControl directly rather than queued.
                m_threadControl.SetName();
            }
            else if (e.PropertyName == "Comment")
            {
                m_threadControl.SetComment();
            }
            else if (e.PropertyName == "PreviewAdjustment")
            {
                // Replacing the whole PreviewAdjustment object pushes all its values at once.
                m_threadControl.AddTask(ThreadControl.JobType.SetAllPreviewAdjustmentParameters);
            }
            else if (e.PropertyName == "WhiteBalance")
            {
                // White balance type and ActiveDLighting each have their own job.
                m_threadControl.AddTask(ThreadControl.JobType.SetWhiteBalance);
            }
            else if (e.PropertyName == "ActiveDLighting")
            {
                m_threadControl.AddTask(ThreadControl.JobType.SetActiveDLighting);
            }
            else if (e.PropertyName == "UsingCustomCurve")
            {
                // Turning the custom curve on or off is its own job, separate from the level and
                // point updates below.
                m_threadControl.AddTask(ThreadControl.JobType.SetCustomCurveEnable);
            }
            else if (e.PropertyName == "WhiteInLevel" || e.PropertyName == "WhiteOutLevel")
            {
                m_threadControl.AddTask(ThreadControl.JobType.SetCustomCurveWhiteLevel);
            }
            else if (e.PropertyName == "BlackInLevel" || e.PropertyName == "BlackOutLevel")
            {
                m_threadControl.AddTask(ThreadControl.JobType.SetCustomCurveBlackLevel);
            }
            else if (e.PropertyName == "AnchorPointList" || (e.PropertyName == "IsEditingCustomCurve" && !this.Properties.IsEditingCustomCurve))
            {
                // Curve points are pushed when the list changes and when editing ends.
                // IsEditingCustomCurve going false queues the update, and going true does not.
                m_threadControl.AddTask(ThreadControl.JobType.UpdateCustomCurveViewPoint);
            }
            else if (e.PropertyName == "CurrentValue")
            {
                // Each slider type maps to its own Set job, and types without a case queue
                // nothing. Exposure and the two white balance sliders reach this branch only when
                // PreviewAdjustment is subscribed.
                AdjustSliderValue adjustSliderValue = sender as AdjustSliderValue;
                switch (adjustSliderValue.Type)
                {
                    case AdjustSliderValue.SliderType.QuickAdjust:
                        m_threadControl.AddTask(ThreadControl.JobType.SetQuickAdjust);
                        break;
                    case AdjustSliderValue.SliderType.Sharpening:
                        m_threadControl.AddTask(ThreadControl.JobType.SetSharpening);
                        break;
                    case AdjustSliderValue.SliderType.Clarity:
                        m_threadControl.AddTask(ThreadControl.JobType.SetClarity);
                        break;
                    case AdjustSliderValue.SliderType.Contrast:
                        m_threadControl.AddTask(ThreadControl.JobType.SetContrast);
                        break;
                    case AdjustSliderValue.SliderType.Brightness:
                        m_threadControl.AddTask(ThreadControl.JobType.SetBrightness);
                        break;
                    case AdjustSliderValue.SliderType.Saturation:
                        m_threadControl.AddTask(ThreadControl.JobType.SetSaturation);
                        break;
                    case AdjustSliderValue.SliderType.Hue:
                        m_threadControl.AddTask(ThreadControl.JobType.SetHue);
                        break;
                    case AdjustSliderValue.SliderType.ToningSaturation:
                        m_threadControl.AddTask(ThreadControl.JobType.SetToningSaturation);
                        break;
                    case AdjustSliderValue.SliderType.Exposure:
                        m_threadControl.AddTask(ThreadControl.JobType.SetExposure);
                        break;
                    case AdjustSliderValue.SliderType.WhiteBalance_Temperature:
                        m_threadControl.AddTask(ThreadControl.JobType.SetWhiteBalance_Temperature);
                        break;
                    case AdjustSliderValue.SliderType.WhiteBalance_Tint:
                        m_threadControl.AddTask(ThreadControl.JobType.SetWhiteBalance_Tint);
                        break;
                    default:
                        break;
                }
            }
            else if (e.PropertyName == "GammaLevel")
            {
                // Gamma level changes are pushed by their own job.
                m_threadControl.AddTask(ThreadControl.JobType.SetGammaLevel);
            }
            else if (e.PropertyName == "Gamma")
            {
            }
            else if (e.PropertyName == "FilterType")
            {
                // Filter and toning changes each queue their own job.
                m_threadControl.AddTask(ThreadControl.JobType.SetFilter);
            }
            else if (e.PropertyName == "Toning")
            {
                m_threadControl.AddTask(ThreadControl.JobType.SetToning);
            }
            else if (e.PropertyName == "MousePointOnImage")
            {
                // Moving the pointer over the image asks the worker for the pixel value under it.
                m_threadControl.AddTask(ThreadControl.JobType.GetPixelValue);
            }
            else if (e.PropertyName == "MonitorColorProfilePath")
            {
                // A new monitor profile re-renders the preview.
                m_threadControl.AddTask(ThreadControl.JobType.GetPreviewBitmap);
            }
        }

    }
}
