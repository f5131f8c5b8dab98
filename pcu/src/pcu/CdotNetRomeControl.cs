/*
 * Wraps a native picture-adjustment frame for managed callers. The constructor allocates two int
 * progress cells and the frame with Module1's allocator, then constructs the frame with the cells'
 * addresses, so the engine can write loading and rendering progress that GetProgress and
 * ClearProgress read and reset. Most public methods pass their arguments, with the frame pointer,
 * to a Module1 function and cast the int status to PCURESULT. Methods that return picture-control
 * records have the native side fill a _pcuparameters or a list, copy it into managed types through
 * ToManaged, then release the native record. Dispose frees the frame and then the cells and nulls
 * the pointers, while the finalizer frees only the frame.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Runtime.Versioning;
using System.Collections.Generic;
using NativeMethods = Module1;

namespace pcu
{
   /// <summary>
   /// Holds three native allocations. After Dispose every pointer is null: ClearProgress and
   /// GetProgress test for that and report PCU_RETURN_ERR_FAILED, while the forwarding methods pass
   /// the null frame on as it is.
   /// </summary>
   public class CdotNetRomeControl:IDisposable
   {
       /// <summary>
       /// A four-byte native cell whose address ConstructRomeFrame receives. It has to outlive the
       /// frame, which is why ReleaseFrameAndProgress frees the frame before either cell.
       /// </summary>
       private unsafe int* m_ProgressLoading;
       /// <summary>
       /// The rendering counterpart of the loading cell. ReleaseFrameAndProgress nulls both
       /// together, so the null test on the loading pointer alone stands for the pair.
       /// </summary>
       private unsafe int* m_ProgressRendering;
       /// <summary>
       /// Raw native storage of sizeof(CPCRomeFrame) bytes with the frame constructed in it. It is
       /// the first argument of the forwarding calls, and ReleaseFrame sets it to null.
       /// </summary>
       private unsafe CPCRomeFrame* romeFrame;

       /// <summary>
       /// Returns a new, separate control with its own frame and progress cells. The instance it is
       /// called on is not touched, and the caller owns disposing the new one.
       /// </summary>
       public CdotNetRomeControl CreateInstance()
       {
           CdotNetRomeControl cdotNetRomeControl = new CdotNetRomeControl();
           return cdotNetRomeControl;
       }

       /// <summary>
       /// Writes zero through both progress pointers; after Dispose, when the cells are gone, it
       /// reports an error instead.
       /// </summary>
       public unsafe PCURESULT ClearProgress()
       {
           // Only the loading pointer is tested because ReleaseFrameAndProgress clears both
           // pointers in the same statement.
           if (m_ProgressLoading == null)
           {
               return PCURESULT.PCU_RETURN_ERR_FAILED;
           }
           *m_ProgressLoading = 0;
           *m_ProgressRendering = 0;
           return PCURESULT.PCU_SUCCESS;
       }


       /// <summary>
       /// Copies both counters into the caller's variables as they are at the moment of the call.
       /// Reports success; no native status is checked. After Dispose it reports an error.
       /// </summary>
       public unsafe PCURESULT GetProgress(ref int loadingProgress, ref int renderingProgress)
       {
           if (m_ProgressLoading == null)
           {
               return PCURESULT.PCU_RETURN_ERR_FAILED;
           }
           // Two separate reads, so each value is whatever was last stored in its own cell.
           loadingProgress = *m_ProgressLoading;
           renderingProgress = *m_ProgressRendering;
           return PCURESULT.PCU_SUCCESS;
       }

       /// <summary>
       /// Like the setters that follow, this does no range check here and leaves any limit to the
       /// native side; the native status comes back cast to PCURESULT.
       /// </summary>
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

       public unsafe PCURESULT SetPCEnable([MarshalAs(UnmanagedType.U1)] bool val)
       {
           return (PCURESULT)NativeMethods.SetPCEnable(romeFrame, val);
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

       public unsafe PCURESULT SetFilterType(int val)
       {
           return (PCURESULT)NativeMethods.SetFilterType(romeFrame, val);
       }

       public unsafe PCURESULT SetToning(int val)
       {
           return (PCURESULT)NativeMethods.SetToning(romeFrame, val);
       }

       public unsafe PCURESULT SetToningSaturation(double val)
       {
           return (PCURESULT)NativeMethods.SetToningSaturation(romeFrame, val);
       }

       public unsafe PCURESULT ResetLUT()
       {
           return (PCURESULT)NativeMethods.ResetLUT(romeFrame);
       }

       public unsafe PCURESULT SetLUTEnabled([MarshalAs(UnmanagedType.U1)] bool val)
       {
           return (PCURESULT)NativeMethods.SetLUTEnabled(romeFrame, val);
       }

       public unsafe PCURESULT SetLUTContrastAuto([MarshalAs(UnmanagedType.U1)] bool val)
       {
           return (PCURESULT)NativeMethods.SetLUTContrastAuto(romeFrame, val);
       }

       /// <summary>
       /// Always passes false as the last native argument, so callers can't choose that option. The
       /// point is named by its x and y coordinates, not by an index.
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
       /// Only the status is returned; SaveAsNew is the form that also reports an id.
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

       // The members below hand the application's calls on to the frame's native functions and
       // turn the native records they fill into the managed types.
       /// <summary>
       /// The progress cells and the frame come from the native allocator; the engine comes up
       /// with its picture-control store and no image.
       /// </summary>
       public unsafe CdotNetRomeControl()
       {
           // Each cell is 4 bytes, the size of an int, taken from Module1's new, so each goes back
           // through Module1's delete in ReleaseFrameAndProgress.
           m_ProgressLoading = (int*)NativeMethods.@new(4ul);
           m_ProgressRendering = (int*)NativeMethods.@new(4ul);
           *m_ProgressLoading = 0;
           *m_ProgressRendering = 0;
           // The cells are allocated and zeroed first because ConstructRomeFrame receives their
           // addresses along with the raw frame storage it builds the object in.
           romeFrame = (CPCRomeFrame*)NativeMethods.@new((ulong)sizeof(CPCRomeFrame));
           NativeMethods.ConstructRomeFrame(romeFrame, m_ProgressLoading, m_ProgressRendering);
       }
       /// <summary>
       /// Runs only if Dispose was not called, since Dispose suppresses finalization. It takes the
       /// false path, which releases the frame alone.
       /// </summary>
       ~CdotNetRomeControl() { Dispose(false); }
       /// <summary>
       /// fixed pins the caller's width and height so the native call can write the dimensions for
       /// the given ratio straight into them.
       /// </summary>
       public unsafe PCURESULT GetPreviewBitmapSize(double ratio, ref int width, ref int height)
       {
           fixed (int* w = &width, h = &height)
           {
               return (PCURESULT)NativeMethods.GetPreviewBitmapSize(romeFrame, ratio, w, h);
           }
       }
       /// <summary>
       /// Module1 builds and returns the managed Bitmap for this region at the given ratio; the
       /// overload below also passes an id through.
       /// </summary>
       public unsafe System.Drawing.Bitmap GetPreviewBitmap(double ratio, int left, int top, int width, int height)
       {
           return NativeMethods.GetPreviewBitmap(romeFrame, ratio, left, top, width, height);
       }
       public unsafe System.Drawing.Bitmap GetPreviewBitmap(double ratio, int left, int top, int width, int height, int id)
       {
           return NativeMethods.GetPreviewBitmap(romeFrame, ratio, left, top, width, height, id);
       }
       public unsafe PCURESULT CanLoadImageFile(string path)
       {
           return (PCURESULT)NativeMethods.CanLoadImageFile(romeFrame, path);
       }
       /// <summary>
       /// The three flags are pinned and passed by address; whatever the loader stores there is
       /// what the caller sees after return, and the status is the result.
       /// </summary>
       public unsafe PCURESULT LoadImageFile(string path, ref bool isEdited, ref bool isADLApplied, ref bool isSidecarFilePresent)
       {
           fixed (bool* edited = &isEdited, adl = &isADLApplied, sidecar = &isSidecarFilePresent)
           {
               return (PCURESULT)NativeMethods.LoadImageFile(romeFrame, path, edited, adl, sidecar);
           }
       }
       public unsafe PCURESULT GetIsD2XModeCameraImage(ref bool isD2X)
       {
           fixed (bool* d2x = &isD2X)
           {
               return (PCURESULT)NativeMethods.GetIsD2XModeCameraImage(romeFrame, d2x);
           }
       }
       public unsafe PCURESULT SetMonitorColorProfilePath(string iccPath)
       {
           return (PCURESULT)NativeMethods.SetMonitorColorProfilePath(romeFrame, iccPath);
       }
       public unsafe MANAGED_HISTOGRAM_DATA GetHistogramData()
       {
           return NativeMethods.GetHistogramData(romeFrame);
       }
       public unsafe PCURESULT GetPixelData(int x, int y, out MANAGED_PIXEL_DATA pix)
       {
           return (PCURESULT)NativeMethods.GetPixelData(romeFrame, x, y, out pix);
       }
       public unsafe MANGAGE_ADJUSTMENT_PREVIEW_DATA GetAdjustmentPreview()
       {
           return NativeMethods.GetAdjustmentPreview(romeFrame);
       }
       /// <summary>
       /// The current picture control with its unsaved edits; isValidParameters is false when
       /// none is current.
       /// </summary>
       public unsafe MANAGED_PCU_PARAMETERS GetPicconParameters()
       {
           // A stack record filled by GetCurrentParameters. After the copy it is passed to
           // ReleaseParameters.
           _pcuparameters p;
           // A nonzero status returns a default record, whose isValidParameters is false; p is not
           // released on this path.
           if (NativeMethods.GetCurrentParameters(romeFrame, &p) != 0)
           {
               return new MANAGED_PCU_PARAMETERS();
           }
           // IntPtr.Zero leaves Thumbnail null, since no thumbnail handle comes with the current
           // entry.
           MANAGED_PCU_PARAMETERS result = ToManaged(&p, IntPtr.Zero);
           // Released only after ToManaged has copied every string and list into managed objects,
           // so the result does not depend on the native record.
           NativeMethods.ReleaseParameters(&p, 0u);
           return result;
       }

       public unsafe PCURESULT GetIsCurrentPicconDirty(ref bool dirty)
       {
           fixed (bool* d = &dirty)
           {
               return (PCURESULT)NativeMethods.GetIsCurrentPicconDirty(romeFrame, d);
           }
       }

       /// <summary>
       /// Every stored picture control once for version 1 and once for version 2; null after
       /// Dispose.
       /// </summary>
       public unsafe List<MANAGED_PCU_PARAMETERS> GetStoredPictureControlList()
       {
           std.PicconItemList list;
           if (NativeMethods.GetStoredPictureControlList(romeFrame, &list) != 0)
           {
               return null;
           }
           List<MANAGED_PCU_PARAMETERS> result = new List<MANAGED_PCU_PARAMETERS>();
           // The list is circular with a sentinel head: the walk starts at Head->Next and stops on
           // coming back to Head. An empty list therefore yields an empty List, while null is kept
           // for a failed native call.
           for (std.PicconItemNode* node = list.Head->Next; node != list.Head; node = node->Next)
           {
               // Each node's thumbnail handle goes to ToManaged, which reads its Bitmap target;
               // the handles are read here, not freed.
               result.Add(ToManaged(node->Value.Parameters, node->Value.Thumbnail));
           }
           // Destroyed only after the loop, because the copies were taken from the nodes' native
           // strings and vectors.
           NativeMethods.DestroyPicconItemList(&list);
           return result;
       }
       public unsafe PCURESULT CreateThumbnail(int id, string imagePath, int size)
       {
           return (PCURESULT)NativeMethods.CreateThumbnail(romeFrame, id, imagePath, size);
       }
       public unsafe PCURESULT SaveAsNew(int version, out int newId)
       {
           // A local receives the native output so newId can be assigned even on failure; it is 0
           // if the native call leaves id untouched.
           int id = 0;
           PCURESULT result = (PCURESULT)NativeMethods.SaveAsNew(romeFrame, version, &id);
           newId = id;
           return result;
       }

       /// <summary>
       /// Name and comment share one path, and the bool tells the native setter which of the two
       /// fields to write.
       /// </summary>
       public PCURESULT SetName(string name) { return SetPicconText(name, false); }
       public PCURESULT SetComment(string comment) { return SetPicconText(comment, true); }

       private unsafe PCURESULT SetPicconText(string value, bool comment)
       {
           // A zeroed native string is filled from value, used for the call, then cleared whatever
           // the status, so its buffer does not outlive this method.
           std.@string text = default;
           NativeMethods.SetStringText(&text, value);
           PCURESULT result = (PCURESULT)NativeMethods.SetPicconText(romeFrame, &text, comment);
           NativeMethods.ClearString(&text);
           return result;
       }
       public unsafe PCURESULT ImportPicconFile(string path)
       {
           return (PCURESULT)NativeMethods.ImportPicconFile(romeFrame, path);
       }

       public unsafe PCURESULT ExportPicconFile(int id, int version, string comment, string path)
       {
           return (PCURESULT)NativeMethods.ExportPicconFile(romeFrame, id, version, comment, path);
       }

       /// <summary>
       /// param is left as it is for a file the engine can't read.
       /// </summary>
       public unsafe PCURESULT GetPicconParametersFromFile(string path, ref MANAGED_PCU_PARAMETERS param)
       {
           _pcuparameters p;
           IntPtr thumbnail;
           // p and thumbnail are read only inside the success branch below.
           PCURESULT result = (PCURESULT)NativeMethods.GetPicconParametersFromFile(romeFrame, path, &p, &thumbnail);
           if (result == PCURESULT.PCU_SUCCESS)
           {
               param = ToManaged(&p, thumbnail);
               NativeMethods.ReleaseParameters(&p, 0u);
               if (thumbnail != IntPtr.Zero)
               {
                   // ToManaged took the Bitmap from the handle's Target, so the handle can be
                   // freed after the copy; param still references the Bitmap.
                   GCHandle.FromIntPtr(thumbnail).Free();
               }
           }
           return result;
       }
       /// <summary>
       /// The current entry's curve: anchors, levels, gamma and its LUT (256 entries, 0..255);
       /// isValidParameters is false when no entry is current.
       /// </summary>
       public unsafe MANAGED_LUT_PARAMETERS GetLUTParameters()
       {
           _pcuparameters p;
           // Same fetch as GetPicconParameters; on a nonzero status the default record, with
           // isValidParameters false, is returned and nothing is released.
           if (NativeMethods.GetCurrentParameters(romeFrame, &p) != 0)
           {
               return new MANAGED_LUT_PARAMETERS();
           }
           _lutparameters* c = &p.Curve;
           // The pointer difference between the vector's Last and First is its element count; for
           // example, three anchors give a three-element array.
           PCUPoint[] points = new PCUPoint[c->Points.Last - c->Points.First];
           for (int i = 0; i < points.Length; i++)
           {
               // Each anchor is fetched by index through Module1, and its coordinates are cast to
               // float for PCUPoint.
               _position* a = NativeMethods.GetPositionAt(&c->Points, (ulong)i);
               points[i] = new PCUPoint((float)a->x, (float)a->y);
           }
           // ComputeLut writes the 256 table entries computed from the curve through the pinned
           // array.
           int[] lut = new int[256];
           fixed (int* l = lut)
           {
               NativeMethods.ComputeLut(c, l);
           }
           MANAGED_LUT_PARAMETERS result = new MANAGED_LUT_PARAMETERS { isValidParameters = true, BlackLevel = c->BlackLevel, BlackOutLevel = c->BlackOutLevel, WhiteLevel = c->WhiteLevel, WhiteOutLevel = c->WhiteOutLevel, Gamma = c->Gamma, GammaLevel = c->GammaLevel, Points = points, LUT = lut };
           // Released only after the curve fields, anchors and table have been copied out of p.
           NativeMethods.ReleaseParameters(&p, 0u);
           return result;
       }

       public unsafe PCURESULT AddLUTViewPointValues(double x, double y, ref int index)
       {
           // index is pinned so the native call can write into the caller's variable; the modify
           // and import methods below pin their int arguments the same way.
           fixed (int* i = &index)
           {
               return (PCURESULT)NativeMethods.AddLUTViewPointValues(romeFrame, x, y, i);
           }
       }

       public unsafe PCURESULT ModifyLUTViewPointValues(double oldX, double oldY, double newX, double newY, ref int index)
       {
           fixed (int* i = &index)
           {
               return (PCURESULT)NativeMethods.ModifyLUTViewPointValues(romeFrame, oldX, oldY, newX, newY, i);
           }
       }

       public unsafe PCURESULT ImportLUTFile(string path, ref int numOfAnchorPoints)
       {
           fixed (int* n = &numOfAnchorPoints)
           {
               return (PCURESULT)NativeMethods.ImportLUTFile(romeFrame, path, n);
           }
       }

       public unsafe PCURESULT ExportLUTFile(string path)
       {
           return (PCURESULT)NativeMethods.ExportLUTFile(romeFrame, path);
       }

       /// <summary>
       /// The managed copy of a native record; thumbnail is the GCHandle of the entry's thumbnail
       /// (0 for none).
       /// </summary>
       private static unsafe MANAGED_PCU_PARAMETERS ToManaged(_pcuparameters* p, IntPtr thumbnail)
       {
           // Both loops take the native vector's pointer difference as the count and fetch each
           // item by index through Module1, copying its caption into a managed string.
           List<MANAGED_FILTER_ITEMINFO> filters = new List<MANAGED_FILTER_ITEMINFO>();
           for (ulong i = 0; i < (ulong)(p->FilterList.Last - p->FilterList.First); i++)
           {
               _filteriteminfo* f = NativeMethods.FilterItemAt(&p->FilterList, i);
               filters.Add(new MANAGED_FILTER_ITEMINFO { FilterType = f->FilterType, caption = NativeMethods.StringText(&f->caption) });
           }
           List<MANAGED_TONING_ITEMINFO> tonings = new List<MANAGED_TONING_ITEMINFO>();
           for (ulong i = 0; i < (ulong)(p->ToningList.Last - p->ToningList.First); i++)
           {
               _toningiteminfo* t = NativeMethods.ToningItemAt(&p->ToningList, i);
               tonings.Add(new MANAGED_TONING_ITEMINFO { ToningType = t->ToningType, caption = NativeMethods.StringText(&t->caption) });
           }
           // Each native flag is an integer turned into bool with != 0. Each adjustable setting is
           // a record flattened into Value, Min, Max and Step fields, except QuickAdjust, which
           // contributes only Min, Max and Step. BasePicconID is mapped through MapPicconToCode
           // with a null first argument, while PictureControlID is copied as it is.
           return new MANAGED_PCU_PARAMETERS
           {
               isValidParameters = p->isValidParameters != 0,
               isSelectable = p->isSelectable != 0,
               UsingCustomCurve = p->UsingCustomCurve != 0,
               IsDetailAdjustApplied = p->IsDetailAdjustApplied != 0,
               BasePicconID = NativeMethods.MapPicconToCode(null, p->BasePicconID),
               PictureControlID = p->PictureControlID,
               Process = p->Process,
               ModifiedPictureControlVersion = p->ModifiedPictureControlVersion,
               RecordedPictureControlVersion = p->RecordedPictureControlVersion,
               Name = NativeMethods.StringText(&p->Name),
               Comment = NativeMethods.StringText(&p->Comment),
               Copyright = NativeMethods.StringText(&p->Copyright),
               Thumbnail = thumbnail == IntPtr.Zero ? null : (System.Drawing.Bitmap)GCHandle.FromIntPtr(thumbnail).Target,
               CanSetQuickAdjust = p->CanSetQuickAdjust != 0,
               QuickAdjust_min = p->QuickAdjust.Min,
               QuickAdjust_max = p->QuickAdjust.Max,
               QuickAdjust_step = p->QuickAdjust.Step,
               Sharpening = p->Sharpening.Value,
               Sharpening_min = p->Sharpening.Min,
               Sharpening_max = p->Sharpening.Max,
               Sharpening_step = p->Sharpening.Step,
               IsAutoSharpeningEnabled = p->IsAutoSharpeningEnabled != 0,
               CanSetClarity = p->CanSetClarity != 0,
               Clarity = p->Clarity.Value,
               Clarity_min = p->Clarity.Min,
               Clarity_max = p->Clarity.Max,
               Clarity_step = p->Clarity.Step,
               IsAutoClarityEnabled = p->IsAutoClarityEnabled != 0,
               CanSetContrast = p->CanSetContrast != 0,
               Contrast = p->Contrast.Value,
               Contrast_min = p->Contrast.Min,
               Contrast_max = p->Contrast.Max,
               Contrast_step = p->Contrast.Step,
               IsAutoContrastEnabled = p->IsAutoContrastEnabled != 0,
               CanSetBrightness = p->CanSetBrightness != 0,
               Brightness = p->Brightness.Value,
               Brightness_min = p->Brightness.Min,
               Brightness_max = p->Brightness.Max,
               Brightness_step = p->Brightness.Step,
               CanSetSaturation = p->CanSetSaturation != 0,
               Saturation = p->Saturation.Value,
               Saturation_min = p->Saturation.Min,
               Saturation_max = p->Saturation.Max,
               Saturation_step = p->Saturation.Step,
               IsAutoSaturationEnabled = p->IsAutoSaturationEnabled != 0,
               CanSetHue = p->CanSetHue != 0,
               Hue = p->Hue.Value,
               Hue_min = p->Hue.Min,
               Hue_max = p->Hue.Max,
               Hue_step = p->Hue.Step,
               CanSetFilter = p->CanSetFilter != 0,
               FilterList = filters,
               FilterType = p->FilterType,
               CanSetToning = p->CanSetToning != 0,
               ToningList = tonings,
               ToningType = p->ToningType,
               CanSetToningSaturation = p->CanSetToningSaturation != 0,
               ToningSaturation = p->ToningSaturation.Value,
               ToningSaturation_min = p->ToningSaturation.Min,
               ToningSaturation_max = p->ToningSaturation.Max,
               ToningSaturation_step = p->ToningSaturation.Step,
           };
       }

       /// <summary>
       /// On .NET Framework this attribute lets corrupted-state exceptions, such as access
       /// violations, reach exception handlers in this method.
       /// </summary>
       [HandleProcessCorruptedStateExceptions]
       protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
       {
           // Only the frame is released when this is false. The progress cells are freed only on
           // the true path, through ReleaseFrameAndProgress.
           if (!disposing)
           {
               ReleaseFrame();
           }
           else
           {
               ReleaseFrameAndProgress();
           }
       }

       public void Dispose()
       {
           // The true path frees the frame and both cells, and SuppressFinalize then keeps the
           // finalizer from running later.
           Dispose(true);
           GC.SuppressFinalize(this);
       }

       private unsafe void ReleaseFrameAndProgress()
       {
           // The frame goes first because it was constructed with the cells' addresses, and the
           // cells must stay valid until it is destroyed.
           ReleaseFrame();
           NativeMethods.delete(m_ProgressLoading);
           NativeMethods.delete(m_ProgressRendering);
           // Nulling both is what ClearProgress and GetProgress read as disposed.
           m_ProgressLoading = m_ProgressRendering = null;
       }

       private unsafe void ReleaseFrame()
       {
           // A null frame means there is nothing to release.
           if (romeFrame != null)
           {
               // DestroyRomeFrame ends the object built by ConstructRomeFrame, and delete then
               // frees the raw storage from new, mirroring the constructor's
               // allocate-then-construct order.
               NativeMethods.DestroyRomeFrame(romeFrame, 0u);
               NativeMethods.delete(romeFrame);
               // With the pointer nulled, a later call skips the block, so the frame is released
               // at most once.
               romeFrame = null;
           }
       }
   }

}
