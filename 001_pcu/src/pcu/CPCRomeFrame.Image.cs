using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

// The image part of the engine: loading, preview rendering, histogram, pixel values, thumbnails.
// Each function works under the frame's lock.
internal partial class Module1
{
	/// <summary>
	/// Makes the image manager and the preview adjustments of a new frame; the two progress cells
	/// stay owned by the caller.
	/// </summary>
	internal static unsafe void InitializeImageParts(pcu.CPCRomeFrame* self, int* progressLoading, int* progressRendering)
	{
		self->ImageManager = CreateImageManager(progressLoading, progressRendering);
		self->PreviewAdjustmentManager = CreatePreviewAdjustmentManager();
	}

	/// <summary>
	/// Nothing in the program tells more of it than that it runs once at start and that its result
	/// is not looked at.
	/// </summary>
	internal static unsafe int CallIfas(pcu.CPCRomeFrame* self)
	{
		return 0;
	}

	internal static unsafe int CanLoadImageFile(pcu.CPCRomeFrame* self, char* path)
	{
		return ImageSdkCanLoad(path) == 0 ? 0 : (int)pcu.PCURESULT.PCU_RETURN_ERR_FILELOADFAILED;
	}

	/// <summary>
	/// Loads the image in place of the one loaded, tells what the image records of itself and
	/// resets the preview adjustments to the image's own.
	/// </summary>
	internal static unsafe int LoadImageFile(pcu.CPCRomeFrame* self, char* path, bool* isEdited, bool* isADLApplied, bool* isSidecarFilePresent)
	{
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			pcu.CImageManager* im = self->ImageManager;
			INikonImage* image = ImageSdkLoad(path, im->ProgressLoading);
			if (image == null)
			{
				return (int)pcu.PCURESULT.PCU_RETURN_ERR_FILELOADFAILED;
			}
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
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			INikonImage* image = self->ImageManager->Image;
			if (image == null)
			{
				return (int)pcu.PCURESULT.PCU_RETURN_ERR_FAILED;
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
	/// Renders the crop (left, top, width, height) of the preview at ratio (0: fitted into width x
	/// height) with the preview adjustments and the picture control parameters (null: the
	/// camera's own), clipped at the image's edges, and keeps it as the last rendered preview.
	/// Null with no image or nothing inside.
	/// </summary>
	internal static unsafe Bitmap GetPreviewBitmap(pcu.CPCRomeFrame* self, double ratio, int left, int top, int width, int height, pcu._pcuparameters* parameters)
	{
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
			int fullWidth = width, fullHeight = height;
			double scale = PreviewScale(im->Image, PreviewRotation(pa), ratio, &fullWidth, &fullHeight);
			HandOnPreviewAdjustments(pa, im->Image, parameters);
			pcu.CPCURenderedData* data = RenderImage(im->Image, PreviewRotation(pa), scale, left, top, width, height, im->ProgressRendering);
			if (data == null)
			{
				return null;
			}
			if (im->Rendered != null)
			{
				DestroyRenderedData(im->Rendered, 1u);
			}
			im->Rendered = data;
			return BitmapFromRenderedData(data);
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// From the last rendered preview; null before the first.
	/// </summary>
	internal static unsafe pcu.MANAGED_HISTOGRAM_DATA GetHistogramData(pcu.CPCRomeFrame* self)
	{
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			pcu.CPCURenderedData* data = self->ImageManager->Rendered;
			return data == null ? null : GetRenderedHistogram(data);
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// The 16-bit values at (x, y) of the last rendered crop; null and an error outside it.
	/// </summary>
	internal static unsafe int GetPixelData(pcu.CPCRomeFrame* self, int x, int y, out pcu.MANAGED_PIXEL_DATA pix)
	{
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		pcu.CPCURenderedData* data = self->ImageManager->Rendered;
		pix = null;
		if (data != null && x >= 0 && y >= 0 && x < data->Width && y < data->Height)
		{
			ushort* p = RenderedPixel(data, x, y);
			pix = new pcu.MANAGED_PIXEL_DATA { red = p[0], green = p[1], blue = p[2] };
		}
		ReleaseAutoLock(&autoLock);
		return pix == null ? (int)pcu.PCURESULT.PCU_RETURN_ERR_FAILED : 0;
	}

	/// <summary>
	/// Renders the image at path with the picture control parameters, its longest side size, and
	/// keeps it as the thumbnail of id.
	/// </summary>
	internal static unsafe int CreateThumbnail(pcu.CPCRomeFrame* self, int id, pcu._pcuparameters* parameters, char* path, int size)
	{
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			int progress;
			INikonImage* image = ImageSdkLoad(path, &progress);
			if (image == null)
			{
				return (int)pcu.PCURESULT.PCU_RETURN_ERR_FILELOADFAILED;
			}
			ImageSdkSetPictureControl(GetPictureControlAdjustment(image), parameters, 0);
			int width = size, height = size;
			double scale = PreviewScale(image, 0, 0.0, &width, &height);
			pcu.CPCURenderedData* data = RenderImage(image, 0, scale, 0, 0, width, height, &progress);
			ImageSdkRelease(image);
			Dictionary<int, Bitmap> thumbnails = (Dictionary<int, Bitmap>)GCHandle.FromIntPtr(self->ImageManager->Thumbnails).Target;
			thumbnails[id] = BitmapFromRenderedData(data);
			DestroyRenderedData(data, 1u);
			return 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// The thumbnail CreateThumbnail made for id, null when none was made.
	/// </summary>
	internal static unsafe Bitmap GetThumbnail(pcu.CPCRomeFrame* self, int id)
	{
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		Dictionary<int, Bitmap> thumbnails = (Dictionary<int, Bitmap>)GCHandle.FromIntPtr(self->ImageManager->Thumbnails).Target;
		thumbnails.TryGetValue(id, out Bitmap thumbnail);
		ReleaseAutoLock(&autoLock);
		return thumbnail;
	}

	/// <summary>
	/// Kept for the renderer's colour management (the stand-in renderer has none).
	/// </summary>
	internal static unsafe int SetMonitorColorProfilePath(pcu.CPCRomeFrame* self, char* path)
	{
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		pcu.CImageManager* im = self->ImageManager;
		if (im->MonitorProfile != IntPtr.Zero)
		{
			GCHandle.FromIntPtr(im->MonitorProfile).Free();
		}
		im->MonitorProfile = GCHandle.ToIntPtr(GCHandle.Alloc(new string(path)));
		ReleaseAutoLock(&autoLock);
		return 0;
	}
}
