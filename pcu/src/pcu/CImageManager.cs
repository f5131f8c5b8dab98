using System;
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
		// GCHandle of the monitor colour profile path, 0 when none was set.
		public IntPtr MonitorProfile;
	}
}

internal partial class Module1
{
	internal static unsafe void DestructImageManager(pcu.CImageManager* self)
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
		if (self->MonitorProfile != IntPtr.Zero)
		{
			GCHandle.FromIntPtr(self->MonitorProfile).Free();
			self->MonitorProfile = IntPtr.Zero;
		}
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
		data->Left = left;
		data->Top = top;
		ImageSdkRender(image, scale, left, top, data);
		*progress = 100;
		return data;
	}
}
