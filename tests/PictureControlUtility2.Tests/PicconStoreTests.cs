/*
 * Tests the picture-control store by driving CdotNetRomeControl instances directly. Engine and
 * NewEntry are shared with ToneCurveTests. A new instance is created whenever a test needs to see
 * what was persisted rather than what one instance holds. The static constructor must run before
 * any instance is built, because it decides where the store lives.
 */
using System;
using System.IO;
using System.Linq;
using pcu;
using Xunit;

// The picture-control store through CdotNetRomeControl, called as ThreadControl calls it. The
// store's folder (under ApplicationData) goes to a fresh temporary folder for the test run.
[Collection("PicconStore")]
public class PicconStoreTests
{
	/// <summary>
	/// Runs once, before the class is first used. The Guid gives every run an empty folder, so
	/// entries saved by earlier runs cannot change the startup list or the next-id arithmetic.
	/// </summary>
	static PicconStoreTests()
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "pcu-tests-" + Guid.NewGuid().ToString("N")));
	}

	/// <summary>
	/// The selection is asserted so that a bad id fails here. The version result is not checked; a
	/// fresh instance has no unsaved changes to warn about.
	/// </summary>
	internal static CdotNetRomeControl Engine(int picture, int version = 2)
	{
		CdotNetRomeControl rome = new CdotNetRomeControl();
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.SetPictureControl(picture));
		rome.SetPicconVersion(version);
		return rome;
	}

	/// <summary>
	/// The id returned is also the instance's new current entry. The name is set after that entry
	/// exists.
	/// </summary>
	internal static int NewEntry(CdotNetRomeControl rome, string name)
	{
		int id;
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.SaveAsNew(2, out id));
		rome.SetName(name);
		return id;
	}

	[Fact]
	public void StoredListAtStartHasEveryBuiltInForBothVersions()
	{
		var list = new CdotNetRomeControl().GetStoredPictureControlList();
		foreach (int version in new[] { 1, 2 })
		{
			// Ids below 0x01000000 count as built-ins here. Their base ids must come back in
			// exactly this order for each version.
			var codes = list.Where(p => p.ModifiedPictureControlVersion == version && p.PictureControlID < 0x01000000).Select(p => p.BasePicconID);
			Assert.Equal(new[] { 1, 962, 195, 1613, 20, 981, 214, 654 }, codes);
		}
		// This built-in is listed for version 1 but cannot be chosen there.
		Assert.False(list.Single(p => p.BasePicconID == 654 && p.ModifiedPictureControlVersion == 1).isSelectable);
	}

	[Fact]
	public void SelectAdjustSaveAndReadBackInANewInstance()
	{
		var rome = Engine(2);
		int id = NewEntry(rome, "Sharp");
		// Starts true so the assertion proves the getter actually wrote false.
		bool dirty = true;
		rome.GetIsCurrentPicconDirty(ref dirty);
		Assert.False(dirty);
		rome.SetSharpening(7);
		rome.SetContrastAuto(true);
		rome.GetIsCurrentPicconDirty(ref dirty);
		Assert.True(dirty);
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.Save());
		rome.GetIsCurrentPicconDirty(ref dirty);
		Assert.False(dirty);

		// A second instance can only see these values through the store, which shows that Save
		// persisted them.
		var stored = Engine(id).GetPicconParameters();
		Assert.Equal(new object[] { "Sharp", 7.0, true, 1 }, new object[] { stored.Name, stored.Sharpening, stored.IsAutoContrastEnabled, stored.BasePicconID });
	}

	[Fact]
	public void SaveAsNewNamesAndCommentsTheNewCurrentEntry()
	{
		var rome = Engine(5);
		// New ids take the largest low 24 bits in the list plus one, tagged 0x02000000; if that
		// largest value is 8, the id is 0x02000009.
		int last = rome.GetStoredPictureControlList().Max(p => p.PictureControlID & 0xFFFFFF);
		int id = NewEntry(rome, "Mono");
		rome.SetComment("grainy");
		Assert.Equal(0x02000000 | (last + 1), id);
		Assert.Equal(id, rome.GetPicconParameters().PictureControlID);

		var entry = new CdotNetRomeControl().GetStoredPictureControlList().Single(p => p.PictureControlID == id && p.ModifiedPictureControlVersion == 2);
		Assert.Equal(new object[] { "Mono", "grainy", 1613 }, new object[] { entry.Name, entry.Comment, entry.BasePicconID });
		// A version-2 save also shows up as a selectable version-1 entry.
		Assert.True(new CdotNetRomeControl().GetStoredPictureControlList().Single(p => p.PictureControlID == id && p.ModifiedPictureControlVersion == 1).isSelectable);
	}

	[Fact]
	public void BuiltInEntriesKeepTheirNameAndCannotBeSavedOrDeleted()
	{
		var rome = Engine(3);
		rome.SetName("Other");
		rome.SetSharpening(1);
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.Save());
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.DeletePiccon(3));
		// A fresh instance shows the built-in's stored name, unaffected by the rejected edits
		// above.
		Assert.Equal("Neutral", Engine(3).GetPicconParameters().Name);
	}

	[Fact]
	public void DeleteRemovesTheEntryForGood()
	{
		var rome = Engine(2);
		int id = NewEntry(rome, "Gone");
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.DeletePiccon(id));
		// Deleting the current entry leaves the instance with no valid parameters.
		Assert.False(rome.GetPicconParameters().isValidParameters);
		Assert.DoesNotContain(new CdotNetRomeControl().GetStoredPictureControlList(), p => p.PictureControlID == id);
	}

	[Fact]
	public void AfterDisposeEveryCallReportsAnError()
	{
		var rome = Engine(2);
		rome.Dispose();
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.SetPictureControl(2));
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.SetSharpening(1));
		Assert.False(rome.GetPicconParameters().isValidParameters);
		Assert.Null(rome.GetStoredPictureControlList());
		int loading = 0, rendering = 0;
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.GetProgress(ref loading, ref rendering));
		// A second Dispose must not throw.
		rome.Dispose();
	}

	[Fact]
	public void MultiSelectionKeepsTheCurrentEntryAndZeroIsStandard()
	{
		// With -1 selected there are no valid parameters and edits are refused.
		var rome = Engine(-1);
		Assert.False(rome.GetPicconParameters().isValidParameters);
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.SetHue(1));
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.SetPictureControl(0));
		rome.SetHue(1);
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.SetPictureControl(-1));
		Assert.Equal(new object[] { 1, 0.0 }, new object[] { rome.GetPicconParameters().BasePicconID, rome.GetPicconParameters().Hue });
		// No entry has this id, so the selection fails.
		Assert.NotEqual(PCURESULT.PCU_SUCCESS, rome.SetPictureControl(0x02FFFFFF));
	}

	[Fact]
	public void VersionChangeWarnsOfUnsavedChangesAndSetsTheSteps()
	{
		var rome = Engine(2);
		Assert.Equal(0.25, rome.GetPicconParameters().Contrast_step);
		rome.SetContrast(1);
		// Result 1 is the unsaved-changes warning, raised by the edit above; the contrast step
		// still switches to version 1's.
		Assert.Equal((PCURESULT)1, rome.SetPicconVersion(1));
		Assert.Equal(1.0, rome.GetPicconParameters().Contrast_step);
		// Clearing the edits is what lets the switch back return success.
		rome.ResetAllParameters();
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.SetPicconVersion(2));
	}

	[Fact]
	public void ValuesStayInTheirRangeAndQuickAdjustMovesTheStoredOnes()
	{
		var rome = Engine(2);
		// 10 is outside the range, so Hue is stored as 3.
		rome.SetHue(10);
		rome.SetQuickAdjust(1);
		var p = rome.GetPicconParameters();
		Assert.Equal(new[] { 3.0, 4.0, 1.0, 1.0 }, new[] { p.Hue, p.Sharpening, p.Contrast, p.Saturation });
		rome.SetQuickAdjust(0);
		// Quick adjust 0 returns Sharpening to the stored 3.
		Assert.Equal(3.0, rome.GetPicconParameters().Sharpening);

		// Saved with quick adjust on: the app's reset of quick adjust to 0 leaves the entry unmodified.
		rome.SetQuickAdjust(1);
		NewEntry(rome, "Quick");
		rome.SetQuickAdjust(0);
		bool dirty = true;
		rome.GetIsCurrentPicconDirty(ref dirty);
		// The entry was saved with Sharpening 4, so removing quick adjust keeps 4 and does not
		// mark it dirty.
		Assert.Equal(new object[] { false, 4.0 }, new object[] { dirty, rome.GetPicconParameters().Sharpening });
	}

	[Fact]
	public void MonochromeOffersFilterAndToningInsteadOfColour()
	{
		var p = Engine(5).GetPicconParameters();
		Assert.Equal(new object[] { true, true, false, false }, new object[] { p.CanSetFilter, p.CanSetToning, p.CanSetSaturation, p.CanSetHue });
		Assert.Equal(new[] { "Off", "Yellow", "Orange", "Red", "Green" }, p.FilterList.Select(f => f.caption));
		Assert.Equal(10, p.ToningList.Count());
		// Picture 2 is not monochrome, so it has no filter choices.
		Assert.Empty(Engine(2).GetPicconParameters().FilterList);
	}
}
