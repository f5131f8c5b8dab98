using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Runtime.Versioning;

namespace pcu
{
   /// <summary>
   /// Wraps one native frame and two native progress counters held as raw pointers. Every setter
   /// passes its argument unchanged to the native call for that frame and casts the native integer
   /// result to PCURESULT. No range checks happen here, so any limits on a value are enforced
   /// natively.
   /// </summary>
   public class CdotNetRomeControl:IDisposable
   {
       /// <summary>
       /// Loading and rendering progress cells in native memory. This object owns them and frees
       /// them only when disposed with true.
       /// </summary>
       private unsafe int* m_ProgressLoading;
       private unsafe int* m_ProgressRendering;
       private unsafe CPCRomeFrame* romeFrame;

       /// <summary>
       /// Returns a separate new instance and leaves this one untouched. The new object does not
       /// share this one's frame or progress cells.
       /// </summary>
       public CdotNetRomeControl CreateInstance()
       {
           CdotNetRomeControl cdotNetRomeControl = new CdotNetRomeControl();
           return cdotNetRomeControl;
       }

       /// <summary>
       /// Writes zero through both progress pointers, so both cells must still be allocated. Always
       /// reports success.
       /// </summary>
       public unsafe PCURESULT ClearProgress()
       {
           *(int*)m_ProgressLoading = 0;
           *(int*)m_ProgressRendering = 0;
           return PCURESULT.PCU_SUCCESS;
       }


       /// <summary>
       /// Copies both counters into the caller's variables as they are at the moment of the call.
       /// Always reports success; no native status is checked.
       /// </summary>
       public unsafe PCURESULT GetProgress(ref int loadingProgress, ref int renderingProgress)
       {
           loadingProgress = *(int*)m_ProgressLoading;
           renderingProgress = *(int*)m_ProgressRendering;
           return PCURESULT.PCU_SUCCESS;
       }

       public unsafe PCURESULT SetPicconVersion(int val)
       {
           return (PCURESULT)NativeMethods.SetPicconVersion(romeFrame, val);
       }

       public unsafe PCURESULT SetDisplayOrder(int picconID, int order)
       {
           return (PCURESULT)NativeMethods.SetDisplayOrder(romeFrame, picconID, order);
       }

       public unsafe PCURESULT SetPictureControl(int val)
       {
           return (PCURESULT)NativeMethods.SetPictureControl(romeFrame, val);
       }

       public unsafe PCURESULT ResetAllParameters()
       {
           return (PCURESULT)NativeMethods.ResetAllParameters(romeFrame);
       }

       public unsafe PCURESULT SetPCEnable([MarshalAs(UnmanagedType.U1)] bool A_0)
       {
           return (PCURESULT)NativeMethods.SetPCEnable(romeFrame, A_0);
       }

       public unsafe PCURESULT SetPictureControlProcess(int val)
       {
           return (PCURESULT)NativeMethods.SetPictureControlProcess(romeFrame, val);
       }

       public unsafe PCURESULT SetQuickAdjust(double val)
       {
           return (PCURESULT)NativeMethods.SetQuickAdjust(romeFrame, val);
       }

       public unsafe PCURESULT SetSharpening(double val)
       {
           return (PCURESULT)NativeMethods.SetSharpening(romeFrame, val);
       }

       public unsafe PCURESULT SetSharpeningAuto([MarshalAs(UnmanagedType.U1)] bool val)
       {
           return (PCURESULT)NativeMethods.SetSharpeningAuto(romeFrame, val);
       }

       public unsafe PCURESULT SetClarity(double val)
       {
           return (PCURESULT)NativeMethods.SetClarity(romeFrame, val);
       }

       public unsafe PCURESULT SetClarityAuto([MarshalAs(UnmanagedType.U1)] bool val)
       {
           return (PCURESULT)NativeMethods.SetClarityAuto(romeFrame, val);
       }

       public unsafe PCURESULT SetContrast(double val)
       {
           return (PCURESULT)NativeMethods.SetContrast(romeFrame, val);
       }

       public unsafe PCURESULT SetContrastAuto([MarshalAs(UnmanagedType.U1)] bool val)
       {
           return (PCURESULT)NativeMethods.SetContrastAuto(romeFrame, val);
       }

       public unsafe PCURESULT SetBrightness(double val)
       {
           return (PCURESULT)NativeMethods.SetBrightness(romeFrame, val);
       }

       public unsafe PCURESULT SetSaturation(double val)
       {
           return (PCURESULT)NativeMethods.SetSaturation(romeFrame, val);
       }

       public unsafe PCURESULT SetSaturationAuto([MarshalAs(UnmanagedType.U1)] bool val)
       {
           return (PCURESULT)NativeMethods.SetSaturationAuto(romeFrame, val);
       }

       public unsafe PCURESULT SetHue(double val)
       {
           return (PCURESULT)NativeMethods.SetHue(romeFrame, val);
       }

