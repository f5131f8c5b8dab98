/*
 * Tests the tone curve of the current picture control. The curve is defined by anchor points,
 * black, white and output levels, and a gamma, and it produces a 256-entry lookup table. Each test
 * edits the curve through one CdotNetRomeControl and checks both the anchors and sampled table
 * entries. Saving, file export/import and a loaded preview image show how the curve interacts with
 * the store and the histogram. The Collection attribute shares the store folder with
 * PicconStoreTests.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using pcu;
using Xunit;

// The tone curve of the current picture control through CdotNetRomeControl, called as
// ThreadControl calls it (anchors come as floats).
[Collection("PicconStore")]
public class ToneCurveTests
{
	static ToneCurveTests()
	{
		// Constructing one PicconStoreTests triggers its static constructor, so the store folder
		// is redirected even if this class runs first.
		new PicconStoreTests();
	}

	private static float[] Anchors(CdotNetRomeControl rome)
	{
		// Flattens the anchors into x,y pairs so whole curves can be compared as one array.
		return rome.GetLUTParameters().Points.SelectMany(p => new[] { p.X, p.Y }).ToArray();
	}

	[Fact]
	public void AnchorsAddMoveAndDeleteAndTheEntryKeepsThem()
	{
		var rome = PicconStoreTests.Engine(2);
		rome.SetLUTEnabled(true);
		// An untouched curve is the identity: entry i holds i.
		Assert.Equal(Enumerable.Range(0, 256), rome.GetLUTParameters().LUT);
		int index = -1;
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.AddLUTViewPointValues(0.5f, 0.75f, ref index));
		// Index 1 places the new point between the (0,0) and (1,1) end anchors.
		Assert.Equal(1, index);
		// 0.75 × 255 = 191.25, so either rounding is accepted.
		Assert.InRange(rome.GetLUTParameters().LUT[128], 191, 192);
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.ModifyLUTViewPointValues(0.5f, 0.75f, 0.25f, 0.125f, ref index));
		Assert.Equal(new[] { 0, 0, 0.25f, 0.125f, 1, 1 }, Anchors(rome));
		// 0.125 × 255 ≈ 31.9, with one step of slack each way.
		Assert.InRange(rome.GetLUTParameters().LUT[64], 31, 33);
		// No anchor sits at the old position any more, so the move fails and the index is set to
		// -1.
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.ModifyLUTViewPointValues(0.5f, 0.75f, 0.6f, 0.6f, ref index));
		Assert.Equal(-1, index);
		// End anchors cannot be deleted.
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.DeleteLUTViewPointValues(0, 0));

		int id = PicconStoreTests.NewEntry(rome, "Curved");
		var saved = PicconStoreTests.Engine(id);
		Assert.True(saved.GetPicconParameters().UsingCustomCurve);
		Assert.Equal(new[] { 0, 0, 0.25f, 0.125f, 1, 1 }, Anchors(saved));
		// Removing the middle anchor turns the table back into the identity and marks the saved
		// entry dirty.
		Assert.Equal(PCURESULT.PCU_SUCCESS, saved.DeleteLUTViewPointValues(0.25f, 0.125f));
		bool dirty = false;
		saved.GetIsCurrentPicconDirty(ref dirty);
		Assert.True(dirty);
		Assert.Equal(Enumerable.Range(0, 256), saved.GetLUTParameters().LUT);
		saved.ResetAllParameters();
		// Reset brings back the saved three anchors.
		Assert.Equal(3, saved.GetLUTParameters().Points.Length);
	}

	[Fact]
	public void LevelsAndGammaShapeTheLutAndResetUndoesThem()
	{
		var rome = PicconStoreTests.Engine(2);
		int index = 0;
		rome.AddLUTViewPointValues(0.5f, 0.5f, ref index);
		rome.SetLUTBlackOutLevel(0.2);
		rome.SetLUTBlackLevel(0.2);
		rome.SetLUTWhiteLevel(0.6);
		var lut = rome.GetLUTParameters();
		// Inputs span the black and white levels 0.2–0.6, so the middle anchor's x of 0.5 becomes
		// 0.4. Outputs span 0.2–1, so its y of 0.5 becomes 0.6.
		Assert.Equal(new[] { 0.2f, 0.2f, 0.4f, 0.6f, 0.6f, 1 }, lut.Points.SelectMany(p => new[] { p.X, p.Y }));
		// 0.2 × 255 = 51 is the black output, and inputs from 0.6 × 255 = 153 upward clip to 255.
		Assert.Equal(new[] { 51, 51, 255, 255 }, new[] { lut.LUT[0], lut.LUT[51], lut.LUT[153], lut.LUT[255] });
		// Input 102 (0.4) maps to about 0.6 × 255 = 153.
		Assert.InRange(lut.LUT[102], 152, 154);

		rome.SetLUTGamma(2);
		lut = rome.GetLUTParameters();
		Assert.Equal(2.0, lut.GammaLevel);
		// Gamma 2 lifts the midtones above the 153 seen before.
		Assert.True(lut.LUT[102] > 180);
		// The gamma slider's level is the gamma itself: set back, it gives the same gamma.
		rome.SetLUTGammaLevel(0.07);
		Assert.Equal(0.07, rome.GetLUTParameters().Gamma);

		rome.ResetLUT();
		lut = rome.GetLUTParameters();
		// Reset clears the levels and leaves only the two end anchors.
		Assert.Equal(new object[] { 0.0, 1.0, 2 }, new object[] { lut.BlackLevel, lut.WhiteLevel, lut.Points.Length });
		Assert.Equal(Enumerable.Range(0, 256), lut.LUT);
	}

	[Fact]
	public void LevelsThatMeetAndPartAgainGiveTheCurveBack()
	{
		var rome = PicconStoreTests.Engine(2);
		int index = 0;
		rome.AddLUTViewPointValues(0.34f, 0.14f, ref index);
		var before = rome.GetLUTParameters();
		// Black input dragged onto white input, as the view allows: a step at white.
		rome.SetLUTBlackLevel(1.0);
		var met = rome.GetLUTParameters().LUT;
		// With black and white inputs both at 1, the table jumps from 0 straight to 255 at the
		// last entry.
		Assert.Equal(new[] { 0, 255 }, new[] { met[254], met[255] });
		rome.SetLUTBlackLevel(0.0);
		rome.SetLUTWhiteOutLevel(0.0);
		rome.SetLUTWhiteOutLevel(1.0);
		var after = rome.GetLUTParameters();
		// The anchor passed through degenerate level settings and must come back exactly where it
		// started.
		Assert.Equal(Anchors(rome), before.Points.SelectMany(p => new[] { p.X, p.Y }));
		Assert.Equal(before.LUT, after.LUT);
	}

	[Fact]
	public void TheViewModelsCurveAnnouncesItsAnchorsOnlyWhenTheyMove()
	{
		// Its announcement queues a curve refresh that reads the anchors again: the same anchors
		// must end that, or refresh and render would run for ever.
		var curve = new PictureControlUtility2.LUTParameters();
		var names = new System.Collections.Generic.List<string>();
		curve.PropertyChanged += (s, e) => names.Add(e.PropertyName);
		curve.AnchorPointList = new[] { new PCUPoint(0, 0), new PCUPoint(1, 1) }.ToList();
		curve.AnchorPointList = new[] { new PCUPoint(0, 0), new PCUPoint(1, 1) }.ToList();
		curve.AnchorPointList = new[] { new PCUPoint(0, 0), new PCUPoint(0.5f, 0.6f), new PCUPoint(1, 1) }.ToList();
		// Only the first and third assignments change the anchors, so only they raise the event.
		Assert.Equal(new[] { "AnchorPointList", "AnchorPointList" }, names);
	}

	[Fact]
	public void CurveFileExportThenImportGivesTheSameCurveAndAnotherLayoutIsRefused()
	{
		var rome = PicconStoreTests.Engine(3);
		int index = 0, count = 0;
		rome.AddLUTViewPointValues(0.3f, 0.4f, ref index);
		rome.SetLUTWhiteOutLevel(0.9);
		rome.SetLUTGamma(1.7);
		var before = rome.GetLUTParameters();
		string path = Path.GetTempFileName();
		// Export returns NCC_PARAMETERS_OK as its success code, not PCU_SUCCESS.
		Assert.Equal(PCURESULT.NCC_PARAMETERS_OK, rome.ExportLUTFile(path));

		var other = PicconStoreTests.Engine(4);
		Assert.Equal(PCURESULT.NCC_PARAMETERS_OK, other.ImportLUTFile(path, ref count));
		var after = other.GetLUTParameters();
		// Three anchors: the two ends plus the one added above.
		Assert.Equal(3, count);
		Assert.True(other.GetPicconParameters().UsingCustomCurve);
		Assert.Equal(Anchors(rome), Anchors(other));
		Assert.Equal(new[] { before.WhiteOutLevel, before.Gamma, before.GammaLevel }, new[] { after.WhiteOutLevel, after.Gamma, after.GammaLevel });
		Assert.Equal(before.LUT, after.LUT);

		string picture = Path.GetTempFileName();
		rome.ExportPicconFile(2, 2, "", picture);
		// A picture-control file is not a curve file and is refused.
		Assert.Equal(PCURESULT.PCU_RETURN_ERR_FILELOADFAILED, other.ImportLUTFile(picture, ref count));
		// Keeps the curve file's text before POINTS= and gives it a single point, which import
		// refuses.
		File.WriteAllText(picture, File.ReadAllText(path).Split(new[] { "POINTS=" }, 0)[0] + "POINTS=0,0\n");
		Assert.Equal(PCURESULT.PCU_RETURN_ERR_FILELOADFAILED, other.ImportLUTFile(picture, ref count));
		// Failed imports leave the previously imported curve untouched.
		Assert.Equal(after.LUT, other.GetLUTParameters().LUT);
	}

	[Fact]
	public void AutoContrastAndTheHistogramAfterTheCurveFollowThePreview()
	{
		var rome = PicconStoreTests.Engine(2);
		// Auto contrast fails while no image is loaded.
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.SetLUTContrastAuto(false));
		string image = Path.ChangeExtension(Path.GetTempFileName(), ".png");
		// The left half is gray 64 and the right half gray 192, 400 pixels each.
		using (Bitmap bitmap = new Bitmap(40, 20))
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			g.Clear(Color.FromArgb(64, 64, 64));
			g.FillRectangle(new SolidBrush(Color.FromArgb(192, 192, 192)), 20, 0, 20, 20);
			bitmap.Save(image);
		}
		bool edited = false, adl = false, sidecar = false;
		rome.LoadImageFile(image, ref edited, ref adl, ref sidecar);
		// Rendering a preview is what fills the histogram.
		rome.GetPreviewBitmap(1, 0, 0, 40, 20).Dispose();
		// With the curve disabled, the histograms before and after it are the same.
		Assert.Equal(rome.GetHistogramData().CustomCurvePre, rome.GetHistogramData().CustomCurvePost);

		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.SetLUTContrastAuto(false));
		rome.SetLUTEnabled(true);
		var lut = rome.GetLUTParameters();
		// Auto contrast sets the black and white levels to the image's darkest and lightest
		// values.
		Assert.Equal(new[] { 64 / 255.0, 192 / 255.0 }, new[] { lut.BlackLevel, lut.WhiteLevel });
		var histogram = rome.GetHistogramData();
		// The two grays become full black and full white after the curve.
		Assert.Equal(new[] { 400u, 400u, 400u, 400u }, new[] { histogram.CustomCurvePre[64], histogram.CustomCurvePre[192], histogram.CustomCurvePost[0], histogram.CustomCurvePost[255] });
	}
}
