// Stand-in for the camera image SDK's image loading and rendering: a plain renderer. It decodes a
// file with System.Drawing (JPEG, PNG, TIFF, BMP, GIF; a raw camera file only where System.Drawing
// reads it) and renders it scaled, turned and cropped as asked, as 16-bit RGB. It has no colour
// science: the adjustments handed to an image (exposure, white balance, picture control, Active
// D-Lighting) are kept with it and change no pixel. It reads no maker data, so every image tells
// that it is unedited, has no sidecar file, was not shot in D2X mode, had Active D-Lighting off and
// records no picture control version.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using bellerio.wb_adjustment_definitions;

// A loaded image: the decoded picture, what it tells of its shooting, the adjustments handed on.
internal unsafe partial struct IBellerioImage
{
	public IntPtr Bitmap;
	public byte Edited;
	public byte SidecarPresent;
	public byte D2XMode;
	public int ActiveDLighting;
	public int PictureControlVersion;
	public byte ExposureEnabled;
	public double Exposure;
	public byte WhiteBalanceEnabled;
	public method_type WhiteBalanceMethod;
	public temperature_type WhiteBalancePreset;
	public int WhiteBalanceTemperature;
	public double WhiteBalanceTint;
	public int Rotation;
	public pcu._pcuparameters* PictureControl;
	public int ActiveDLightingSetting;
}

internal partial class Module1
{
	/// <summary>
	/// 0 when the file decodes, -1 otherwise; never throws.
	/// </summary>
	internal static unsafe int ImageSdkCanLoad(string path)
	{
		try
		{
			using (FileStream stream = File.OpenRead(path))
			using (Image.FromStream(stream))
			{
				return 0;
			}
		}
		catch (Exception)
		{
			return -1;
		}
	}

	/// <summary>
	/// Reads and decodes the file, writing the part read so far (0..100) to *progress; null when
	/// it cannot be read or decoded.
	/// </summary>
	internal static unsafe INikonImage* ImageSdkLoad(string path, int* progress)
	{
		Bitmap bitmap;
		try
		{
			byte[] bytes;
			using (FileStream stream = File.OpenRead(path))
			{
				bytes = new byte[stream.Length];
				for (int read = 0, n = 1; read < bytes.Length && n > 0; read += n)
				{
					n = stream.Read(bytes, read, Math.Min(1 << 16, bytes.Length - read));
					*progress = (int)((read + n) * 99L / bytes.Length);
				}
			}
			using (Image image = Image.FromStream(new MemoryStream(bytes)))
			{
				bitmap = new Bitmap(image);
			}
		}
		catch (Exception)
		{
			return null;
		}
		INikonImage* self = (INikonImage*)@new((ulong)sizeof(INikonImage));
		*self = default;
		self->Bitmap = GCHandle.ToIntPtr(GCHandle.Alloc(bitmap));
		self->ActiveDLighting = 1;
		*progress = 100;
		return self;
	}

	internal static unsafe void ImageSdkRelease(INikonImage* self)
	{
		GCHandle handle = GCHandle.FromIntPtr(self->Bitmap);
		((Bitmap)handle.Target).Dispose();
		handle.Free();
		delete(self);
	}

	/// <summary>
	/// The size of the image as shot, before any turn.
	/// </summary>
	internal static unsafe void ImageSdkGetSize(INikonImage* self, int* width, int* height)
	{
		Bitmap bitmap = (Bitmap)GCHandle.FromIntPtr(self->Bitmap).Target;
		*width = bitmap.Width;
		*height = bitmap.Height;
	}

	// The adjustment interfaces are views of the image itself.
	internal static unsafe void ImageSdkSetExposure(INikonImageAdjustment_ExposureSettings* adjustment, bool enabled, double ev)
	{
		INikonImage* image = (INikonImage*)adjustment;
		image->ExposureEnabled = (byte)(enabled ? 1 : 0);
		image->Exposure = ev;
	}

	internal static unsafe void ImageSdkSetWhiteBalance(INikonImageAdjustment_WhiteBalance* adjustment, bool enabled, method_type method, temperature_type preset, int kelvin, double tint)
	{
		INikonImage* image = (INikonImage*)adjustment;
		image->WhiteBalanceEnabled = (byte)(enabled ? 1 : 0);
		image->WhiteBalanceMethod = method;
		image->WhiteBalancePreset = preset;
		image->WhiteBalanceTemperature = kelvin;
		image->WhiteBalanceTint = tint;
	}

	/// <summary>
	/// degrees: the clockwise turn, 0, 90, 180 or 270.
	/// </summary>
	internal static unsafe void ImageSdkSetRotation(INikonImageAdjustment_Transform* adjustment, int degrees)
	{
		((INikonImage*)adjustment)->Rotation = degrees;
	}

	/// <summary>
	/// parameters null: the camera's own settings recorded in the image.
	/// </summary>
	internal static unsafe void ImageSdkSetPictureControl(INikonImageAdjustment_PictureControl* adjustment, pcu._pcuparameters* parameters, int activeDLighting)
	{
		INikonImage* image = (INikonImage*)adjustment;
		image->PictureControl = parameters;
		image->ActiveDLightingSetting = activeDLighting;
	}

	/// <summary>
	/// Renders the image at scale, turned as handed on, and writes its part from (left, top) of
	/// data's width and height into data: 48 bits per pixel, red, green and blue of 16 bits.
	/// </summary>
	internal static unsafe void ImageSdkRender(INikonImage* self, double scale, int left, int top, nikon_render_data* data)
	{
		Bitmap source = (Bitmap)GCHandle.FromIntPtr(self->Bitmap).Target;
		float w = (float)(source.Width * scale), h = (float)(source.Height * scale);
		using (Bitmap target = new Bitmap(data->Width, data->Height, PixelFormat.Format24bppRgb))
		{
			using (Graphics g = Graphics.FromImage(target))
			using (ImageAttributes attributes = new ImageAttributes())
			{
				// Edge pixels keep their colour when scaled instead of fading into the background.
				attributes.SetWrapMode(WrapMode.TileFlipXY);
				g.InterpolationMode = InterpolationMode.HighQualityBilinear;
				g.PixelOffsetMode = PixelOffsetMode.Half;
				g.TranslateTransform(-left, -top);
				// After the turn the picture lies left of or above the origin; move it back.
				switch (self->Rotation)
				{
				case 90:
					g.TranslateTransform(h, 0);
					break;
				case 180:
					g.TranslateTransform(w, h);
					break;
				case 270:
					g.TranslateTransform(0, w);
					break;
				}
				g.RotateTransform(self->Rotation);
				g.ScaleTransform((float)scale, (float)scale);
				g.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
			}
			BitmapData bits = target.LockBits(new Rectangle(0, 0, data->Width, data->Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			for (int y = 0; y < data->Height; y++)
			{
				byte* from = (byte*)bits.Scan0 + y * bits.Stride;
				ushort* to = (ushort*)(data->Bits + y * data->Stride);
				for (int x = 0; x < data->Width * 3; x += 3)
				{
					to[x] = (ushort)(from[x + 2] * 257);
					to[x + 1] = (ushort)(from[x + 1] * 257);
					to[x + 2] = (ushort)(from[x] * 257);
				}
			}
			target.UnlockBits(bits);
		}
	}
}