       public unsafe PCURESULT SetFilterType(int A_0)
       {
           return (PCURESULT)NativeMethods.SetFilterType(romeFrame, A_0);
       }

       public unsafe PCURESULT SetToning(int A_0)
       {
           return (PCURESULT)NativeMethods.SetToning(romeFrame, A_0);
       }

       public unsafe PCURESULT SetToningSaturation(double A_0)
       {
           return (PCURESULT)NativeMethods.SetToningSaturation(romeFrame, A_0);
       }

       public unsafe PCURESULT ResetLUT()
       {
           return (PCURESULT)NativeMethods.ResetLUT(romeFrame);
       }

       public unsafe PCURESULT SetLUTEnabled([MarshalAs(UnmanagedType.U1)] bool A_0)
       {
           return (PCURESULT)NativeMethods.SetLUTEnabled(romeFrame, A_0);
       }

       public unsafe PCURESULT SetLUTContrastAuto([MarshalAs(UnmanagedType.U1)] bool A_0)
       {
           return (PCURESULT)NativeMethods.SetLUTContrastAuto(romeFrame, A_0);
       }

       /// <summary>
       /// The fourth native argument is fixed to false here, so callers cannot choose it.
       /// </summary>
       public unsafe PCURESULT DeleteLUTViewPointValues(double x, double y)
       {
           return (PCURESULT)NativeMethods.DeleteLUTViewPointValues(romeFrame, x, y, false);
       }

       public unsafe PCURESULT SetLUTBlackLevel(double val)
       {
           return (PCURESULT)NativeMethods.SetLUTBlackLevel(romeFrame, val);
       }

       public unsafe PCURESULT SetLUTBlackOutLevel(double val)
       {
           return (PCURESULT)NativeMethods.SetLUTBlackOutLevel(romeFrame, val);
       }

       public unsafe PCURESULT SetLUTWhiteLevel(double val)
       {
           return (PCURESULT)NativeMethods.SetLUTWhiteLevel(romeFrame, val);
       }

       public unsafe PCURESULT SetLUTWhiteOutLevel(double val)
       {
           return (PCURESULT)NativeMethods.SetLUTWhiteOutLevel(romeFrame, val);
       }

       public unsafe PCURESULT SetLUTGammaLevel(double val)
       {
           return (PCURESULT)NativeMethods.SetLUTGammaLevel(romeFrame, val);
       }

       public unsafe PCURESULT SetLUTGamma(double val)
       {
           return (PCURESULT)NativeMethods.SetLUTGamma(romeFrame, val);
       }

       /// <summary>
       /// Whether the save worked is known only from the returned PCURESULT. Nothing is thrown
       /// here.
       /// </summary>
       public unsafe PCURESULT Save()
       {
           return (PCURESULT)NativeMethods.Save(romeFrame);
       }

       public unsafe PCURESULT DeletePiccon(int PicconID)
       {
           return (PCURESULT)NativeMethods.DeletePiccon(romeFrame, PicconID);
       }

       public unsafe PCURESULT SetAdjustmentEnableExposure([MarshalAs(UnmanagedType.U1)] bool val)
       {
           return (PCURESULT)NativeMethods.SetAdjustmentEnableExposure(romeFrame, val);
       }

       public unsafe PCURESULT SetAdjustmentExposure(double val)
       {
           return (PCURESULT)NativeMethods.SetAdjustmentExposure(romeFrame, val);
       }

       public unsafe PCURESULT SetAdjustmentEnableWhiteBalance([MarshalAs(UnmanagedType.U1)] bool val)
       {
           return (PCURESULT)NativeMethods.SetAdjustmentEnableWhiteBalance(romeFrame, val);
       }

       public unsafe PCURESULT SetAdjustmentWhiteBalanceType(int val)
       {
           return (PCURESULT)NativeMethods.SetAdjustmentWhiteBalanceType(romeFrame, val);
       }

       public unsafe PCURESULT SetAdjustmentWhiteBalanceTemperature(int val)
       {
           return (PCURESULT)NativeMethods.SetAdjustmentWhiteBalanceTemperature(romeFrame, val);
       }

       public unsafe PCURESULT SetAdjustmentWhiteBalanceTint(double val)
       {
           return (PCURESULT)NativeMethods.SetAdjustmentWhiteBalanceTint(romeFrame, val);
       }

       public unsafe PCURESULT SetAdjustmentEnableADL([MarshalAs(UnmanagedType.U1)] bool val)
       {
           return (PCURESULT)NativeMethods.SetAdjustmentEnableADL(romeFrame, val);
       }

       public unsafe PCURESULT SetAdjustmentADL(int val)
       {
           return (PCURESULT)NativeMethods.SetAdjustmentADL(romeFrame, val);
       }

       public unsafe PCURESULT SetAdjustmentEnableRotation([MarshalAs(UnmanagedType.U1)] bool val)
       {
           return (PCURESULT)NativeMethods.SetAdjustmentEnableRotation(romeFrame, val);
       }

