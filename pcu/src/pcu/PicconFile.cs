using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using pcu;

// The engine's own layout of a picture-control file (.NCP, .NP2 and the store's files): the
// header line, then KEY=value lines (UTF-8, numbers in invariant culture, texts with \, CR and LF
// escaped as \\, \r, \n). BASE is the base code (1 STANDARD ... 1613 MONOCHROME), POINTS the
// curve anchors "x,y;x,y", THUMBNAIL a base64 PNG (optional).
internal partial class Module1
{
	internal const string PicconFileHeader = "PCU2 PICTURE CONTROL 1";
	private static readonly string[] ValueKeys = { "QUICKADJUST", "SHARPENING", "CLARITY", "CONTRAST", "BRIGHTNESS", "SATURATION", "HUE", "TONINGSATURATION" };
	private static readonly string[] AutoKeys = { "SHARPENINGAUTO", "CLARITYAUTO", "CONTRASTAUTO", "SATURATIONAUTO" };
	// The curve's six numbers lie one after another from BlackLevel on.
	private static readonly string[] CurveKeys = { "BLACKLEVEL", "BLACKOUTLEVEL", "WHITELEVEL", "WHITEOUTLEVEL", "GAMMA", "GAMMALEVEL" };

	/// <summary>
	/// Writes p as a file of the version with the comment; -1 when the path can't be written.
	/// </summary>
	internal static unsafe int WritePicconFile(_pcuparameters* p, int version, string comment, IntPtr thumbnail, string path)
	{
		CultureInfo c = CultureInfo.InvariantCulture;
		StringBuilder s = new StringBuilder(PicconFileHeader + "\n");
		s.Append("VERSION=" + version + "\nBASE=" + MapPicconToCode(null, p->BasePicconID) + "\nNAME=" + Escape(StringText(&p->Name)));
		s.Append("\nCOMMENT=" + Escape(comment) + "\nCOPYRIGHT=" + Escape(StringText(&p->Copyright)) + "\nPROCESS=" + p->Process);
		s.Append("\nDETAIL=" + p->IsDetailAdjustApplied + "\nFILTER=" + p->FilterType + "\nTONING=" + p->ToningType + "\nCUSTOMCURVE=" + p->UsingCustomCurve);
		for (int i = 0; i < ValueKeys.Length; i++)
		{
			s.Append("\n" + ValueKeys[i] + "=" + (&p->QuickAdjust)[i].Value.ToString("R", c));
		}
		for (int i = 0; i < AutoKeys.Length; i++)
		{
			s.Append("\n" + AutoKeys[i] + "=" + (&p->IsAutoSharpeningEnabled)[i]);
		}
		AppendCurve(s, &p->Curve);
		try
		{
			if (thumbnail != IntPtr.Zero)
			{
				MemoryStream png = new MemoryStream();
				((Bitmap)GCHandle.FromIntPtr(thumbnail).Target).Save(png, ImageFormat.Png);
				s.Append("\nTHUMBNAIL=" + Convert.ToBase64String(png.ToArray()));
			}
			File.WriteAllText(path, s.Append("\n").ToString(), new UTF8Encoding(false));
			return 0;
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
		{
			return -1;
		}
	}

	/// <summary>
	/// Reads a file into p (an empty record) with its version and thumbnail (a GCHandle or 0);
	/// -2 (PCU_RETURN_ERR_FILELOADFAILED), p left empty, for a file it can't read or in another
	/// layout.
	/// </summary>
	internal static unsafe int ReadPicconFile(CPCPicconDB* db, string path, _pcuparameters* p, int* version, IntPtr* thumbnail)
	{
		*p = default;
		*thumbnail = IntPtr.Zero;
		try
		{
			string[] lines = File.ReadAllLines(path, Encoding.UTF8);
			Dictionary<string, string> v = ReadFileValues(lines);
			int baseId = Array.FindIndex(BuiltInPiccons, id => MapPicconToCode(null, id) == int.Parse(v["BASE"], CultureInfo.InvariantCulture));
			*version = int.Parse(v["VERSION"], CultureInfo.InvariantCulture);
			if (lines.Length == 0 || lines[0] != PicconFileHeader || baseId < 0 || *version != 1 && *version != 2)
			{
				return -2;
			}
			_pcuparameters* read = NewParameters(BuiltInPiccons[baseId]);
			*p = *read;
			delete(read);
			SetStringText(&p->Name, Regex.Unescape(v["NAME"]));
			SetStringText(&p->Comment, Regex.Unescape(v["COMMENT"]));
			SetStringText(&p->Copyright, Regex.Unescape(v["COPYRIGHT"]));
			p->Process = int.Parse(v["PROCESS"], CultureInfo.InvariantCulture);
			p->IsDetailAdjustApplied = byte.Parse(v["DETAIL"], CultureInfo.InvariantCulture);
			p->FilterType = int.Parse(v["FILTER"], CultureInfo.InvariantCulture);
			p->ToningType = int.Parse(v["TONING"], CultureInfo.InvariantCulture);
			p->UsingCustomCurve = byte.Parse(v["CUSTOMCURVE"], CultureInfo.InvariantCulture);
			for (int i = 0; i < ValueKeys.Length; i++)
			{
				(&p->QuickAdjust)[i].Value = double.Parse(v[ValueKeys[i]], CultureInfo.InvariantCulture);
			}
			for (int i = 0; i < AutoKeys.Length; i++)
			{
				(&p->IsAutoSharpeningEnabled)[i] = byte.Parse(v[AutoKeys[i]], CultureInfo.InvariantCulture);
			}
			ReadCurve(v, &p->Curve);
			if (v.ContainsKey("THUMBNAIL"))
			{
				using (Bitmap b = new Bitmap(new MemoryStream(Convert.FromBase64String(v["THUMBNAIL"]))))
				{
					*thumbnail = GCHandle.ToIntPtr(GCHandle.Alloc(new Bitmap(b)));
				}
			}
			return 0;
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException
			|| e is KeyNotFoundException || e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
		{
			DestructParameters(p);
			*p = default;
			return -2;
		}
	}

	private static string Escape(string text)
	{
		return (text ?? "").Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
	}

	/// <summary>
	/// The KEY=value lines after the header line.
	/// </summary>
	internal static Dictionary<string, string> ReadFileValues(string[] lines)
	{
		Dictionary<string, string> v = new Dictionary<string, string>();
		for (int i = 1; i < lines.Length; i++)
		{
			int eq = lines[i].IndexOf('=');
			v[eq < 0 ? lines[i] : lines[i].Substring(0, eq)] = eq < 0 ? "" : lines[i].Substring(eq + 1);
		}
		return v;
	}

	/// <summary>
	/// The curve's lines: its six numbers, then POINTS.
	/// </summary>
	internal static unsafe void AppendCurve(StringBuilder s, _lutparameters* curve)
	{
		CultureInfo c = CultureInfo.InvariantCulture;
		for (int i = 0; i < CurveKeys.Length; i++)
		{
			s.Append("\n" + CurveKeys[i] + "=" + (&curve->BlackLevel)[i].ToString("R", c));
		}
		s.Append("\nPOINTS=");
		for (_position* a = curve->Points.First; a < curve->Points.Last; a++)
		{
			s.Append((a == curve->Points.First ? "" : ";") + a->x.ToString("R", c) + "," + a->y.ToString("R", c));
		}
	}

	/// <summary>
	/// Reads the curve's lines into curve, its anchors replaced; throws as the parsing does for
	/// a missing or malformed value.
	/// </summary>
	internal static unsafe void ReadCurve(Dictionary<string, string> v, _lutparameters* curve)
	{
		for (int i = 0; i < CurveKeys.Length; i++)
		{
			(&curve->BlackLevel)[i] = double.Parse(v[CurveKeys[i]], CultureInfo.InvariantCulture);
		}
		string[] points = v["POINTS"] == "" ? new string[0] : v["POINTS"].Split(';');
		ClearPositionVector(&curve->Points);
		std.PositionAllocatorWrap al = default;
		curve->Points.First = AllocatePositions(&al, (ulong)points.Length);
		curve->Points.Last = curve->Points.End = curve->Points.First + points.Length;
		for (int i = 0; i < points.Length; i++)
		{
			string[] xy = points[i].Split(',');
			curve->Points.First[i] = new _position { x = double.Parse(xy[0], CultureInfo.InvariantCulture), y = double.Parse(xy[1], CultureInfo.InvariantCulture) };
		}
	}
}

internal partial class Module1
{
	/// <summary>
	/// Writes entry id to path as a file of the version asked (a built-in entry takes any), with
	/// the comment (null: the entry's own); -1 for an unknown id or a path it can't write.
	/// </summary>
	internal static unsafe int ExportPicconFile(CPCRomeFrame* self, int id, int version, string comment, string path)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			CPCPicconDB._picconitem* item = FindPicconEntry(self->PicconDB, id);
			if (item == null)
			{
				return -1;
			}
			return WritePicconFile(item->Parameters, version, comment ?? StringText(&item->Parameters->Comment), item->Thumbnail, path);
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// Adds the picture control of a file as a new custom entry of the file's version with the
	/// next CreatedNumber, and writes it to the store; -2 (PCU_RETURN_ERR_FILELOADFAILED) for a
	/// file it can't read, -3 (PCU_RETURN_INVALID_DATA) when its base is an Optional Picture
	/// Control that is not installed.
	/// </summary>
	internal static unsafe int ImportPicconFile(CPCRomeFrame* self, string path)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			CPCPicconDB* db = self->PicconDB;
			_pcuparameters* p = AllocateParameters((std.ParametersAllocatorWrap*)null, 1ul);
			int version;
			IntPtr thumbnail;
			int result = ReadPicconFile(db, path, p, &version, &thumbnail);
			if (result == 0 && IsSpecialPiconBase(db, p->BasePicconID) && db->OptionalInstalled == 0)
			{
				DestructParameters(p);
				if (thumbnail != IntPtr.Zero)
				{
					GCHandle.FromIntPtr(thumbnail).Free();
				}
				result = -3;
			}
			if (result != 0)
			{
				delete(p);
				return result;
			}
			int id = NewPicconId(db, version);
			p->PictureControlID = id;
			return SavePicconItem(db, AddPicconItem(db, id, p, thumbnail));
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// Reads a file into dest (release it with ReleaseParameters(dest, 0)) as the version it
	/// holds, with its thumbnail's GCHandle or 0; isValidParameters is 0 when its Optional Picture
	/// Control is not installed. It touches nothing of the frame that changes, so it takes no
	/// lock.
	/// </summary>
	internal static unsafe int GetPicconParametersFromFile(CPCRomeFrame* self, string path, _pcuparameters* dest, IntPtr* thumbnail)
	{
		if (self == null)
		{
			return -1;
		}
		int version;
		int result = ReadPicconFile(self->PicconDB, path, dest, &version, thumbnail);
		if (result == 0)
		{
			PrepareParameters(self->PicconDB, dest, version);
			dest->isValidParameters = (byte)(IsSpecialPiconBase(self->PicconDB, dest->BasePicconID) && self->PicconDB->OptionalInstalled == 0 ? 0 : 1);
		}
		return result;
	}
}
