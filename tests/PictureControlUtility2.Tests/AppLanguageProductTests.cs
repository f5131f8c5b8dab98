/*
 * Tests the localized-string table PCULanguage loads from .nlf files, the parsing of
 * "name|type|version" product entries, the per-user product list ProductListManager keeps in the
 * registry, and the checks on export file-name characters. The registry test deletes its subkey
 * both before and after it runs, so it starts from an empty list and leaves nothing behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using PictureControlUtility2;
using Xunit;

public class AppLanguageProductTests
{
	[Fact]
	public void ShippedStringsLoadAndAMissingKeyReportsNotFound()
	{
		var lang = new pculang.PCULanguage();
		// LoadLocalizeStrings returns how many entries it read: over 100 for the shipped file, and
		// 0 for a missing file instead of a throw.
		Assert.True(lang.LoadLocalizeStrings("PCU2.nlf", "") > 100);
		Assert.Equal("{0} Picture Controls were selected, but only {1} more can be added.", lang.GetLocalizedString("IDS_PCU_ERROR_CUSTOMPC_OVERLIMIT"));
		// An unknown key returns text containing "not found" rather than null.
		Assert.Contains("not found", lang.GetLocalizedString("IDS_PCU_NO_SUCH_KEY"));
		Assert.Equal(0, lang.LoadLocalizeStrings("missing.nlf", ""));
	}

	[Fact]
	public void LaterFilesAddToTheTableAndTextKeepsEqualsSigns()
	{
		string file = Path.GetTempFileName();
		// Traced: "A=x=1" splits at the first '=' to give "x=1"; the empty line and "not a line"
		// (no '=') are skipped; "B=two\nlines" gets its escaped \n turned into a real newline; so
		// 2 entries.
		File.WriteAllText(file, "A=x=1\n\nnot a line\nB=two\\nlines\n");
		var lang = new pculang.PCULanguage();
		lang.LoadLocalizeStrings("pl.nlf", "");
		Assert.Equal(2, lang.LoadLocalizeStrings(file, ""));
		Assert.Equal("x=1", lang.GetLocalizedString("A"));
		Assert.Equal("two\nlines", lang.GetLocalizedString("B"));
		// A key from pl.nlf is still there after the second file, so later loads add to the table.
		Assert.Equal("Camera A|A1|1", lang.GetLocalizedString("IDE_PCU_P_00001"));
		File.Delete(file);
	}

	[Fact]
	public void ShippedProductEntriesParseToNameTypeAndVersion()
	{
		var lang = new pculang.PCULanguage();
		lang.LoadLocalizeStrings("pl.nlf", "");
		ProductInfo p = ProductListManager.ParseProduct(lang.GetLocalizedString("IDE_PCU_P_00003"));
		Assert.Equal("Camera C", p.ProductName);
		Assert.Equal("C2", p.ProductType);
		Assert.Equal(2, p.PicconVersion);
		// The miss text from an unknown key, and a version that is not a number, both make
		// ParseProduct return null.
		Assert.Null(ProductListManager.ParseProduct("IDE_PCU_P_00009 not found"));
		Assert.Null(ProductListManager.ParseProduct("Camera|X|two"));
	}

	[Fact]
	public void UserProductsAreAddedReadBackByANewInstanceAndDeleted()
	{
		Registry.CurrentUser.DeleteSubKeyTree(@"Software\Bellerio\Picture Control Utility 2\ProductList", false);
		var a = ProductListManager.ParseProduct("Camera A|A1|1");
		var c = ProductListManager.ParseProduct("Camera C|C2|2");
		new ProductListManager().AddUserProductListToRegistry(new List<ProductInfo>() { c, a });
		new ProductListManager().AddUserProductListToRegistry(new List<ProductInfo>() { a, null });

		List<ProductInfo> read = new ProductListManager().GetUserProductListFromRegistry();
		// c was added first, and a was added twice alongside a null, yet each comes back once in
		// insertion order.
		Assert.Equal(new[] { "Camera C:2", "Camera A:1" }, read.Select(p => p.ProductName + ":" + p.PicconVersion));

		new ProductListManager().DeleteUserProductFromRegistry(new List<ProductInfo>() { c });
		Assert.Equal(new[] { "Camera A" }, new ProductListManager().GetUserProductListFromRegistry().Select(p => p.ProductName));
		Registry.CurrentUser.DeleteSubKeyTree(@"Software\Bellerio\Picture Control Utility 2\ProductList", false);
	}

	[Fact]
	public void ExportFileNamesReplaceWhatWindowsRefuses()
	{
		// Traced: '/', ':', '*' and '?' each become '_' while the space is kept.
		Assert.Equal("A_B_C_ d_", PCUHelper.ReplaceInvalidFileChar("A/B:C* d?"));
		Assert.True(PCUHelper.CheckValidFileChar("Std 1.NP2"));
		Assert.False(PCUHelper.CheckValidFileChar("a|b"));
	}
}