       public unsafe PCURESULT SetAdjustmentRotation(int val)
       {
           return (PCURESULT)NativeMethods.SetAdjustmentRotation(romeFrame, val);
       }

       public unsafe PCURESULT CallIfas()
       {
           return (PCURESULT)NativeMethods.CallIfas(romeFrame);
       }

       // The members below are the engine API that the application calls. Their bodies are
       // written by the engine work (store, tone curve, image, files).
       public CdotNetRomeControl() { throw new NotImplementedException(); }
       ~CdotNetRomeControl() { Dispose(false); }
       public PCURESULT GetPreviewBitmapSize(double ratio, ref int width, ref int height) { throw new NotImplementedException(); }
       public System.Drawing.Bitmap GetPreviewBitmap(double ratio, int left, int top, int width, int height) { throw new NotImplementedException(); }
       public System.Drawing.Bitmap GetPreviewBitmap(double ratio, int left, int top, int width, int height, int id) { throw new NotImplementedException(); }
       public PCURESULT CanLoadImageFile(string path) { throw new NotImplementedException(); }
       public PCURESULT LoadImageFile(string path, ref bool isEdited, ref bool isADLApplied, ref bool isSidecarFilePresent) { throw new NotImplementedException(); }
       public PCURESULT GetIsD2XModeCameraImage(ref bool isD2X) { throw new NotImplementedException(); }
       public PCURESULT SetMonitorColorProfilePath(string iccPath) { throw new NotImplementedException(); }
       public MANAGED_HISTOGRAM_DATA GetHistogramData() { throw new NotImplementedException(); }
       public PCURESULT GetPixelData(int x, int y, out MANAGED_PIXEL_DATA pix) { throw new NotImplementedException(); }
       public MANGAGE_ADJUSTMENT_PREVIEW_DATA GetAdjustmentPreview() { throw new NotImplementedException(); }
       public MANAGED_PCU_PARAMETERS GetPicconParameters() { throw new NotImplementedException(); }
       public PCURESULT GetIsCurrentPicconDirty(ref bool dirty) { throw new NotImplementedException(); }
       public System.Collections.Generic.List<MANAGED_PCU_PARAMETERS> GetStoredPictureControlList() { throw new NotImplementedException(); }
       public PCURESULT CreateThumbnail(int id, string imagePath, int size) { throw new NotImplementedException(); }
       public PCURESULT SaveAsNew(int version, out int newId) { throw new NotImplementedException(); }
       public PCURESULT SetName(string name) { throw new NotImplementedException(); }
       public PCURESULT SetComment(string comment) { throw new NotImplementedException(); }
       public PCURESULT ImportPicconFile(string path) { throw new NotImplementedException(); }
       public PCURESULT ExportPicconFile(int id, int version, string comment, string path) { throw new NotImplementedException(); }
       public PCURESULT GetPicconParametersFromFile(string path, ref MANAGED_PCU_PARAMETERS param) { throw new NotImplementedException(); }
       public MANAGED_LUT_PARAMETERS GetLUTParameters() { throw new NotImplementedException(); }
       public PCURESULT AddLUTViewPointValues(double x, double y, ref int index) { throw new NotImplementedException(); }
       public PCURESULT ModifyLUTViewPointValues(double oldX, double oldY, double newX, double newY, ref int index) { throw new NotImplementedException(); }
       public PCURESULT ImportLUTFile(string path, ref int numOfAnchorPoints) { throw new NotImplementedException(); }
       public PCURESULT ExportLUTFile(string path) { throw new NotImplementedException(); }

       [HandleProcessCorruptedStateExceptions]
       protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
       {
           // Only the frame is released when this is false. The progress cells are freed only on
           // the true path, through mbu.
           if (!A_0)
           {
               mbv();
           }
           else
           {
               mbu();
           }
       }

       public void Dispose()
       {
           // Passing true releases the frame and both progress cells.
           this.Dispose(true);
           // Native memory has already been released above, so this tells the runtime to skip
           // finalization for this object.
           GC.SuppressFinalize((object)this);
       }

       private unsafe void mbu()
       {
           // The frame is torn down first, so the progress cells are still allocated while it
           // shuts down.
           mbv();
           NativeMethods.delete((void*)m_ProgressLoading);
           NativeMethods.delete((void*)m_ProgressRendering);
       }

       private unsafe void mbv()
       {
           // Read once into a local; a null frame means there is nothing to release.
           CPCRomeFrame* _cPCRomeFrame = this.romeFrame;
           if (_cPCRomeFrame != null)
           {
               // The engine teardown has to run before the memory is deleted. Reversing the two
               // calls would make DestroyRomeFrame work on freed memory.
               NativeMethods.DestroyRomeFrame(_cPCRomeFrame);
               NativeMethods.delete((void*)_cPCRomeFrame);
           }
       }
   }

}
