/*
 * Runs calls into the CdotNetRomeControl image engine on one background worker, fed by a queue of
 * JobType values, and sends the results back to the PCUViewModel on the UI thread. Callers enqueue
 * jobs with AddTask. WorkerMethod dequeues them one at a time under a shared lock, drops a job
 * while another copy of it is still queued, and dispatches it to a handler. Handlers read their
 * inputs from vm.Properties, call the engine, and pass the outcome to the UI through tasks on the
 * scheduler captured in Init; they wait on some of these tasks so later steps see the updated view
 * model. Many handlers chain more work by queueing jobs, most often GetPreviewBitmap, which
 * renders the preview, the comparison pane and the histogram. EndThread stops the loop, and the
 * worker then disposes the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;
using PictureControlUtility2.View;
using pcu;
using Point = System.Windows.Point;

namespace PictureControlUtility2
{
    class ThreadControl
    {
        /// <summary>
        /// Static, so every ThreadControl instance shares it. It guards taskList and is the monitor
        /// the idle worker waits on.
        /// </summary>
        private static Object lockObject = new Object();

        /// <summary>
        /// Units of work for AddTask. WorkerMethod's switch maps each to a handler, and most of the
        /// Set… values go to SetCurrentPicconParameter. A value without a case, such as None, is
        /// dequeued and ignored.
        /// </summary>
        public enum JobType : int {
            None = 0,
            RotatePreviewImage,
            LoadImageFile,
            GetPreviewBitmap,
            UpdatePreviewZoomRatio,
            GetStoredPictureControlList,
            SetPicconVersion,
            SetPicconID,
            GetPicconParameters,
            SetQuickAdjust,
            SetSharpeningAuto,
            SetSharpening,
            SetClarityAuto,
            SetClarity,
            SetContrastAuto,
            SetContrast,
            SetBrightness,
            SetSaturationAuto,
            SetSaturation,
            SetHue,
            SetFilter,
            SetToning,
            SetToningSaturation,
            SetCustomCurveEnable,
            UpdateCustomCurveViewPoint,
            SetCustomCurveBlackLevel,
            SetCustomCurveWhiteLevel,
            SetCustomCurveAutoContrast,
            SetGammaLevel,
            SetGamma,
            ResetCustomCurve,
            ResetAllParameters,
            Save,
            SaveAsNew,
            Delete,
            GetPreviewAdjustmentParameters,
            SetAllPreviewAdjustmentParameters,
            LoadSavedPreviewAdjustmentParameters,
            SetExposure,
            SetWhiteBalance,
            SetWhiteBalance_Temperature,
            SetWhiteBalance_Tint,
            SetActiveDLighting,
            GetHistogram,
            GetPixelValue,
            ToneCurvePicker,
            LoadCurveFile,
            ActivateApplication
        }

        /// <summary>
        /// Pending jobs in arrival order. AddTask and WorkerMethod touch it only inside
        /// lock(lockObject).
        /// </summary>
        private volatile Queue<JobType> taskList;
        private Task thread;
        private CdotNetRomeControl m_rome;
        /// <summary>
        /// Captured in Init from the calling thread's synchronization context. Every StartNew that
        /// updates vm.Properties runs on it, so Init must be called from the UI thread.
        /// </summary>
        private TaskScheduler guiThreadTaskScheduler;
        private PCUViewModel vm;

        /// <summary>
        /// Set once by EndThread. After that, AddTask drops new jobs and the worker loop exits
        /// after its current job.
        /// </summary>
        private volatile Boolean threadStop;
        private volatile Boolean isThreadEnded;
        /// <summary>
        /// Backing field of IsThreadEnded. The worker sets it to true only after the engine has
        /// been disposed, and EndThread polls it.
        /// </summary>
        private volatile Boolean _isThreadEnded;

        public ThreadControl(){
            taskList = new Queue<JobType>();
        }

        /// <summary>
        /// Starts WorkerMethod first, then sets the scheduler, the engine and the view model the
        /// jobs use. The worker cannot dispatch before m_rome is set, as the wait in WorkerMethod
        /// shows.
        /// </summary>
        public void Init(PCUViewModel vm)
        {
            thread = Task.Factory.StartNew(() =>
            {
                WorkerMethod();
            });
            guiThreadTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            m_rome = App.GetDotNetRomeControl();
            this.vm = vm;
        }

        /// <summary>
        /// Requests the stop, then polls every 10 ms on a pool thread until the worker reports that
        /// it has ended. The worker notices threadStop after its current job or within one 20 ms
        /// idle wait, so the await lasts at most that long plus disposal. It returns true whenever
        /// it completes.
        /// </summary>
        public async Task<bool> EndThread()
        {
            threadStop = true;
            return await Task.Run(() =>
            {
                while (!this._isThreadEnded)
                {
                    Thread.Sleep(10);
                }
                return true;
            });
        }
        
        /// <summary>
        /// Read-only to callers; only WorkerMethod changes it, setting false on entry and true
        /// after disposal.
        /// </summary>
        public bool IsThreadEnded
        {
            get
            {
                return this._isThreadEnded;
            }
            private set
            {
                this._isThreadEnded = value;
            }
        }

        /// <summary>
        /// Jobs added after EndThread are silently discarded.
        /// </summary>
        public void AddTask(JobType job)
        {
            if (threadStop)
            {
                return;
            }
            // Enqueued on the caller's thread, so jobs run in the order they were added.
            lock (lockObject)
            {
                taskList.Enqueue(job);
            }
        }

        /// <summary>
        /// The single consumer of taskList. Each pass either waits briefly or takes one job, then
        /// runs it outside the lock so AddTask is never blocked by engine work. Handlers may call
        /// AddTask themselves, which re-enters lockObject from this same thread; that works because
        /// the lock is not held during dispatch.
        /// </summary>
        private void WorkerMethod()
        {
            this.IsThreadEnded = false;
            JobType jt = JobType.None;
            while (!threadStop)
            {
                lock (lockObject){
                    // Init starts the worker before assigning m_rome, so the loop idles until the
                    // engine is set. The 20 ms wait releases the lock, so AddTask can enqueue
                    // meanwhile.
                    if (taskList.Count == 0 || m_rome == null){
                        if (threadStop){
                            break;
                        }
                        Monitor.Wait(lockObject, 20);
                        continue;
                    }
                    // Coalesces repeats. For example, with the queue [GetPreviewBitmap, SetHue,
                    // GetPreviewBitmap], the first GetPreviewBitmap is dropped because a copy
                    // remains, SetHue runs, and the preview is rendered once, after the hue
                    // change. A job thus runs at the position of its last queued copy.
                    jt = taskList.Dequeue();
                    if (taskList.Contains(jt)){
                        // Leaving the lock block through continue still releases the lock.
                        continue;
                    }
                }
                try
                {
                    switch (jt)
                    {
                        case JobType.GetPreviewBitmap:
                            GetPreviewBitmap();
                            break;
                        case JobType.UpdatePreviewZoomRatio:
                            UpdatePreviewZoomRatio();
                            break;
                        case JobType.GetHistogram:
                            GetHistogram();
                            break;
                        case JobType.RotatePreviewImage:
                            RotatePreviewImage();
                            break;
                        case JobType.LoadImageFile:
                            LoadImageFile();
                            break;
                        case JobType.GetPicconParameters:
                            GetPicconParameters();
                            break;
                        case JobType.GetStoredPictureControlList:
                            GetStoredPictureControlList();
                            break;
                        case JobType.Delete:
                            Delete();
                            break;
                        case JobType.SetPicconVersion:
                        case JobType.SetPicconID:
                        case JobType.SetQuickAdjust:
                        case JobType.SetSharpeningAuto:
                        case JobType.SetSharpening:
                        case JobType.SetClarityAuto:
                        case JobType.SetClarity:
                        case JobType.SetContrastAuto:
                        case JobType.SetContrast:
                        case JobType.SetBrightness:
                        case JobType.SetSaturationAuto:
                        case JobType.SetSaturation:
                        case JobType.SetHue:
                        case JobType.SetFilter:
                        case JobType.SetToning:
                        case JobType.SetToningSaturation:
                        case JobType.SetCustomCurveEnable:
                        case JobType.UpdateCustomCurveViewPoint:
                        case JobType.SetCustomCurveBlackLevel:
                        case JobType.SetCustomCurveWhiteLevel:
                        case JobType.SetCustomCurveAutoContrast:
                        case JobType.SetGammaLevel:
                        case JobType.SetGamma:
                        case JobType.ResetCustomCurve:
                        case JobType.ResetAllParameters:
                        case JobType.SetAllPreviewAdjustmentParameters:
                        case JobType.LoadSavedPreviewAdjustmentParameters:
                        case JobType.SetExposure:
                        case JobType.SetWhiteBalance:
                        case JobType.SetWhiteBalance_Temperature:
                        case JobType.SetWhiteBalance_Tint:
                        case JobType.SetActiveDLighting:
                        case JobType.ToneCurvePicker:
                        case JobType.LoadCurveFile:
                            SetCurrentPicconParameter(jt);
                            break;
                        case JobType.GetPreviewAdjustmentParameters:
                            GetPreviewAdjustmentParameters();
                            break;
                        case JobType.GetPixelValue:
                            GetPixelValue();
                            break;
                        case JobType.ActivateApplication:
                            ActivateApplication();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception e){
                    MessageBox.Show(e.Message);
                }
            }
            // The engine is disposed before the ended flag is set, so EndThread returns only after
            // disposal has finished.
            m_rome.Dispose();
            this.IsThreadEnded = true;
        }
        
        /// <summary>
        /// Reads the engine's pixel at the mouse position, with coordinates truncated to int, and
        /// publishes it on the UI thread. Without a position pix stays null, so PixelData is
        /// cleared instead of keeping a stale value. The UI update is not waited on.
        /// </summary>
        public void GetPixelValue(){
            MANAGED_PIXEL_DATA pix = null;
            // 座標が設定されていなければ、取りに行かない
            if (vm.Properties.MousePointOnImage != null){
                m_rome.GetPixelData((int)vm.Properties.MousePointOnImage.Value.X, (int)vm.Properties.MousePointOnImage.Value.Y, out pix);
            }
            Task.Factory.StartNew(() =>
            {
                vm.Properties.PixelData = pix;
            }, CancellationToken.None, TaskCreationOptions.None, guiThreadTaskScheduler);
        }
        
        /// <summary>
        /// Applies the new rotation and moves the view centre so the same part of the image stays
        /// in view. The previous rotation must be read from the engine before
        /// SetAdjustmentRotation, and the new bitmap size read after it, so the code uses the
        /// rotated dimensions. With zoom ratio 0 only the rotation is applied. Both paths queue a
        /// preview refresh.
        /// </summary>
        public void RotatePreviewImage(){
            
            double z = CalcZoomRatio();
            if (z != 0){
                int w = 0, h = 0;
                m_rome.GetPreviewBitmapSize(z, ref w, ref h);

                // Read before the rotation changes, so value.Rotation is the old angle.
                MANGAGE_ADJUSTMENT_PREVIEW_DATA value = m_rome.GetAdjustmentPreview();

                Point center = vm.Properties.ImageCenterRatio;
                m_rome.SetAdjustmentRotation(vm.Properties.PreviewAdjustment.PreviewRotationDegree);

                int w2 = 0, h2 = 0;
                m_rome.GetPreviewBitmapSize(z, ref w2, ref h2);

                // Rotation delta normalised to 0..359. For example, old 270 and new 0 give (0 −
                // 270 + 360) % 360 = 90. A delta of 0 or any value other than 90, 180 or 270
                // leaves the centre unchanged.
                int diff = (vm.Properties.PreviewAdjustment.PreviewRotationDegree-value.Rotation + 360) % 360;
                switch (diff)
                {
                    // Maps the centre ratio into the rotated frame. For example, (0.25, 0.1)
                    // becomes (1 − 0.1, 0.25) = (0.9, 0.25).
                    case 90:
                        {
                            double tmp = center.Y;
                            center.Y = center.X;
                            center.X = 1 - tmp;
                            break;
                        }
                    case 180:
                        center.X = 1 - center.X;
                        center.Y = 1 - center.Y;
                        break;
                    // The inverse of the 90 case: (0.25, 0.1) becomes (0.1, 0.75).
                    case 270:
                        {
                            double tmp = center.Y;
                            center.Y = 1 - center.X;
                            center.X = tmp;
                            break;
                        }
                }
                // Despite its name, this holds the centre in rotated bitmap pixels. Subtracting
                // half the view size turns it into the view's top-left corner.
                Point topLeft = new Point(w2 * center.X , h2 * center.Y );
                double tmpLeft = topLeft.X - vm.Properties.AdjustedImagePreviewSize.Width / 2;
                double tmpTop = topLeft.Y - vm.Properties.AdjustedImagePreviewSize.Height / 2;
                // The corner is first clamped to [0, w2] and [0, h2]. The checks below pull it
                // back by a full view width or height only when the view's centre would pass the
                // bitmap's far edge.
                tmpLeft = tmpLeft < 0 ? 0 : (tmpLeft < w2) ? tmpLeft : w2;
                tmpTop = tmpTop < 0 ? 0 : (tmpTop < h2) ? tmpTop : h2;

                double sw = (vm.Properties.AdjustedImagePreviewSize).Width, sh = (vm.Properties.AdjustedImagePreviewSize).Height;
                if (tmpLeft + sw / 2 > w2)
                {
                    tmpLeft = w2 - sw;
                }
                if (tmpTop + sh / 2 > h2)
                {
                    tmpTop = h2 - sh;
                }
                // Converts the clamped corner back to a centre ratio in the rotated bitmap.
                // GetPreviewBitmap and UpdatePreviewZoomRatio read this ratio.
                vm.Properties.ImageCenterRatio = new Point((tmpLeft + sw / 2) / w2, (tmpTop + sh / 2) / h2);
            }else{
                m_rome.SetAdjustmentRotation(vm.Properties.PreviewAdjustment.PreviewRotationDegree);
            }
            AddTask(JobType.GetPreviewBitmap);
        }
        
        
        /// <summary>
        /// Loads LoadingImageFilePath into the engine, shows progress while it loads, and commits
        /// the path to ImageFilePath on success. On failure it shows at most one error dialog,
        /// guarded by IsDisplayingLoadImageError, and resets LoadingImageFilePath depending on
        /// whether the same file was reloaded and whether any image has loaded yet. An empty or
        /// null path does nothing; a missing file shows a not-found message and returns.
        /// </summary>
        public void LoadImageFile(){
            if (vm.Properties.LoadingImageFilePath == null || vm.Properties.LoadingImageFilePath == ""){
                return;
            }
            if (!File.Exists(vm.Properties.LoadingImageFilePath)){
                PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_ERROR_FILE_NOT_FOUND", "IDS_PCU_ERROR");
                return;
            }
            bool _isEdited = false;
            bool _isADLApplied = false, _isSidecarFilePresent = false;
            // True when the requested file is the one already shown. It decides which path the
            // failure branches fall back to.
            bool isSameURI = vm.Properties.LoadingImageFilePath.Equals(vm.Properties.ImageFilePath);
            PCURESULT p = m_rome.CanLoadImageFile(vm.Properties.LoadingImageFilePath);
            if (p == PCURESULT.PCU_SUCCESS){
                vm.Properties.PictureControlParameters.RecordedPictureControlVersion = 0;
                vm.Properties.PreviewAdjustment.PreviewRotationDegree = 0;
                // プログレスバー更新
                m_rome.ClearProgress();
                vm.Properties.IsLoadingImage = true;
                // Polls the engine's progress on a pool task until IsLoadingImage turns false.
                // Both outcomes of LoadImageFile below clear that flag, which ends the loop. The
                // max value is read but not used.
                Task.Factory.StartNew(() =>
                {
                    while (vm.Properties.IsLoadingImage)
                    {
                        Int32 current = 0, max = 0;
                        m_rome.GetProgress(ref current, ref max);
                        vm.Properties.LoadingProgress = current;
                    }
                });
                p = m_rome.LoadImageFile(vm.Properties.LoadingImageFilePath, ref _isEdited, ref _isADLApplied, ref _isSidecarFilePresent);

                if (p == PCURESULT.PCU_SUCCESS){
                    // The old D2X flag is kept before it is replaced, to detect a change from a
                    // D2X-mode image with a D2X-based picture control to an image that is not D2X
                    // mode.
                    bool prevIsD2X = vm.Properties.IsD2XModeCameraImage;
                    bool currIsD2X = false;
                    m_rome.GetIsD2XModeCameraImage(ref currIsD2X);
                    vm.Properties.IsD2XModeCameraImage = currIsD2X;

                    if (prevIsD2X && vm.Properties.PictureControlParameters.BasePicconName.StartsWith("D2X") && currIsD2X == false){
                        // Runs the save prompt and the switch to picture control ID 1 on the UI
                        // dispatcher. Unwrap makes the task finish only when the dispatched work
                        // finishes, so Wait keeps the worker blocked until the user has answered
                        // and the paths are committed.
                        Task task = Task.Factory.StartNew(async () => {
                            await App.AppMainWindow.Dispatcher.InvokeAsync(() => {
                                vm.ConfirmSave();
                                vm.Properties.CurrentPictureControlID = 1;
                                vm.Properties.ImageFilePath = vm.Properties.LoadingImageFilePath;
                                vm.Properties.LoadingImageFilePath = "";
                            });
                        }).Unwrap();
                        task.Wait();
                    }else{
                        vm.Properties.ImageFilePath = vm.Properties.LoadingImageFilePath;
                        vm.Properties.LoadingImageFilePath = "";
                    }
                    
                    // Adjustment values are read synchronously here. The preview and the picture
                    // control parameters are queued, so they run after this method returns, with
                    // the zoom already reset to 0.
                    GetPreviewAdjustmentParameters();
                    vm.Properties.PreviewAdjustment.PreviewZoomRatio = 0;
                    AddTask(JobType.GetPreviewBitmap);
                    AddTask(JobType.GetPicconParameters);
                    vm.Properties.IsLoadedFirstImageFile = true;
                    vm.Properties.IsLoadingImage = false;

                    // At most one notice is shown, in this priority: edited, then ADL applied,
                    // then sidecar. In the ADL case the engine's ADL is also set to 1 and the
                    // adjustment values are read again so the UI shows it.
                    if (_isEdited){
                        PCUHelper.ShowMessageBoxOnMainThreadNoWait(MessageBoxCheckType.ImageEdited);
                    } else if (_isADLApplied) {
                        PCUHelper.ShowMessageBoxOnMainThreadNoWait(MessageBoxCheckType.ImageADLApplied);
                        m_rome.SetAdjustmentADL(1);
                        GetPreviewAdjustmentParameters();
                    } else if (_isSidecarFilePresent){
                        PCUHelper.ShowMessageBoxOnMainThreadNoWait(MessageBoxCheckType.ImageHasSidecar);
                    }
                    
                }else{
                    // Ends the progress polling started above.
                    vm.Properties.IsLoadingImage = false;
                    // A failed load of a different file restores LoadingImageFilePath to the
                    // current image. Failing on the file already shown is handled by the same-path
                    // fallback further down.
                    if ((!isSameURI) && (!vm.Properties.IsDisplayingLoadImageError)){
                        PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_MSG_PREVIEW_UnsupportFile2", "IDS_PCU_ERROR", MessageBoxImage.Warning);
                        vm.Properties.LoadingImageFilePath = vm.Properties.ImageFilePath;
                        vm.Properties.IsDisplayingLoadImageError = true;
                    }
                }
            }
            else{
                // CanLoadImageFile rejected the file, so the progress loop never started and the
                // path is simply cleared.
                if (!vm.Properties.IsDisplayingLoadImageError){
                    PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_MSG_PREVIEW_UnsupportFile2", "IDS_PCU_ERROR", MessageBoxImage.Warning);
                    vm.Properties.LoadingImageFilePath = "";
                    vm.Properties.IsDisplayingLoadImageError = true;
                }
            }
            // These extension and path checks show a dialog only if none of the earlier branches
            // showed one. When both flags are set, the unsupported-file message wins.
            if (!vm.Properties.IsDisplayingLoadImageError){
                if (vm.Properties.IsInvalidExtensionImageFile && !vm.Properties.IsInvalidImageFilePath){
                    PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_MSG_PREVIEW_UnsupportFile", "IDS_PCU_ERROR", MessageBoxImage.Warning);
                    vm.Properties.IsDisplayingLoadImageError = true;
                } else if(!vm.Properties.IsInvalidExtensionImageFile && vm.Properties.IsInvalidImageFilePath){
                    PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_ERROR_FILE_NOT_FOUND", "IDS_PCU_ERROR", MessageBoxImage.Warning);
                    vm.Properties.IsDisplayingLoadImageError = true;
                } else if (vm.Properties.IsInvalidExtensionImageFile && vm.Properties.IsInvalidImageFilePath){
                    PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_MSG_PREVIEW_UnsupportFile", "IDS_PCU_ERROR", MessageBoxImage.Warning);
                    vm.Properties.IsDisplayingLoadImageError = true;
                }
            }
            // The outer test is implied by the inner one, because !IsLoadedFirstImageFile alone
            // satisfies it. The net effect: when a different file fails before any image has ever
            // loaded, LoadingImageFilePath goes back to ImageFilePath.
            if (isSameURI || !vm.Properties.IsLoadedFirstImageFile || p == PCURESULT.PCU_SUCCESS){
                if ((!isSameURI && !vm.Properties.IsLoadedFirstImageFile) && p != PCURESULT.PCU_SUCCESS){
                    vm.Properties.LoadingImageFilePath = vm.Properties.ImageFilePath;
                }
            }
            // Reloading the current file failed, so the load path falls back to the preference's
            // default image path.
            if(isSameURI && p != PCURESULT.PCU_SUCCESS){
                vm.Properties.LoadingImageFilePath = PreferenceData.defaultImagePath();
            }
            // The error-dialog guard is cleared only while a load is still marked in progress.
            // Every completed branch above has already set IsLoadingImage to false.
            if (vm.Properties.IsLoadingImage){
                vm.Properties.IsDisplayingLoadImageError = false;
            }
        }
        
        /// <summary>
        /// Renders the comparison pane for the given window at the current zoom. Each compare
        /// target picks the picture control used for rendering. It returns null when there is
        /// nothing to render: single mode, no base entry matching the current BasePicconID, or an
        /// unknown target.
        /// </summary>
        System.Drawing.Bitmap CreatePreviewBitmapOriginal(int left, int top, int width, int height){
            // Single mode has no original pane, so nothing is rendered.
            if(vm.Properties.PreviewMode == MainWindowPreviewPanel.PreviewMode.Single){
                return null;
            }
            Bitmap bitmap = null;
            double ratio = CalcZoomRatio();
            switch (vm.Properties.PreviewDoubledModeCompareTarget){
                case MainWindowPreviewPanel.CompareTarget.Base: {
                        // Takes the first base entry whose BasePicconID matches the current
                        // parameters. If the list has no such entry, the pane is left empty.
                        List<int> basePiconId = vm.Properties.PictureControlList.Where(p => p.IsBasePiccon && p.BasePicconID == vm.Properties.PictureControlParameters.BasePicconID).Select(p => p.PicconID).ToList();
                        if (basePiconId.Count == 0){
                            return null;
                        }
                        int baseId = basePiconId.First();
                        bitmap = m_rome.GetPreviewBitmap(ratio, left, top, width, height, baseId);
                        break;
                    }
                case MainWindowPreviewPanel.CompareTarget.BeforeAdjust:
                    bitmap = m_rome.GetPreviewBitmap(ratio, left, top, width, height, vm.Properties.CurrentPictureControlID);
                    break;
                case MainWindowPreviewPanel.CompareTarget.CameraAdjust:
                    // ID 0 is passed as it stands for the camera-adjusted target.
                    bitmap = m_rome.GetPreviewBitmap(ratio, left, top, width, height, 0);
                    break;
                default:
                    break;
            }
            return bitmap;
        }
        
        /// <summary>
        /// Computes the same view window as GetPreviewBitmap and renders the comparison pane for
        /// it. The conversion to a WPF image happens here on the worker. The UI assignment is
        /// queued without waiting and skipped when the result is null, so the old pane stays.
        /// </summary>
        public void GetPreviewBitmapOriginal(){
            if (vm.Properties.PreviewMode == MainWindowPreviewPanel.PreviewMode.Single){
                return;
            }
            double ratio = CalcZoomRatio();
            int desired_width = (int)vm.Properties.AdjustedImagePreviewSize.Width, desired_height = (int)(vm.Properties.AdjustedImagePreviewSize).Height;
            int w = desired_width, h = desired_height;
            m_rome.GetPreviewBitmapSize(ratio, ref w, ref h);
            // Top-left corner of the view in bitmap pixels. For example, a centre ratio of 0.5, w
            // = 3000 and a view 800 wide give 1500 − 400 = 1100. With w = 600 it would be −100,
            // which the Rect below clamps to 0.
            int originalX = (int)(vm.Properties.ImageCenterRatio.X * w - desired_width / 2);
            int originalY = (int)(vm.Properties.ImageCenterRatio.Y * h - desired_height / 2);

            Rect areaRatio = new Rect(originalX < 0 ? 0 : originalX, originalY < 0 ? 0 : originalY, desired_width, desired_height);
            Bitmap preview = CreatePreviewBitmapOriginal((int)areaRatio.Left, (int)areaRatio.Top, (int)areaRatio.Width, (int)areaRatio.Height);

            
            var info = new { OriginalWidth = w, OriginalHeight = h, Image = PCUHelper.ConvertBitmapForWPF(preview)};

            Task.Factory.StartNew(() =>
            {
                if (info.Image != null)
                {
                    vm.Properties.OriginalImage = info.Image;
                }
            }, CancellationToken.None, TaskCreationOptions.None, guiThreadTaskScheduler);
        }


        /// <summary>
        /// Maps the zoom step to an engine scale of 2^(step − 2): step 1 gives 0.5, 2 gives 1, 3
        /// gives 2 and 4 gives 4. Step 0 is returned as ratio 0 rather than 0.25. Callers treat 0
        /// as its own case, for example by skipping the centre recalculation.
        /// </summary>
        private double CalcZoomRatio(){
            double ratio = 1;
            if (vm.Properties.PreviewAdjustment.PreviewZoomRatio == 0){
                ratio = 0;
            }else{
                ratio = Math.Pow(2, vm.Properties.PreviewAdjustment.PreviewZoomRatio - 2);
            }
            return ratio;
        }

        /// <summary>
        /// After a zoom change, keeps the current centre but clamps the view window inside the new
        /// bitmap, stores the corrected centre, and queues a redraw. For example, with w = 2000, a
        /// view 800 wide and a centre of 0.9: the corner is 1800 − 400 = 1400, and 1400 + 800 &gt;
        /// 2000, so it becomes 1200 and the centre becomes (1200 + 400) / 2000 = 0.8.
        /// </summary>
        private void UpdatePreviewZoomRatio()
        {
            double ratio = CalcZoomRatio();
            if (ratio != 0){
                int w = 0, h = 0;
                m_rome.GetPreviewBitmapSize(ratio, ref w, ref h);
                Point topLeft = new Point(w * vm.Properties.ImageCenterRatio.X , h * vm.Properties.ImageCenterRatio.Y );
                double tmpLeft = topLeft.X - vm.Properties.AdjustedImagePreviewSize.Width / 2;
                double tmpTop = topLeft.Y - vm.Properties.AdjustedImagePreviewSize.Height / 2;
                tmpLeft = tmpLeft < 0 ? 0 : tmpLeft;
                tmpTop = tmpTop < 0 ? 0 : tmpTop;
                double sw = (vm.Properties.AdjustedImagePreviewSize).Width, sh = (vm.Properties.AdjustedImagePreviewSize).Height;
                // The far-edge clamp runs after the zero clamp. A view wider than the bitmap
                // therefore ends with a negative corner.
                if (tmpLeft + sw > w){
                    tmpLeft = w - sw;
                }
                if (tmpTop + sh > h){
                    tmpTop = h - sh;
                }
                vm.Properties.ImageCenterRatio = new Point((tmpLeft + sw / 2) / w, (tmpTop + sh / 2) / h);
            }
            AddTask(JobType.GetPreviewBitmap);
        }

        /// <summary>
        /// Renders the main preview window at the current zoom and centre, publishes it and its
        /// full bitmap size to the UI, and waits for that update. It then renders the comparison
        /// pane and refreshes the histogram, in that order, so both follow the new preview. A
        /// failed size query returns before any UI change.
        /// </summary>
        public void GetPreviewBitmap()
        {
            // 現像用プロファイル設定 
            if (System.IO.File.Exists(vm.Properties.MonitorColorProfilePath)){
                m_rome.SetMonitorColorProfilePath(vm.Properties.MonitorColorProfilePath);
            }
            double ratio = CalcZoomRatio();
            int desired_width = (int)vm.Properties.AdjustedImagePreviewSize.Width, desired_height = (int)(vm.Properties.AdjustedImagePreviewSize).Height;
            int w = desired_width, h = desired_height;
            PCURESULT result = m_rome.GetPreviewBitmapSize(ratio, ref w, ref h);
            int originalX = (int)(vm.Properties.ImageCenterRatio.X * w - desired_width / 2);
            int originalY = (int)(vm.Properties.ImageCenterRatio.Y * h - desired_height / 2);
            if (result != PCURESULT.PCU_SUCCESS){
                return; // もはやディスポーズされた可能性
            }
            Bitmap bitmap = null;
            Rect areaRatio = new Rect(originalX < 0 ? 0 : originalX, originalY < 0 ? 0 : originalY, desired_width, desired_height);
            // With ApplyPreview on, the engine renders its current adjusted state without an ID.
            // Otherwise the base picture control is rendered: the current ID if it is a base
            // entry, else the first base entry with the same BasePicconID.
            if (vm.Properties.ApplyPreview){
                bitmap = m_rome.GetPreviewBitmap(ratio, (int)areaRatio.Left, (int)areaRatio.Top, (int)areaRatio.Width, (int)areaRatio.Height);
            }else{
                int id = 0;
                if(vm.Properties.PictureControlParameters.IsBasePiccon){
                    id = vm.Properties.CurrentPictureControlID;
                }else{
                    // First throws when no list entry matches. The exception reaches
                    // WorkerMethod's catch and is shown as a message.
                    id =vm.Properties.PictureControlList.Where(p => p.IsBasePiccon && p.BasePicconID == vm.Properties.PictureControlParameters.BasePicconID).Select(p => p.PicconID).First();
                }
                bitmap = m_rome.GetPreviewBitmap(ratio, (int)areaRatio.Left, (int)areaRatio.Top, (int)areaRatio.Width, (int)areaRatio.Height, id);
            }
            
            BitmapSource Image = PCUHelper.ConvertBitmapForWPF(bitmap);
            
            // Waited on, so PreviewImageSize and AdjustedImage are in place before the comparison
            // pane and histogram are produced. A null conversion leaves both unchanged.
            Task.Factory.StartNew(() =>
            {
                if (Image != null)
                {
                    vm.Properties.PreviewImageSize = new Rect(0, 0, w, h);
                    vm.Properties.AdjustedImage = Image;
                }
            }, CancellationToken.None, TaskCreationOptions.None, guiThreadTaskScheduler).Wait();

            GetPreviewBitmapOriginal();

            GC.Collect();
            
            // Called directly rather than queued, so the histogram is read right after this
            // render.
            GetHistogram();

        }

        public void GetHistogram()
        {
            MANAGED_HISTOGRAM_DATA histData = m_rome.GetHistogramData();
            Task.Factory.StartNew(() =>
            {
                vm.Properties.HistogramData = histData;
            }, CancellationToken.None, TaskCreationOptions.None, guiThreadTaskScheduler);
        }

        /// <summary>
        /// Reads the parameters, the LUT and the dirty flag from the engine on the worker, then
        /// applies them to the view model on the UI thread and waits. Callers such as the
        /// SetCurrentPicconParameter cases therefore see updated values on return. If the engine
        /// reports invalid parameters, only IsValidParameters changes.
        /// </summary>
        public void GetPicconParameters()
        {
            MANAGED_PCU_PARAMETERS picParam = m_rome.GetPicconParameters();
            MANAGED_LUT_PARAMETERS LUTParam = m_rome.GetLUTParameters();
            Boolean dirty = false;
            m_rome.GetIsCurrentPicconDirty(ref dirty);
            Task task = Task.Factory.StartNew(() =>
            {
                vm.Properties.PictureControlParameters.IsValidParameters = picParam.isValidParameters;
                if (picParam.isValidParameters){
                    vm.GetPicCon(picParam, vm.Properties.PictureControlParameters);
                    // Runs inside the UI-thread task, so the stored list and the current
                    // parameters it reads are not changing under it.
                    GetAdjustmentDefaultValue();
                    vm.Properties.PictureControlParameters.IsModified = dirty;
                    vm.GetLUTParameters(LUTParam, vm.Properties.PictureControlParameters.LUTData);
                }
            }, CancellationToken.None, TaskCreationOptions.None, guiThreadTaskScheduler);
            task.Wait();
        }

        /// <summary>
        /// Sets each slider's default to the value stored for the same ID under the current
        /// version, among selectable entries. It changes nothing when the current ID is −1, which
        /// ImportFiles uses for a multiple selection, or when zero or several entries match.
        /// </summary>
        public void GetAdjustmentDefaultValue()
        {

            if (vm.Properties.CurrentPictureControlID != -1)
            {
                List<PictureControlParameters> result = vm.Properties.PictureControlList.Where(p => p.PicconID == vm.Properties.PictureControlParameters.PicconID && p.ModifiedPictureControlVersion == vm.Properties.CurrentPicConVersion && p.IsSelectable).ToList();
                if (result.Count == 1)
                {
                    PictureControlParameters control = result.First();
                    vm.Properties.PictureControlParameters.Brightness.DefaultValue = control.Brightness.CurrentValue;
                    vm.Properties.PictureControlParameters.Contrast.DefaultValue = control.Contrast.CurrentValue;
                    vm.Properties.PictureControlParameters.Hue.DefaultValue = control.Hue.CurrentValue;
                    vm.Properties.PictureControlParameters.Saturation.DefaultValue = control.Saturation.CurrentValue;
                    vm.Properties.PictureControlParameters.Sharpening.DefaultValue = control.Sharpening.CurrentValue;
                    vm.Properties.PictureControlParameters.ToningSaturation.DefaultValue = control.ToningSaturation.CurrentValue;
                    vm.Properties.PictureControlParameters.Clarity.DefaultValue = control.Clarity.CurrentValue;
                }
            }

        }
        /// <summary>
        /// Fetches the stored picture controls and rebuilds PictureControlList on the UI thread,
        /// waiting for it. A null result leaves the view model untouched. If the current ID no
        /// longer exists for the current version, the first entry becomes current; an empty list
        /// skips that step, so l[0] is never read.
        /// </summary>
        public void GetStoredPictureControlList(){
            List<MANAGED_PCU_PARAMETERS> list = m_rome.GetStoredPictureControlList();
            Task task = Task.Factory.StartNew(() => {
                if (list != null){
                    List<PictureControlParameters> l = new List<PictureControlParameters>();
                    foreach (MANAGED_PCU_PARAMETERS i in list){
                        PictureControlParameters p = new PictureControlParameters();
                        vm.GetPicCon(i, p);
                        l.Add(p);
                    }
                    vm.Properties.PictureControlList = l;
                    // Version 0 resets the product to the first selectable product before the
                    // current-ID check runs.
                    if (vm.Properties.CurrentPicConVersion == 0){
                        vm.Properties.CurrentProduct = vm.Properties.UserProductListForSelect[0];
                    }
                    if (list.Count != 0){
                        List<PictureControlParameters> lp = l.Where(p => p.PicconID == vm.Properties.CurrentPictureControlID && vm.Properties.CurrentPicConVersion == p.ModifiedPictureControlVersion).ToList();
                        if (lp.Count == 0){
                            vm.Properties.CurrentPictureControlID = l[0].PicconID;
                        }
                    }
                }
            }, CancellationToken.None, TaskCreationOptions.None, guiThreadTaskScheduler);
            task.Wait();
        }

        /// <summary>
        /// Saves the current picture control and, on success, creates a 160-pixel thumbnail from
        /// the current image. On failure it shows a message from this worker thread. The list is
        /// refreshed either way, and SetPicconID is queued so the engine reloads the current entry.
        /// </summary>
        public void Save(){
            PCURESULT result = m_rome.Save();
            if (result == PCURESULT.PCU_SUCCESS){
                result = m_rome.CreateThumbnail(vm.Properties.CurrentPictureControlID, vm.Properties.ImageFilePath, 160);
            }else{
                MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_UNKNOWN"));
            }
            GetStoredPictureControlList();
            AddTask(JobType.SetPicconID);
        }

        /// <summary>
        /// Saves the current settings under a new ID for the current version. The thumbnail, name
        /// and comment are then applied to it, and the list is refreshed before the new ID becomes
        /// current, so the ID already exists in PictureControlList when selected. The selection is
        /// narrowed to just the new entry.
        /// </summary>
        public void SaveAsNew(String name, String comment){
            int result_id = 0;
            PCURESULT result = m_rome.SaveAsNew(vm.Properties.CurrentPicConVersion, out result_id);
            if(result == PCURESULT.PCU_SUCCESS){
                m_rome.CreateThumbnail(result_id, vm.Properties.ImageFilePath, 160);
                m_rome.SetName(name);
                m_rome.SetComment(comment);
                GetStoredPictureControlList();
                vm.Properties.CurrentPictureControlID = result_id;

                List<Int32> l = new List<int>();
                l.Add(result_id);
                vm.Properties.SelectedPictureControlIDList = l;
            } else {
                MessageBox.Show(App.GetLang().GetLocalizedString("IDS_PCU_ERROR_UNKNOWN"));
            }
        }

        public void Delete(){
            // Deletes every selected ID, then refreshes the list once. The current entry's unsaved
            // edits go with it, so the list's new selection offers none for saving.
            foreach (int id in vm.Properties.SelectedPictureControlIDList)
            {
                if (m_rome.DeletePiccon(id) == PCURESULT.PCU_SUCCESS && id == vm.Properties.PictureControlParameters.PicconID)
                {
                    vm.Properties.PictureControlParameters.IsModified = false;
                }
            }
            GetStoredPictureControlList();
        }

        /// <summary>
        /// Imports one picture control file and selects the newest matching entry. Only a load
        /// failure shows a message; other failure codes return silently.
        /// </summary>
        public void ImportFile(String path){
            PCURESULT result = m_rome.ImportPicconFile(path);
            if (result == PCURESULT.PCU_RETURN_ERR_FILELOADFAILED){
                PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_ERROR_PCLIST_FILELOADFAILED", "IDS_PCU_ERROR");
            }
            if (result == PCURESULT.PCU_RETURN_SUCCESS){
                GetStoredPictureControlList();
                // The highest CreatedNumber marks the entry just imported.
                int newLast = vm.Properties.PictureControlList.Select(p => p.CreatedNumber).Max();
                // Keeps entries of the current version that are selectable. D2X-named bases are
                // dropped while D2X mode is hidden in the preferences, except under version 2. If
                // nothing passes, the current selection is kept.
                List<int> idlist = vm.Properties.PictureControlList.Where(p => p.CreatedNumber == newLast && p.ModifiedPictureControlVersion == vm.Properties.CurrentPicConVersion && p.IsSelectable && (!(p.BasePicconName.StartsWith("D2X") && (!vm.Properties.Preferences.IsD2XModeVisible)) || vm.Properties.CurrentPicConVersion == 2)).Select(p => p.PicconID).ToList();
                if (idlist.Count != 0){
                    vm.Properties.CurrentPictureControlID = idlist.First();
                }
            }
        }

        /// <summary>
        /// Imports each path, counts successes, and collects load failures and invalid-data paths
        /// for two summary dialogs, with one path per line. The other failure codes are neither
        /// counted nor reported. After any success, the newly imported entries become the
        /// selection.
        /// </summary>
        public void ImportFiles(List<String> pathList){
            int success = 0;
            List<String> failurePathList = new List<String>();
            List<String> invalidVersionPathList = new List<String>();
            foreach (String path in pathList){
                PCURESULT result = m_rome.ImportPicconFile(path);
                success += (result == PCURESULT.PCU_RETURN_SUCCESS) ? 1 : 0;
                if (result == PCURESULT.PCU_RETURN_ERR_FILELOADFAILED){
                    failurePathList.Add(path);
                }else if (result == PCURESULT.PCU_RETURN_INVALID_DATA){
                    invalidVersionPathList.Add(path);
                }
            }
            if (success > 0){
                GetStoredPictureControlList();
                // Distinct IDs, newest first. The first success entries are taken as the files
                // just imported; for example, 3 paths with 2 successes select from idlist[0] and
                // idlist[1].
                List<int> idlist = vm.Properties.PictureControlList.OrderByDescending(p => p.CreatedNumber).Select(p => p.PicconID).Distinct().ToList() ;
                List<int> currentIdList = new List<int>();
                for (int i = 0; i < success; i++){
                    List<PictureControlParameters> result = vm.Properties.PictureControlList.Where(p => p.PicconID == idlist[i] && p.ModifiedPictureControlVersion == vm.Properties.CurrentPicConVersion && p.IsSelectable).ToList();
                    if (result.Count == 1){
                        PictureControlParameters pc = result.First();
                        // A D2X-named entry is kept only when the image is in D2X mode, D2X mode
                        // is visible and the version is 1. Any other D2X entry is left out of the
                        // selection.
                        if (!(pc.BasePicconName.StartsWith("D2X") && (!vm.Properties.IsD2XModeCameraImage || !vm.Properties.Preferences.IsD2XModeVisible || vm.Properties.CurrentPicConVersion != 1))){
                            currentIdList.Add(result.First().PicconID);
                        }
                    }
                }
                // One imported entry becomes current. Several make the current ID −1, which
                // GetAdjustmentDefaultValue treats as no single entry. If none pass the filters,
                // the selection is untouched.
                if(currentIdList.Count > 0){
                    vm.Properties.SelectedPictureControlIDList = currentIdList;
                    if (currentIdList.Count == 1){
                        vm.Properties.CurrentPictureControlID = currentIdList.First();
                    }else{
                        vm.Properties.CurrentPictureControlID = -1;
                    }
                }
            }
            if (failurePathList.Count > 0){
                PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_ERROR_PCLIST_FILESLOADFAILED", "IDS_PCU_APP_NAME", String.Join("\n", failurePathList.ToArray()));
            }
            if (invalidVersionPathList.Count > 0){
                PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_ERROR_OPC_NOTFOUND", "IDS_PCU_APP_NAME", String.Join("\n", invalidVersionPathList.ToArray()));
            }
        }

        public void SetName(){
            m_rome.SetName(vm.Properties.PictureControlParameters.Name);
        }
        /// <summary>
        /// A null comment is sent as an empty string.
        /// </summary>
        public void SetComment(){
            m_rome.SetComment(vm.Properties.PictureControlParameters.Comment == null ? "" : vm.Properties.PictureControlParameters.Comment);
        }

        /// <summary>
        /// Pushes one edited value from the view model to the engine and refreshes the UI to match.
        /// Slider-style values such as sharpening, clarity, contrast, brightness, saturation, hue,
        /// toning saturation and gamma level refresh only the dirty flag. Switches, resets and file
        /// loads reload every parameter through GetPicconParameters. Unless isUpdate is cleared,
        /// every path ends by queueing a preview render, including cases that changed nothing.
        /// </summary>
        public void SetCurrentPicconParameter(JobType type){
            Boolean dirty = false, isUpdate = true;
            switch (type)
            {
                // A nonzero quick adjust is zeroed in the view model first, and the job is queued
                // again. The ID change happens on that later pass, and this pass returns before
                // any preview is queued.
                case JobType.SetPicconID:
                    if (vm.Properties.PictureControlParameters.QuickAdjust.CurrentValue != 0){
                        vm.Properties.PictureControlParameters.QuickAdjust.CurrentValue = 0;
                        AddTask(JobType.SetPicconID);
                        return;
                    }
                    PCURESULT resultID = m_rome.SetPictureControl(vm.Properties.CurrentPictureControlID);
                    m_rome.SetPicconVersion(vm.Properties.CurrentPicConVersion);
                    // An engine failure queues SetPicconID again for a later pass. This pass still
                    // reads the parameters and queues a preview.
                    if (resultID != PCURESULT.PCU_SUCCESS){
                        AddTask(JobType.SetPicconID);
                    }
                    
                    // −1 clears the selected curve anchor, so no anchor from the previous picture
                    // control stays active.
                    vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex = -1;
                    GetPicconParameters();
                    
                    break;
                case JobType.SetPicconVersion:
                    
                    // The dirty flag is read before the version switch, because the switch can
                    // change the engine state it reflects.
                    int prevVersion = vm.Properties.CurrentPicConVersion;
                    m_rome.GetIsCurrentPicconDirty(ref dirty);
                    
                    PCURESULT result_ver = m_rome.SetPicconVersion(vm.Properties.CurrentPicConVersion);
                    
                    // Only when the current entry is dirty, the engine returns result code 1 and
                    // the stored version is 1 does the user get asked. Any answer but Yes restores
                    // the previous product on the UI thread, without waiting.
                    if(dirty && result_ver == (PCURESULT)1 && prevVersion == 1){
                        if(PCUHelper.ShowMessageBoxOnMainThread(MessageBoxCheckType.ChangeVersion) != (int)MessageBoxResult.Yes) {
                            Task.Factory.StartNew(() => {
                                vm.Properties.CurrentProduct = vm.Properties.PreviousProduct;
                            }, CancellationToken.None, TaskCreationOptions.None, guiThreadTaskScheduler);
                        }
                        
                    }
                    
                    GetPicconParameters();
                    AddTask(JobType.GetPreviewAdjustmentParameters);
                    break;
                // Same quick-adjust rule as SetPicconID: the reset runs on the re-queued pass.
                // Unlike SetPicconID, this pass still reloads parameters and queues a preview.
                case JobType.ResetAllParameters:
                    if (vm.Properties.PictureControlParameters.QuickAdjust.CurrentValue != 0){
                        vm.Properties.PictureControlParameters.QuickAdjust.CurrentValue = 0;
                        AddTask(JobType.ResetAllParameters);
                    }else{
                        m_rome.ResetAllParameters();
                    }
                    
                    GetPicconParameters();
                    break;
                case JobType.SetQuickAdjust:
                    m_rome.SetQuickAdjust(vm.Properties.PictureControlParameters.QuickAdjust.CurrentValue);
                    GetPicconParameters();
                    
                    break;
                // Slider moves only refresh IsModified, which keeps each step cheap while a value
                // is being dragged.
                case JobType.SetSharpening:
                    m_rome.SetSharpening(vm.Properties.PictureControlParameters.Sharpening.CurrentValue);
                    m_rome.GetIsCurrentPicconDirty(ref dirty);
                    vm.Properties.PictureControlParameters.IsModified = dirty;
                    break;
                // Toggling auto reloads all parameters, so the UI shows the values the engine
                // holds after the switch.
                case JobType.SetSharpeningAuto:
                    m_rome.SetSharpeningAuto(vm.Properties.PictureControlParameters.Sharpening.IsAuto);
                    GetPicconParameters();
                    break;
                case JobType.SetClarity:
                    m_rome.SetClarity(vm.Properties.PictureControlParameters.Clarity.CurrentValue);
                    m_rome.GetIsCurrentPicconDirty(ref dirty);
                    vm.Properties.PictureControlParameters.IsModified = dirty;
                    break;
                case JobType.SetClarityAuto:
                    m_rome.SetClarityAuto(vm.Properties.PictureControlParameters.Clarity.IsAuto);
                    GetPicconParameters();
                    break;
                case JobType.SetContrast:
                    m_rome.SetContrast(vm.Properties.PictureControlParameters.Contrast.CurrentValue);
                    m_rome.GetIsCurrentPicconDirty(ref dirty);
                    vm.Properties.PictureControlParameters.IsModified = dirty;
                    break;
                case JobType.SetContrastAuto:
                    m_rome.SetContrastAuto(vm.Properties.PictureControlParameters.Contrast.IsAuto);
                    GetPicconParameters();
                    break;
                case JobType.SetBrightness:
                    m_rome.SetBrightness(vm.Properties.PictureControlParameters.Brightness.CurrentValue);
                    m_rome.GetIsCurrentPicconDirty(ref dirty);
                    vm.Properties.PictureControlParameters.IsModified = dirty;
                    break;
                case JobType.SetSaturation:
                    m_rome.SetSaturation(vm.Properties.PictureControlParameters.Saturation.CurrentValue);
                    m_rome.GetIsCurrentPicconDirty(ref dirty);
                    vm.Properties.PictureControlParameters.IsModified = dirty;
                    break;
                case JobType.SetSaturationAuto:
                    m_rome.SetSaturationAuto(vm.Properties.PictureControlParameters.Saturation.IsAuto);
                    GetPicconParameters();
                    break;
                case JobType.SetHue:
                    m_rome.SetHue(vm.Properties.PictureControlParameters.Hue.CurrentValue);
                    m_rome.GetIsCurrentPicconDirty(ref dirty);
                    vm.Properties.PictureControlParameters.IsModified = dirty;
                    break;
                case JobType.SetFilter:
                    m_rome.SetFilterType(vm.Properties.PictureControlParameters.FilterType);
                    GetPicconParameters();
                    break;
                case JobType.SetToning:
                    m_rome.SetToning(vm.Properties.PictureControlParameters.Toning);
                    GetPicconParameters();
                    break;
                case JobType.SetToningSaturation:
                    m_rome.SetToningSaturation(vm.Properties.PictureControlParameters.ToningSaturation.CurrentValue);
                    m_rome.GetIsCurrentPicconDirty(ref dirty);
                    vm.Properties.PictureControlParameters.IsModified = dirty;
                    break;
                case JobType.SetCustomCurveEnable:
                    m_rome.SetLUTEnabled(vm.Properties.PictureControlParameters.UsingCustomCurve);
                    GetPicconParameters();
                    break;
                case JobType.UpdateCustomCurveViewPoint:
                    // Shares PCUViewModel.ThreadLock with the view model side, so anchors cannot
                    // change while requests are drained and applied.
                    lock(PCUViewModel.ThreadLock){
                        List<PCUPoint> prev = vm.Properties.PictureControlParameters.LUTData.AnchorPointList.ToList();
                        // All pending requests are taken at once and applied in order. Together
                        // with the duplicate skip in WorkerMethod, a burst of drags costs one job.
                        List<AnchorPointChangeRequest> AnchorPointChangeRequestList = vm.Properties.AnchorPointChangeRequestMgr.PopAllAnchorPointChangeRequest();
                        foreach (AnchorPointChangeRequest anchorPointRequest in AnchorPointChangeRequestList){
                            int modifiedPoint = -1;
                            switch (anchorPointRequest.RequestType){
                                case AnchorPointChangeRequest.Type.Add:
                                    m_rome.AddLUTViewPointValues(anchorPointRequest.NewPoint.X, anchorPointRequest.NewPoint.Y, ref modifiedPoint);
                                    break;
                                case AnchorPointChangeRequest.Type.Delete:
                                    m_rome.DeleteLUTViewPointValues(anchorPointRequest.TargetPoint.X, anchorPointRequest.TargetPoint.Y);
                                    break;
                                case AnchorPointChangeRequest.Type.Modify:
                                    m_rome.ModifyLUTViewPointValues(anchorPointRequest.TargetPoint.X, anchorPointRequest.TargetPoint.Y, anchorPointRequest.NewPoint.X, anchorPointRequest.NewPoint.Y, ref modifiedPoint);
                                    // When a modify reports no index, the previously active anchor
                                    // stays active.
                                    if (modifiedPoint == -1){
                                        modifiedPoint = vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex;
                                    }
                                    break;
                            }
                            // Updated after every request, so the last request decides the active
                            // anchor. A delete leaves −1, which clears it.
                            vm.Properties.PictureControlParameters.LUTData.ActiveAnchorIndex = modifiedPoint;
                        }

                        // The LUT is read back from the engine only when the view model's anchor
                        // count matches the snapshot taken before the requests. The false argument
                        // is passed on to vm.GetLUTParameters.
                        if(prev.Count == vm.Properties.PictureControlParameters.LUTData.AnchorPointList.Count){
                            MANAGED_LUT_PARAMETERS currentLUTParam = m_rome.GetLUTParameters();
                            vm.GetLUTParameters(currentLUTParam, vm.Properties.PictureControlParameters.LUTData, false);
                        }
                        m_rome.GetIsCurrentPicconDirty(ref dirty);
                        vm.Properties.PictureControlParameters.IsModified = dirty;

                        
                        // While the curve is being dragged, no preview render is queued; one is
                        // queued on a later pass once editing ends.
                        if (vm.Properties.IsEditingCustomCurve){
                            isUpdate = false;
                        }
                    }
                    
                    break;
                case JobType.SetCustomCurveBlackLevel:
                    m_rome.SetLUTBlackOutLevel(vm.Properties.PictureControlParameters.LUTData.BlackOutLevel);
                    m_rome.SetLUTBlackLevel(vm.Properties.PictureControlParameters.LUTData.BlackInLevel);
                    GetPicconParameters();
                    break;
                case JobType.SetCustomCurveWhiteLevel:
                    m_rome.SetLUTWhiteOutLevel(vm.Properties.PictureControlParameters.LUTData.WhiteOutLevel);
                    m_rome.SetLUTWhiteLevel(vm.Properties.PictureControlParameters.LUTData.WhiteInLevel);
                    GetPicconParameters();
                    break;
                case JobType.SetCustomCurveAutoContrast:
                    m_rome.SetLUTContrastAuto(false);
                    GetPicconParameters();
                    break;
                // Gamma level is treated like a slider: only the LUT and the dirty flag are
                // refreshed, not every parameter.
                case JobType.SetGammaLevel:
                    m_rome.SetLUTGammaLevel(vm.Properties.PictureControlParameters.LUTData.GammaLevel);
                    MANAGED_LUT_PARAMETERS LUTParam = m_rome.GetLUTParameters();
                    vm.GetLUTParameters(LUTParam, vm.Properties.PictureControlParameters.LUTData, false);
                    m_rome.GetIsCurrentPicconDirty(ref dirty);
                    
                    vm.Properties.PictureControlParameters.IsModified = dirty;
                    
                    break;
                case JobType.SetGamma:
                    m_rome.SetLUTGamma(vm.Properties.PictureControlParameters.LUTData.Gamma);
                    GetPicconParameters();
                    break;
                case JobType.ResetCustomCurve:
                    m_rome.ResetLUT();
                    GetPicconParameters();
                    break;
                // A null path does nothing but still queues a preview. The messages are checked
                // separately, so one import can show more than one. The path is cleared
                // afterwards, so a repeated job does not import the same file again.
                case JobType.LoadCurveFile:
                    if (vm.Properties.LoadingCustomCurveFilePath != null){
                        int numOfAnchorPoints = 0;
                        PCURESULT result = m_rome.ImportLUTFile(vm.Properties.LoadingCustomCurveFilePath, ref numOfAnchorPoints);

                        if (result == PCURESULT.PCU_RETURN_ERR_RGBTONECURVE_ANCHORPOINT){
                            PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_ERROR_TONECURVE_RGB_ANCHORPOINT", "IDS_PCU_CONFIRM");
                        }
                        // 20 is passed to the message together with the actual count.
                        if (numOfAnchorPoints > 20){
                            PCUHelper.ShowMessageBoxOnMainThread(MessageBoxCheckType.TooManyAnchorPoints, numOfAnchorPoints, 20);
                        }
                        if (result == PCURESULT.PCU_RETURN_ERR_FILELOADFAILED){
                            PCUHelper.ShowMessageBoxOnMainThread("IDS_PCU_ERROR_TONECURVE_FILELOADFAILED", "IDS_PCU_ERROR");
                        }
                        vm.Properties.LoadingCustomCurveFilePath = null;
                        GetPicconParameters();
                    }
                    break;
                // Pushes every preview adjustment at once with white balance and ADL enabled, then
                // reloads the adjustment values and the picture control parameters.
                case JobType.SetAllPreviewAdjustmentParameters:
                    m_rome.SetAdjustmentExposure(vm.Properties.PreviewAdjustment.Exposure.CurrentValue);
                    m_rome.SetAdjustmentEnableWhiteBalance(true);
                    m_rome.SetAdjustmentEnableADL(true);
                    m_rome.SetAdjustmentWhiteBalanceType(vm.Properties.PreviewAdjustment.WhiteBalance);
                    m_rome.SetAdjustmentWhiteBalanceTemperature(Convert.ToInt32(vm.Properties.PreviewAdjustment.WhiteBalance_Temperature.CurrentValue));
                    m_rome.SetAdjustmentWhiteBalanceTint(vm.Properties.PreviewAdjustment.WhiteBalance_Tint.CurrentValue);
                    m_rome.SetAdjustmentADL(vm.Properties.PreviewAdjustment.ActiveDLighting);
                    GetPreviewAdjustmentParameters();
                    GetPicconParameters();
                    break;
                // Delegated to PreferenceManager, which works on the view model. A preview render
                // is still queued afterwards.
                case JobType.LoadSavedPreviewAdjustmentParameters:
                    PreferenceManager pref = new PreferenceManager();
                    pref.LoadPreviewAdjustment(vm);
                    break;
                // Exposure, temperature and tint only set the engine value; unlike white balance
                // type and ADL, they do not read the adjustments back.
                case JobType.SetExposure:
                    m_rome.SetAdjustmentExposure(vm.Properties.PreviewAdjustment.Exposure.CurrentValue);
                    break;
                case JobType.SetWhiteBalance:
                    m_rome.SetAdjustmentEnableWhiteBalance(true);
                    m_rome.SetAdjustmentWhiteBalanceType(vm.Properties.PreviewAdjustment.WhiteBalance);
                    GetPreviewAdjustmentParameters();
                    break;
                case JobType.SetWhiteBalance_Temperature:
                    m_rome.SetAdjustmentEnableWhiteBalance(true);
                    m_rome.SetAdjustmentWhiteBalanceTemperature(Convert.ToInt32(vm.Properties.PreviewAdjustment.WhiteBalance_Temperature.CurrentValue));
                    break;
                case JobType.SetWhiteBalance_Tint:
                    m_rome.SetAdjustmentEnableWhiteBalance(true);
                    m_rome.SetAdjustmentWhiteBalanceTint(vm.Properties.PreviewAdjustment.WhiteBalance_Tint.CurrentValue);
                    break;
                case JobType.SetActiveDLighting:
                    m_rome.SetAdjustmentEnableADL(true);
                    m_rome.SetAdjustmentADL(vm.Properties.PreviewAdjustment.ActiveDLighting);
                    GetPreviewAdjustmentParameters();
                    GetPicconParameters();
                    break;
                // Sets the curve's black or white input level from the gray of the sampled pixel.
                // Each channel is shifted right by 8 and clamped to 0..255, then averaged and
                // scaled to 0..1. For example, red 65535, green 32768 and blue 0 give 255, 128 and
                // 0, so d = 383 / 3 / 255 ≈ 0.50. The black point maps d to output 0 and the white
                // point maps it to output 1. Without pixel data, only the preview is queued.
                case JobType.ToneCurvePicker:
                    if (vm.Properties.PixelData != null){
                        MANAGED_PIXEL_DATA pix = vm.Properties.PixelData;
                        int r = Math.Max(0, Math.Min(255, pix.red >> 8)), g = Math.Max(0, Math.Min(255, pix.green >> 8)), b = Math.Max(0, Math.Min(255, pix.blue >> 8));
                        double d = Convert.ToDouble(r + g + b) / 3.0 / 255.0;
                        if (vm.Properties.PickerStatus == PCUViewModel_Properties.PickerMode.BlackPoint){
                            m_rome.SetLUTBlackLevel(d);
                            m_rome.SetLUTBlackOutLevel(0);
                        } else if (vm.Properties.PickerStatus == PCUViewModel_Properties.PickerMode.WhitePoint){
                            m_rome.SetLUTWhiteLevel(d);
                            m_rome.SetLUTWhiteOutLevel(1);
                        }
                        GetPicconParameters();
                    }
                    break;
                default:
                    break;
            }
            // False only after an UpdateCustomCurveViewPoint pass during curve editing.
            if (isUpdate){
                AddTask(JobType.GetPreviewBitmap);
            }
        }


        /// <summary>
        /// Returns the first point whose X equals val.X exactly, or null when none does or the list
        /// is empty.
        /// </summary>
        public PCUPoint GetPointAtX(PCUPoint val, List<PCUPoint> array){
            PCUPoint result = null;
            foreach (PCUPoint p in array){
                if (p.X == val.X){
                    result = p;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the preview adjustment values from the engine and applies them on the UI thread
        /// when they are valid. Unlike GetPicconParameters, it does not wait, so the view model may
        /// update after the caller has moved on.
        /// </summary>
        public void GetPreviewAdjustmentParameters()
        {
            MANGAGE_ADJUSTMENT_PREVIEW_DATA value = m_rome.GetAdjustmentPreview();

            Task task = Task.Factory.StartNew(() =>
            {
                if (value.isValidParameters)
                {
                    vm.GetPreviewAdjustmentParameters(value, vm.Properties.PreviewAdjustment);
                }
            }, CancellationToken.None, TaskCreationOptions.None, guiThreadTaskScheduler);


        }

        /// <summary>
        /// Runs CallIfas on a separate pool task, so the worker goes on to the next job without
        /// waiting for it.
        /// </summary>
        public void ActivateApplication()
        {
            Task.Factory.StartNew(() => {
                m_rome.CallIfas();
            });
        }
    }


}
