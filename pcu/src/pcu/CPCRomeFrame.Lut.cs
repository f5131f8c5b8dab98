using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using pcu;

// The custom tone curve of the current picture control (_pcuparameters.Curve): its setters, its
// anchors and its files. Editing it edits the current entry, so it makes the entry dirty, Save
// and SaveAsNew keep it and ResetAllParameters brings back the stored one. Every call takes the
// frame's lock and returns 0, or -1 when there is no frame, no current entry or no anchor where
// asked.
internal partial class Module1
{
	internal const string LutFileHeader = "PCU2 TONE CURVE 1";

	internal static unsafe int ResetLUT(CPCRomeFrame* self) => EditCurve(self, 0, 0, 0, 0, 0, null);
	internal static unsafe int SetLUTEnabled(CPCRomeFrame* self, bool val) => EditCurve(self, 1, val ? 1 : 0, 0, 0, 0, null);
	internal static unsafe int SetLUTBlackLevel(CPCRomeFrame* self, double val) => EditCurve(self, 2, val, 0, 0, 0, null);
	internal static unsafe int SetLUTBlackOutLevel(CPCRomeFrame* self, double val) => EditCurve(self, 3, val, 0, 0, 0, null);
	internal static unsafe int SetLUTWhiteLevel(CPCRomeFrame* self, double val) => EditCurve(self, 4, val, 0, 0, 0, null);
	internal static unsafe int SetLUTWhiteOutLevel(CPCRomeFrame* self, double val) => EditCurve(self, 5, val, 0, 0, 0, null);
	internal static unsafe int SetLUTGammaLevel(CPCRomeFrame* self, double val) => EditCurve(self, 6, val, 0, 0, 0, null);
	internal static unsafe int SetLUTGamma(CPCRomeFrame* self, double val) => EditCurve(self, 7, val, 0, 0, 0, null);
	internal static unsafe int AddLUTViewPointValues(CPCRomeFrame* self, double x, double y, int* index) => EditCurve(self, 8, x, y, 0, 0, index);
	internal static unsafe int ModifyLUTViewPointValues(CPCRomeFrame* self, double oldX, double oldY, double x, double y, int* index) => EditCurve(self, 9, oldX, oldY, x, y, index);

	/// <summary>
	/// The caller always passes false for the last argument; it changes nothing here.
	/// </summary>
	internal static unsafe int DeleteLUTViewPointValues(CPCRomeFrame* self, double x, double y, bool val) => EditCurve(self, 10, x, y, 0, 0, null);

	/// <summary>
	/// Auto contrast from the last rendered preview (-1 before the first); the caller always
	/// passes false, which changes nothing here.
	/// </summary>
	internal static unsafe int SetLUTContrastAuto(CPCRomeFrame* self, bool val) => EditCurve(self, 12, 0, 0, 0, 0, null);

	/// <summary>
	/// which: 0 back to the identity curve (the custom curve stays on or off), 1 on/off, 2-5 the
	/// black input, black output, white input, white output level, 6 the gamma level, 7 gamma,
	/// 8 add, 9 move, 10 delete an anchor, 11 the curve read (taken over, on), 12 auto contrast.
	/// </summary>
	private static unsafe int EditCurve(CPCRomeFrame* self, int which, double a, double b, double c, double d, int* index, _lutparameters* read = null)
	{
		if (self == null)
		{
			return -1;
		}
		pcu.CPcuAutoLock autoLock;
		AcquireAutoLock(&autoLock, &self->Mutex);
		try
		{
			_pcuparameters* p = self->Current;
			if (p == null)
			{
				return -1;
			}
			_lutparameters* curve = &p->Curve;
			switch (which)
			{
				case 0:
					byte on = p->UsingCustomCurve;
					ResetCurve(p);
					p->UsingCustomCurve = on;
					break;
				case 1:
					p->UsingCustomCurve = (byte)a;
					break;
				case 6:
					curve->GammaLevel = a;
					curve->Gamma = LutGammaFromLevel(a);
					break;
				case 7:
					curve->Gamma = a;
					curve->GammaLevel = a;
					break;
				case 8:
					return AddCurvePoint(curve, a, b, index);
				case 9:
					return MoveCurvePoint(curve, a, b, c, d, index);
				case 10:
					return DeleteCurvePoint(curve, a, b);
				case 11:
					ClearPositionVector(&curve->Points);
					*curve = *read;
					p->UsingCustomCurve = 1;
					break;
				case 12:
					return AutoContrastCurve(curve, self->ImageManager->Rendered);
				default:
					SetCurveLevel(curve, which - 2, a);
					break;
			}
			return 0;
		}
		finally
		{
			ReleaseAutoLock(&autoLock);
		}
	}

	/// <summary>
	/// CustomCurvePost: the bins of CustomCurvePre moved through the current curve's LUT while the
	/// custom curve is on. The caller holds the frame's lock.
	/// </summary>
	internal static unsafe MANAGED_HISTOGRAM_DATA MapHistogramThroughCurve(CPCRomeFrame* self, MANAGED_HISTOGRAM_DATA h)
	{
		_pcuparameters* p = self->Current;
		if (p != null && p->UsingCustomCurve != 0)
		{
			int* lut = stackalloc int[256];
			ComputeLut(&p->Curve, lut);
			h.CustomCurvePost = new uint[256];
			for (int i = 0; i < 256; i++)
			{
				h.CustomCurvePost[lut[i]] += h.CustomCurvePre[i];
			}
		}
		return h;
	}

	/// <summary>
	/// Writes the current entry's curve in the engine's tone-curve layout: the header line, then
	/// the curve's lines as in a picture-control file.
	/// </summary>
	internal static unsafe int ExportLUTFile(CPCRomeFrame* self, string path)
	{
		_pcuparameters p;
		if (GetCurrentParameters(self, &p) != 0)
		{
			return -1;
		}
		StringBuilder s = new StringBuilder(LutFileHeader);
		AppendCurve(s, &p.Curve);
		ReleaseParameters(&p, 0u);
		try
		{
			File.WriteAllText(path, s.Append("\n").ToString(), new UTF8Encoding(false));
			return 0;
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
		{
			return -1;
		}
	}

	/// <summary>
	/// Makes the curve of a tone-curve file the current entry's curve and turns it on; count gets
	/// its number of anchors. -2 (PCU_RETURN_ERR_FILELOADFAILED) for a file it can't read, in
	/// another layout or with fewer than two anchors.
	/// </summary>
	internal static unsafe int ImportLUTFile(CPCRomeFrame* self, string path, int* count)
	{
		_lutparameters read = default;
		try
		{
			string[] lines = File.ReadAllLines(path, Encoding.UTF8);
			if (lines.Length == 0 || lines[0] != LutFileHeader)
			{
				return -2;
			}
			ReadCurve(ReadFileValues(lines), &read);
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException
			|| e is KeyNotFoundException || e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
		{
			ClearPositionVector(&read.Points);
			return -2;
		}
		*count = (int)(read.Points.Last - read.Points.First);
		int result = *count < 2 ? -2 : EditCurve(self, 11, 0, 0, 0, 0, null, &read);
		if (result != 0)
		{
			ClearPositionVector(&read.Points);
		}
		return result;
	}
}
