using System;
using System.Drawing;
using System.IO;
using System.Linq;
using pcu;
using Xunit;

// The image part of the engine on a 40 x 20 image: left half red, right half blue.
public unsafe class ImageTests : IDisposable
{
	private readonly string dir = Path.Combine(Path.GetTempPath(), "pcu-image-" + Guid.NewGuid().ToString("N"));
	private readonly string image;
	private readonly CPCRomeFrame* frame;
	private readonly int* cells;

	public ImageTests()
	{
		Directory.CreateDirectory(dir);
		image = Path.Combine(dir, "test.png");
		using (Bitmap bitmap = new Bitmap(40, 20))
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			g.Clear(Color.Red);
			g.FillRectangle(Brushes.Blue, 20, 0, 20, 20);
			bitmap.Save(image);
		}
		cells = (int*)Module1.@new(8);
		cells[0] = cells[1] = 0;
		frame = (CPCRomeFrame*)Module1.@new((ulong)sizeof(CPCRomeFrame));
		*frame = default;
		Module1.InitializeMutex(&frame->Mutex);
		Module1.InitializeImageParts(frame, cells, cells + 1);
	}

	public void Dispose()
	{
		Module1.DestroyRomeFrame(frame, 1u);
		Module1.delete(cells);
		Directory.Delete(dir, true);
	}

	private int Load(string path)
	{
		bool edited = true, adl = true, sidecar = true;
		fixed (char* p = path)
		{
			return Module1.LoadImageFile(frame, p, &edited, &adl, &sidecar);
		}
	}

	private (int, int, int) Size(double ratio, int w = 20, int h = 20)
	{
		int result = Module1.GetPreviewBitmapSize(frame, ratio, &w, &h);
		return (result, w, h);
	}

	[Fact]
	public void LoadReportsProgressAndSizesFollowRatioAndRotation()
	{
		Assert.NotEqual(0, Size(1).Item1);
		Assert.Equal(0, Load(image));
		Assert.Equal(100, cells[0]);
		Assert.Equal((0, 20, 10), Size(0));
		Assert.Equal((0, 20, 10), Size(0.5));
		Assert.Equal((0, 40, 20), Size(1));
		Assert.Equal((0, 80, 40), Size(2));
		Module1.SetAdjustmentRotation(frame, 90);
		Assert.Equal((0, 10, 20), Size(0));
		Assert.Equal((0, 20, 40), Size(1));
	}

	[Fact]
	public void CropIsClippedAndHistogramAndPixelsComeFromIt()
	{
		Assert.Null(Module1.GetPreviewBitmap(frame, 1, 0, 0, 10, 10, null));
		Load(image);
		using (Bitmap crop = Module1.GetPreviewBitmap(frame, 1, 30, 5, 50, 50, null))
		{
			Assert.Equal(new Size(10, 15), crop.Size);
			Assert.Equal(Color.Blue.ToArgb(), crop.GetPixel(3, 3).ToArgb());
		}
		MANAGED_HISTOGRAM_DATA histogram = Module1.GetHistogramData(frame);
		Assert.Equal(150u, histogram.B[255]);
		Assert.Equal(150u, histogram.R[0]);
		Assert.Equal(450L, histogram.All.Sum(n => (long)n));
		Assert.Equal(150u, histogram.Brightness[29]);
		Assert.Equal(0, Module1.GetPixelData(frame, 9, 14, out MANAGED_PIXEL_DATA pix));
		Assert.Equal((0, 0, 65535), (pix.red, pix.green, pix.blue));
		Assert.NotEqual(0, Module1.GetPixelData(frame, 10, 0, out pix));
		Assert.Null(pix);
	}

	[Fact]
	public void ThumbnailFitsItsLongestSide()
	{
		fixed (char* p = image)
		{
			Assert.Equal(0, Module1.CreateThumbnail(frame, 0x01000003, null, p, 16));
		}
		Assert.Equal(new Size(16, 8), Module1.GetThumbnail(frame, 0x01000003).Size);
	}

	[Fact]
	public void FileThatIsNotAnImageIsRefused()
	{
		string text = Path.Combine(dir, "not-an-image.png");
		File.WriteAllText(text, "not an image");
		fixed (char* p = text)
		{
			Assert.NotEqual(0, Module1.CanLoadImageFile(frame, p));
		}
		Assert.NotEqual(0, Load(text));
	}

	[Fact]
	public void PreviewAdjustmentsFollowTheTypeAndResetOnLoad()
	{
		Load(image);
		Module1.SetAdjustmentExposure(frame, 9.0);
		Module1.SetAdjustmentWhiteBalanceType(frame, 7);
		MANGAGE_ADJUSTMENT_PREVIEW_DATA data = Module1.GetAdjustmentPreview(frame);
		Assert.Equal(2.0, data.Exposure);
		Assert.Equal(5500.0, data.WhiteBalanceTemperature);
		Assert.Equal("IDS_PCU_WB_PRESET_5500K", data.availableTypeList.Single(i => i.WhiteBalanceType == 7).caption);
		Assert.Equal("IDS_PCU_ADL_OFF", data.availableADLList.Single(i => i.ADL == 1).caption);
		Load(image);
		data = Module1.GetAdjustmentPreview(frame);
		Assert.Equal((0.0, 0, 1), (data.Exposure, data.WhiteBalanceType, data.ADLUnchangedValue));
	}
}
