/*
 * Drives the image side of the engine through CdotNetRomeControl: loading a file, preview sizes
 * under zoom ratio and rotation, cropped previews, histograms, pixel reads, thumbnails and the
 * preview adjustment values. Each test gets a new engine from PicconStoreTests.Engine and a fresh
 * temporary folder holding the PNG that the constructor draws. Dispose releases the engine before
 * deleting the folder. Sharing the PicconStore collection keeps xUnit from running these in
 * parallel with the other tests that use that store.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using pcu;
using Xunit;

// The image part of the engine through CdotNetRomeControl, on a 40 x 20 image: left half red,
// right half blue.
[Collection("PicconStore")]
public class ImageTests : IDisposable
{
	/// <summary>
	/// The GUID keeps each test instance in a folder of its own.
	/// </summary>
	private readonly string dir = Path.Combine(Path.GetTempPath(), "pcu-image-" + Guid.NewGuid().ToString("N"));
	private readonly string image;
	private readonly CdotNetRomeControl rome = PicconStoreTests.Engine(2);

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
	}

	public void Dispose()
	{
		rome.Dispose();
		Directory.Delete(dir, true);
	}

	private PCURESULT Load(string path)
	{
		// The three flags are passed by ref; the tests read only the returned result.
		bool edited = true, adl = true, sidecar = true;
		return rome.LoadImageFile(path, ref edited, ref adl, ref sidecar);
	}

	private (PCURESULT, int, int) Size(double ratio)
	{
		int w = 20, h = 20;
		// The width and height are written back through the refs; the starting 20 x 20 is
		// overwritten on success.
		PCURESULT result = rome.GetPreviewBitmapSize(ratio, ref w, ref h);
		return (result, w, h);
	}

	[Fact]
	public void LoadReportsProgressAndSizesFollowRatioAndRotation()
	{
		// With no image loaded there is no size to report, so the call fails.
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, Size(1).Item1);
		rome.ClearProgress();
		Assert.Equal(PCURESULT.PCU_SUCCESS, Load(image));
		int loading = 0, rendering = 0;
		rome.GetProgress(ref loading, ref rendering);
		Assert.Equal(100, loading);
		// For the 40 x 20 image, ratio 0 gives the same 20 x 10 as 0.5, ratio 1 the full size, and
		// ratio 2 doubles it to 80 x 40.
		Assert.Equal((PCURESULT.PCU_SUCCESS, 20, 10), Size(0));
		Assert.Equal((PCURESULT.PCU_SUCCESS, 20, 10), Size(0.5));
		Assert.Equal((PCURESULT.PCU_SUCCESS, 40, 20), Size(1));
		Assert.Equal((PCURESULT.PCU_SUCCESS, 80, 40), Size(2));
		rome.SetAdjustmentRotation(90);
		// After a 90-degree rotation width and height swap: ratio 0 gives 10 x 20 and ratio 1
		// gives 20 x 40.
		Assert.Equal((PCURESULT.PCU_SUCCESS, 10, 20), Size(0));
		Assert.Equal((PCURESULT.PCU_SUCCESS, 20, 40), Size(1));
	}

	[Fact]
	public void CropIsClippedAndHistogramAndPixelsComeFromIt()
	{
		Assert.Null(rome.GetPreviewBitmap(1, 0, 0, 10, 10));
		Load(image);
		// The 50 x 50 area asked for at (30, 5) is clipped to the image, leaving 10 x 15, all in
		// the blue half.
		using (Bitmap crop = rome.GetPreviewBitmap(1, 30, 5, 50, 50))
		{
			Assert.Equal(new Size(10, 15), crop.Size);
			Assert.Equal(Color.Blue.ToArgb(), crop.GetPixel(3, 3).ToArgb());
		}
		// A compare render (the camera's own settings, here the red half) is not the preview the
		// histogram and the pixel values are read from.
		rome.GetPreviewBitmap(1, 0, 0, 10, 10, 0).Dispose();
		MANAGED_HISTOGRAM_DATA histogram = rome.GetHistogramData();
		// The histogram counts the 10 x 15 = 150 blue pixels of that crop: 150 at blue 255 and at
		// red 0, 3 x 150 = 450 over All, and all 150 at brightness 29.
		Assert.Equal(150u, histogram.B[255]);
		Assert.Equal(150u, histogram.R[0]);
		Assert.Equal(450L, histogram.All.Sum(n => (long)n));
		Assert.Equal(150u, histogram.Brightness[29]);
		// Pixels are asked for in the coordinates of the whole preview.
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.GetPixelData(39, 19, out MANAGED_PIXEL_DATA pix));
		// The corner (39, 19) reads as full 16-bit blue, 0 to 65535.
		Assert.Equal((0, 0, 65535), (pix.red, pix.green, pix.blue));
		// (29, 5) lies left of the crop's x range of 30 to 39, so the read fails and pix is null.
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.GetPixelData(29, 5, out pix));
		Assert.Null(pix);
	}

	[Fact]
	public void ThumbnailIsKeptWithTheEntryAtItsLongestSide()
	{
		int id = PicconStoreTests.NewEntry(rome, "Thumb");
		// A 16-pixel longest side turns the 40 x 20 image into 16 x 8; a fresh engine reading the
		// stored list still finds it.
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.CreateThumbnail(id, image, 16));
		Bitmap thumbnail = new CdotNetRomeControl().GetStoredPictureControlList().First(p => p.PictureControlID == id).Thumbnail;
		Assert.Equal(new Size(16, 8), thumbnail.Size);
	}

	[Fact]
	public void FileThatIsNotAnImageIsRefused()
	{
		string text = Path.Combine(dir, "not-an-image.png");
		File.WriteAllText(text, "not an image");
		// The .png name does not help: text content is refused both by the check and by the load.
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.CanLoadImageFile(text));
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, Load(text));
	}

	[Fact]
	public void PreviewAdjustmentsFollowTheTypeAndResetOnLoad()
	{
		Load(image);
		// Exposure 9.0 is read back as 2.0, and white balance type 7 as 5500 K with its caption
		// key.
		rome.SetAdjustmentExposure(9.0);
		rome.SetAdjustmentWhiteBalanceType(7);
		MANGAGE_ADJUSTMENT_PREVIEW_DATA data = rome.GetAdjustmentPreview();
		Assert.Equal(2.0, data.Exposure);
		Assert.Equal(5500.0, data.WhiteBalanceTemperature);
		Assert.Equal("IDS_PCU_WB_PRESET_5500K", data.availableTypeList.Single(i => i.WhiteBalanceType == 7).caption);
		Assert.Equal("IDS_PCU_ADL_OFF", data.availableADLList.Single(i => i.ADL == 1).caption);
		// A second load resets exposure to 0, the white balance type to 0 and the ADL unchanged
		// value to 1.
		Load(image);
		data = rome.GetAdjustmentPreview();
		Assert.Equal((0.0, 0, 1), (data.Exposure, data.WhiteBalanceType, data.ADLUnchangedValue));
	}
}
