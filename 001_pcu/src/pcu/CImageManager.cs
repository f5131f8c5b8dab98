using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace pcu
{
	// The loaded image and what was rendered from it.
	internal unsafe struct CImageManager
	{
		// The loaded image, null when none is loaded.
		public INikonImage* Image;
		// The last rendered preview crop, null before the first.
		public CPCURenderedData* Rendered;
		// The loading and rendering progress cells (0..100), owned by CdotNetRomeControl.
		public int* ProgressLoading;
		public int* ProgressRendering;
		// GCHandle of a Dictionary<int, Bitmap>: the thumbnail made for each picture control id.
		public IntPtr Thumbnails;
		// GCHandle of the monitor colour profile path, 0 when none was set.
		public IntPtr MonitorProfile;
	}
}

internal partial class Module1
{
	internal static unsafe pcu.CImageManager* CreateImageManager(int* progressLoading, int* progressRendering)
	{
		pcu.CImageManager* self = (pcu.CImageManager*)@new((ulong)sizeof(pcu.CImageManager));
		*self = default;
		self->ProgressLoading = progressLoading;
		self->ProgressRendering = progressRendering;
		self->Thumbnails = GCHandle.ToIntPtr(GCHandle.Alloc(new Dictionary<int, Bitmap>()));
		return self;
	}

	internal static unsafe void ise(pcu.CImageManager* self)
	{
		if (self->Image != null)
		{
			ImageSdkRelease(self->Image);
			self->Image = null;
		}
		if (self->Rendered != null)
		{
			DestroyRenderedData(self->Rendered, 1u);
			self->Rendered = null;
		}
		GCHandle.FromIntPtr(self->Thumbnails).Free();
		if (self->MonitorProfile != IntPtr.Zero)
		{
			GCHandle.FromIntPtr(self->MonitorProfile).Free();
		}
		self->Thumbnails = self->MonitorProfile = IntPtr.Zero;
	}

	/// <summary>
	/// The scale of the image at ratio (0: the scale that fits it into *width x *height) and, in
	/// *width and *height, its full size at that scale, turned by rotation.
	/// </summary>
	internal static unsafe double PreviewScale(INikonImage* image, int rotation, double ratio, int* width, int* height)
	{
		int w, h;
		ImageSdkGetSize(image, &w, &h);
		if (rotation % 180 != 0)
		{
			int t = w;
			w = h;
			h = t;
		}
		double scale = ratio != 0.0 ? ratio : Math.Min((double)*width / w, (double)*height / h);
		*width = (int)Math.Round(w * scale);
		*height = (int)Math.Round(h * scale);
		return scale;
	}

	/// <summary>
	/// Renders image at scale from (left, top), width x height clipped at the image's edges, with
	/// the adjustments already handed to it. Null when nothing of the image is inside.
	/// </summary>
	internal static unsafe pcu.CPCURenderedData* RenderImage(INikonImage* image, int rotation, double scale, int left, int top, int width, int height, int* progress)
	{
		int fullWidth = 0, fullHeight = 0;
		PreviewScale(image, rotation, scale, &fullWidth, &fullHeight);
		int right = Math.Min(left + width, fullWidth), bottom = Math.Min(top + height, fullHeight);
		left = Math.Max(left, 0);
		top = Math.Max(top, 0);
		if (left >= right || top >= bottom)
		{
			return null;
		}
		*progress = 0;
		pcu.CPCURenderedData* data = CreateRenderedData(right - left, bottom - top);
		ImageSdkRender(image, scale, left, top, data);
		*progress = 100;
		return data;
	}
}
