/*
 * Exercises picture-control files through CdotNetRomeControl: exporting a stored or built-in
 * entry, importing it back into the store, reading parameters from a file without importing it,
 * and the failures for bad content, missing folders and unknown ids. The PicconStore collection
 * keeps these tests from running alongside the other tests that share the store.
 */
using System;
using System.IO;
using System.Linq;
using pcu;
using Xunit;

// Picture-control files (.NCP/.NP2) through CdotNetRomeControl: export, import and reading.
[Collection("PicconStore")]
public class PicconFileTests
{
	// The store's folder goes to the temporary one PicconStoreTests sets up.
	static PicconFileTests()
	{
		// Only the constructor's side effect is needed; the instance is discarded.
		new PicconStoreTests();
	}

	private static string TempFile(string text = null)
	{
		// GetTempFileName creates the file, so the path always exists; the text then overwrites
		// it.
		string path = Path.GetTempFileName();
		File.WriteAllText(path, text ?? "");
		return path;
	}

	[Fact]
	public void ExportThenImportKeepsEveryValue()
	{
		var rome = PicconStoreTests.Engine(5);
		PicconStoreTests.NewEntry(rome, "Toned");
		rome.SetComment("line one\nline two");
		rome.SetSharpening(5.25);
		rome.SetClarityAuto(true);
		rome.SetFilterType(3);
		rome.SetToning(2);
		rome.SetToningSaturation(6);
		rome.Save();
		string a = TempFile(), b = TempFile();
		Assert.Equal(PCURESULT.NCC_PARAMETERS_OK, rome.ExportPicconFile(rome.GetPicconParameters().PictureControlID, 2, null, a));
		// The exported text is edited to add a curve point, switch on the custom curve and set
		// gamma 1.5, so the round trip also covers values not written by the engine.
		File.WriteAllText(a, File.ReadAllText(a).Replace("POINTS=0,0;1,1", "POINTS=0,0;0.25,0.4;1,1").Replace("CUSTOMCURVE=0", "CUSTOMCURVE=1").Replace("GAMMA=1\n", "GAMMA=1.5\n"));

		Assert.Equal(PCURESULT.PCU_RETURN_SUCCESS, rome.ImportPicconFile(a));
		// The newest import is taken as the entry whose lower 24 id bits are highest; its top bits
		// must be 0x02000000.
		var imported = rome.GetStoredPictureControlList().OrderBy(p => p.PictureControlID & 0xFFFFFF).Last();
		Assert.Equal(new object[] { 0x02000000, "Toned", 5.25, 3, true }, new object[] { imported.PictureControlID & 0x0F000000, imported.Name, imported.Sharpening, imported.FilterType, imported.UsingCustomCurve });
		rome.ExportPicconFile(imported.PictureControlID, 2, null, b);
		// Exporting the imported entry must give back the edited text unchanged.
		Assert.Equal(File.ReadAllText(a), File.ReadAllText(b));
	}

	[Fact]
	public void ImportRefusesAnotherLayoutAndAMissingOptionalPictureControl()
	{
		var rome = new CdotNetRomeControl();
		int count = rome.GetStoredPictureControlList().Count;
		// Content that is not the text layout fails to load, as does a path inside a missing
		// folder.
		Assert.Equal(PCURESULT.PCU_RETURN_ERR_FILELOADFAILED, rome.ImportPicconFile(TempFile("NCP\u0001\u0002binary")));
		Assert.Equal(PCURESULT.PCU_RETURN_ERR_FILELOADFAILED, rome.ImportPicconFile(Path.Combine(Path.GetTempPath(), "none", "x.NCP")));
		string portrait = TempFile();
		rome.ExportPicconFile(2, 2, "", portrait);
		File.WriteAllText(portrait, File.ReadAllText(portrait).Replace("BASE=1\n", "BASE=1158\n"));
		// With its base changed to 1158 the file is refused as invalid data, and the store's count
		// stays the same.
		Assert.Equal(PCURESULT.PCU_RETURN_INVALID_DATA, rome.ImportPicconFile(portrait));
		Assert.Equal(count, rome.GetStoredPictureControlList().Count);

		MANAGED_PCU_PARAMETERS param = null;
		// Reading that file without importing still fills the parameters, marked not valid, with
		// the base kept.
		rome.GetPicconParametersFromFile(portrait, ref param);
		Assert.Equal(new object[] { false, 1158 }, new object[] { param.isValidParameters, param.BasePicconID });
	}

	[Fact]
	public void BuiltInExportsWithTheVersionAskedAndReadsBack()
	{
		var rome = new CdotNetRomeControl();
		string path = TempFile();
		// Built-in id 3 exported as version 1 reads back as Neutral, base 962, version 1.
		Assert.Equal(PCURESULT.NCC_PARAMETERS_OK, rome.ExportPicconFile(3, 1, null, path));
		MANAGED_PCU_PARAMETERS param = null;
		Assert.Equal(PCURESULT.PCU_SUCCESS, rome.GetPicconParametersFromFile(path, ref param));
		Assert.Equal(new object[] { true, "Neutral", 962, 1 }, new object[] { param.isValidParameters, param.Name, param.BasePicconID, param.ModifiedPictureControlVersion });

		MANAGED_PCU_PARAMETERS bad = null;
		// A header and version with nothing after them fail to load, and the ref stays null.
		Assert.Equal(PCURESULT.PCU_RETURN_ERR_FILELOADFAILED, rome.GetPicconParametersFromFile(TempFile("PCU2 PICTURE CONTROL 1\nVERSION=2\n"), ref bad));
		Assert.Null(bad);
	}

	[Fact]
	public void ExportFailsForAnUnknownIdOrAnUnwritablePath()
	{
		var rome = new CdotNetRomeControl();
		// An id with no entry and a path inside a missing folder each make the export fail.
		Assert.NotEqual(PCURESULT.NCC_PARAMETERS_OK, rome.ExportPicconFile(0x01FFFFFF, 1, null, TempFile()));
		Assert.NotEqual(PCURESULT.NCC_PARAMETERS_OK, rome.ExportPicconFile(2, 1, null, Path.Combine(Path.GetTempPath(), "none", "x.NCP")));

		// An import the store's folder can't be made for is an error, not a throw.
		string file = TempFile(), home = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		rome.ExportPicconFile(2, 1, null, file);
		// A file path as XDG_CONFIG_HOME leaves no folder to create under it; finally restores the
		// old value so later tests see the real setting.
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", TempFile());
		try
		{
			Assert.NotEqual(PCURESULT.PCU_RETURN_SUCCESS, rome.ImportPicconFile(file));
		}
		finally
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
		}
	}
}
