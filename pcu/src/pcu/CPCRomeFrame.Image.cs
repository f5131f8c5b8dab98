using System;
using System.Drawing;
using System.Runtime.InteropServices;

// The image part of the rome frame: loading, preview rendering, histogram, pixel values and
// thumbnails. Each call works under the frame's lock; a null frame (after Dispose) is an error.
internal partial class Module1
{
	/// <summary>
	/// Nothing in the program tells more of it than that it runs once at start and that its result
	/// is not looked at.
	/// </summary>
	internal static unsafe int CallIfas(pcu.CPCRomeFrame* self)
	{
		return 0;
	}

	internal static unsafe int CanLoadImageFile(pcu.CPCRomeFrame* self, string path)
	{
		return ImageSdkCanLoad(path) == 0 ? 0 : (int)pcu.PCURESULT.PCU_RETURN_ERR_FILELOADFAILED;
	}

	/// <summary>
	/// Loads the image in place of the one loaded, tells what the image records of itself and
	/// resets the preview adjustments to the image's own.
	/// </summary>
	internal static unsafe int LoadImageFile(pcu.CPCRomeFrame* self, string path, bool* isEdited, bool* isADLApplied, bool* isSidecarFilePresent)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			INikonImage* image = ImageSdkLoad(path, self->ProgressLoading);
			if (image == null)
			{
				return (int)pcu.PCURESULT.PCU_RETURN_ERR_FILELOADFAILED;
			}
			pcu.CImageManager* im = self->ImageManager;
			if (im->Image != null)
			{
				ImageSdkRelease(im->Image);
			}
			im->Image = image;
			*isEdited = image->Edited != 0;
			*isADLApplied = image->ActiveDLighting > 1;
			*isSidecarFilePresent = image->SidecarPresent != 0;
			pcu.CPreviewAdjustmentManager* pa = self->PreviewAdjustmentManager;
			SetExposureSettings(pa, GetExposureAdjustment(image));
			pa->ADLUnchangedValue = image->ActiveDLighting;
			ResetPreviewAdjustments(pa);
			return 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	internal static unsafe int GetIsD2XModeCameraImage(pcu.CPCRomeFrame* self, bool* isD2X)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		INikonImage* image = self->ImageManager->Image;
		*isD2X = image != null && image->D2XMode != 0;
		ReleaseAutoLock(&autoLock);
		return 0;
	}

	/// <summary>
	/// The full size of the preview at ratio, turned as the preview is; ratio 0 fits it into
	/// *width x *height. An error with no image loaded.
	/// </summary>
	internal static unsafe int GetPreviewBitmapSize(pcu.CPCRomeFrame* self, double ratio, int* width, int* height)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			INikonImage* image = self->ImageManager->Image;
			if (image == null)
			{
				return -1;
			}
			PreviewScale(image, PreviewRotation(self->PreviewAdjustmentManager), ratio, width, height);
			return 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// The preview with the current edits.
	/// </summary>
	internal static unsafe Bitmap GetPreviewBitmap(pcu.CPCRomeFrame* self, double ratio, int left, int top, int width, int height)
	{
		return RenderPreview(self, ratio, left, top, width, height, true, 0);
	}

	/// <summary>
	/// The preview with the stored values of entry id; id 0: the camera's own settings.
	/// </summary>
	internal static unsafe Bitmap GetPreviewBitmap(pcu.CPCRomeFrame* self, double ratio, int left, int top, int width, int height, int id)
	{
		return RenderPreview(self, ratio, left, top, width, height, false, id);
	}

	/// <summary>
	/// Renders the crop (left, top, width, height) of the preview at ratio (0: fitted into width x
	/// height) with the preview adjustments and the picture control, clipped at the image's
	/// edges; a render with the current edits is kept as the last rendered preview (a compare
	/// render is not). Null with no image or nothing inside.
	/// </summary>
	private static unsafe Bitmap RenderPreview(pcu.CPCRomeFrame* self, double ratio, int left, int top, int width, int height, bool current, int id)
	{
		if (self == null)
		{
			return null;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			pcu.CImageManager* im = self->ImageManager;
			if (im->Image == null)
			{
				return null;
			}
			pcu.CPreviewAdjustmentManager* pa = self->PreviewAdjustmentManager;
			pcu.CPCPicconDB._picconitem* item = current || id == 0 ? null : FindPicconEntry(self->PicconDB, id);
			HandOnPreviewAdjustments(pa, im->Image, current ? self->Current : item == null ? null : item->Parameters);
			int fullWidth = width, fullHeight = height;
			double scale = PreviewScale(im->Image, PreviewRotation(pa), ratio, &fullWidth, &fullHeight);
			pcu.CPCURenderedData* data = RenderImage(im->Image, PreviewRotation(pa), scale, left, top, width, height, self->ProgressRendering);
			if (data == null)
			{
				return null;
			}
			Bitmap bitmap = BitmapFromRenderedData(data);
			if (!current)
			{
				DestroyRenderedData(data, 1u);
				return bitmap;
			}
			if (im->Rendered != null)
			{
				DestroyRenderedData(im->Rendered, 1u);
			}
			im->Rendered = data;
			return bitmap;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// From the last rendered preview, CustomCurvePost through the current curve; null before the
	/// first.
	/// </summary>
	internal static unsafe pcu.MANAGED_HISTOGRAM_DATA GetHistogramData(pcu.CPCRomeFrame* self)
	{
		if (self == null)
		{
			return null;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			pcu.CPCURenderedData* data = self->ImageManager->Rendered;
			return data == null ? null : MapHistogramThroughCurve(self, GetRenderedHistogram(data));
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// The 16-bit values at (x, y) of the preview (the coordinates of the whole preview, as the
	/// view shows it) from the last rendered crop; null and an error outside it.
	/// </summary>
	internal static unsafe int GetPixelData(pcu.CPCRomeFrame* self, int x, int y, out pcu.MANAGED_PIXEL_DATA pix)
	{
		pix = null;
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		pcu.CPCURenderedData* data = self->ImageManager->Rendered;
		if (data != null)
		{
			x -= data->Left;
			y -= data->Top;
		}
		if (data != null && x >= 0 && y >= 0 && x < data->Width && y < data->Height)
		{
			ushort* p = RenderedPixel(data, x, y);
			pix = new pcu.MANAGED_PIXEL_DATA { red = p[0], green = p[1], blue = p[2] };
		}
		ReleaseAutoLock(&autoLock);
		return pix == null ? -1 : 0;
	}

	/// <summary>
	/// Renders the image at path with the stored values of entry id, its longest side size, and
	/// keeps it as the entry's thumbnail (a custom entry is saved with it).
	/// </summary>
	internal static unsafe int CreateThumbnail(pcu.CPCRomeFrame* self, int id, string path, int size)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			pcu.CPCPicconDB._picconitem* item = FindPicconEntry(self->PicconDB, id);
			if (item == null)
			{
				return -1;
			}
			int progress;
			INikonImage* image = ImageSdkLoad(path, &progress);
			if (image == null)
			{
				return (int)pcu.PCURESULT.PCU_RETURN_ERR_FILELOADFAILED;
			}
			ImageSdkSetPictureControl(GetPictureControlAdjustment(image), item->Parameters, 0);
			int width = size, height = size;
			double scale = PreviewScale(image, 0, 0.0, &width, &height);
			pcu.CPCURenderedData* data = RenderImage(image, 0, scale, 0, 0, width, height, &progress);
			ImageSdkRelease(image);
			if (item->Thumbnail != IntPtr.Zero)
			{
				GCHandle.FromIntPtr(item->Thumbnail).Free();
			}
			item->Thumbnail = GCHandle.ToIntPtr(GCHandle.Alloc(BitmapFromRenderedData(data)));
			DestroyRenderedData(data, 1u);
			return PicconKindFromId(self->PicconDB, id) > 0 ? SavePicconItem(self->PicconDB, item) : 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// Kept for the renderer's colour management (the stand-in renderer has none).
	/// </summary>
	internal static unsafe int SetMonitorColorProfilePath(pcu.CPCRomeFrame* self, string path)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		pcu.CImageManager* im = self->ImageManager;
		if (im->MonitorProfile != IntPtr.Zero)
		{
			GCHandle.FromIntPtr(im->MonitorProfile).Free();
		}
		im->MonitorProfile = GCHandle.ToIntPtr(GCHandle.Alloc(path));
		ReleaseAutoLock(&autoLock);
		return 0;
	}
}
