using System;
using pcu;

// The tone curve's arithmetic on a _lutparameters: anchors sorted by x, both axes 0..1. The curve
// runs through the anchors as a monotone cubic (it never overshoots an anchor's value) and stays
// flat beyond the first and last anchors. The black/white input and output levels are the box the
// anchors live in; gamma bends the output inside the box's output range.
internal partial class Module1
{
	internal static unsafe double LutSegmentSlope(_position* p, int k)
	{
		double h = p[k + 1].x - p[k].x;
		return h > 0.0 ? (p[k + 1].y - p[k].y) / h : 0.0;
	}

	/// <summary>
	/// The slope at anchor k: one-sided at the ends, a weighted harmonic mean of the two segment
	/// slopes inside, and 0 where the curve turns.
	/// </summary>
	internal static unsafe double LutAnchorSlope(_position* p, int n, int k)
	{
		if (k == 0 || k == n - 1)
		{
			return LutSegmentSlope(p, k == 0 ? 0 : n - 2);
		}
		double d0 = LutSegmentSlope(p, k - 1);
		double d1 = LutSegmentSlope(p, k);
		if (d0 * d1 <= 0.0)
		{
			return 0.0;
		}
		double h0 = p[k].x - p[k - 1].x;
		double h1 = p[k + 1].x - p[k].x;
		double w0 = 2.0 * h1 + h0;
		double w1 = h1 + 2.0 * h0;
		return (w0 + w1) / (w0 / d0 + w1 / d1);
	}

	internal static unsafe double LutCurveValue(_position* p, int n, double x)
	{
		if (n == 0)
		{
			return x;
		}
		if (x <= p[0].x || x >= p[n - 1].x)
		{
			return x <= p[0].x ? p[0].y : p[n - 1].y;
		}
		int k = 0;
		while (p[k + 1].x <= x)
		{
			k++;
		}
		double h = p[k + 1].x - p[k].x;
		double t = (x - p[k].x) / h;
		double m0 = LutAnchorSlope(p, n, k) * h;
		double m1 = LutAnchorSlope(p, n, k + 1) * h;
		double t2 = t * t;
		double t3 = t2 * t;
		return (2.0 * t3 - 3.0 * t2 + 1.0) * p[k].y + (t3 - 2.0 * t2 + t) * m0 + (3.0 * t2 - 2.0 * t3) * p[k + 1].y + (t3 - t2) * m1;
	}

	/// <summary>
	/// Fills 256 entries on a 0..255 scale. The curve's value is held inside the output levels,
	/// then gamma is applied to its place t between them as t^(1/gamma): gamma above 1 lightens
	/// the middle tones, and the black and white output levels stay where they are.
	/// </summary>
	internal static unsafe void ComputeLut(_lutparameters* c, int* lut)
	{
		int n = (int)(c->Points.Last - c->Points.First);
		double range = c->WhiteOutLevel - c->BlackOutLevel;
		for (int i = 0; i < 256; i++)
		{
			double t = range > 0.0 ? (LutCurveValue(c->Points.First, n, i / 255.0) - c->BlackOutLevel) / range : 0.0;
			t = Math.Pow(Math.Min(1.0, Math.Max(0.0, t)), 1.0 / c->Gamma);
			lut[i] = (int)Math.Min(255.0, Math.Max(0.0, Math.Round((c->BlackOutLevel + range * t) * 255.0)));
		}
	}

	/// <summary>
	/// Sets a level (which: 0 black input, 1 black output, 2 white input, 3 white output, the
	/// order of the fields). The anchors move with the box along that axis, in proportion, so the
	/// curve keeps its shape inside the new levels. A level stops 1e-6 short of its pair (the view
	/// shows levels on a 0..255 scale, where the two read as one): the box never empties, so levels
	/// that meet and part again give the anchors back where they were.
	/// </summary>
	internal static unsafe void SetCurveLevel(_lutparameters* c, int which, double val)
	{
		double* levels = &c->BlackLevel;
		int axis = which % 2;
		double low = levels[axis];
		double high = levels[2 + axis];
		levels[which] = which < 2 ? Math.Min(val, high - 1e-6) : Math.Max(val, low + 1e-6);
		double scale = high > low ? (levels[2 + axis] - levels[axis]) / (high - low) : 0.0;
		for (_position* p = c->Points.First; p < c->Points.Last; p++)
		{
			double* v = axis == 0 ? &p->x : &p->y;
			*v = levels[axis] + (*v - low) * scale;
		}
	}

	/// <summary>
	/// Auto contrast: the black and white input levels go to the brightness levels where the
	/// darkest and the lightest 0.5% of the rendered preview begin; -1 (nothing changed) before
	/// the first render or for a picture of one brightness.
	/// </summary>
	internal static unsafe int AutoContrastCurve(_lutparameters* c, CPCURenderedData* rendered)
	{
		if (rendered == null)
		{
			return -1;
		}
		uint[] h = GetRenderedHistogram(rendered).Brightness;
		ulong clip = (ulong)rendered->Width * (ulong)rendered->Height / 200ul;
		int black = 0, white = 255;
		ulong sum = h[0];
		while (black < 255 && sum <= clip)
		{
			sum += h[++black];
		}
		sum = h[255];
		while (white > 0 && sum <= clip)
		{
			sum += h[--white];
		}
		if (black >= white)
		{
			return -1;
		}
		SetCurveLevel(c, 0, black / 255.0);
		SetCurveLevel(c, 2, white / 255.0);
		return 0;
	}

	/// <summary>
	/// The gamma level is the tone-curve gamma slider's value, on the gamma's own scale (the
	/// slider runs 0.05..6, as the gamma box does): gamma follows from a level within that range,
	/// exactly, so a level read back and set again leaves the curve as it was.
	/// </summary>
	internal static double LutGammaFromLevel(double level)
	{
		return Math.Min(6.0, Math.Max(0.05, level));
	}

	/// <summary>
	/// The index of the anchor at (x, y), -1 when none. Coordinates that went through a float
	/// match within 1e-4; anchors are at least 1/255 apart in x.
	/// </summary>
	internal static unsafe int FindCurvePoint(_lutparameters* c, double x, double y)
	{
		for (ulong i = 0; i < (ulong)(c->Points.Last - c->Points.First); i++)
		{
			_position* a = GetPositionAt(&c->Points, i);
			if (Math.Abs(a->x - x) < 1e-4 && Math.Abs(a->y - y) < 1e-4)
			{
				return (int)i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Inserts an anchor in x order; index gets its place.
	/// </summary>
	internal static unsafe int AddCurvePoint(_lutparameters* c, double x, double y, int* index)
	{
		long n = c->Points.Last - c->Points.First;
		long k = 0;
		while (k < n && c->Points.First[k].x < x)
		{
			k++;
		}
		std.PositionAllocatorWrap al = default;
		_position* points = AllocatePositions(&al, (ulong)n + 1ul);
		CopyPositions(c->Points.First, c->Points.First + k, points, &al);
		points[k] = new _position { x = x, y = y };
		CopyPositions(c->Points.First + k, c->Points.Last, points + k + 1, &al);
		ClearPositionVector(&c->Points);
		c->Points.First = points;
		c->Points.Last = c->Points.End = points + n + 1;
		*index = (int)k;
		return 0;
	}

	/// <summary>
	/// Moves the anchor at (oldX, oldY) and keeps the x order; index gets its new place, -1 (and
	/// an error) when there is no anchor there.
	/// </summary>
	internal static unsafe int MoveCurvePoint(_lutparameters* c, double oldX, double oldY, double x, double y, int* index)
	{
		int k = FindCurvePoint(c, oldX, oldY);
		*index = k;
		if (k < 0)
		{
			return -1;
		}
		_position* p = c->Points.First;
		int n = (int)(c->Points.Last - p);
		for (; k > 0 && p[k - 1].x > x; k--)
		{
			p[k] = p[k - 1];
		}
		for (; k < n - 1 && p[k + 1].x < x; k++)
		{
			p[k] = p[k + 1];
		}
		p[k] = new _position { x = x, y = y };
		*index = k;
		return 0;
	}

	/// <summary>
	/// Deletes the anchor at (x, y); the first and last anchors stay (an error, as for no anchor
	/// there).
	/// </summary>
	internal static unsafe int DeleteCurvePoint(_lutparameters* c, double x, double y)
	{
		int k = FindCurvePoint(c, x, y);
		if (k <= 0 || k >= c->Points.Last - c->Points.First - 1)
		{
			return -1;
		}
		std.PositionAllocatorWrap al = default;
		CopyPositions(c->Points.First + k + 1, c->Points.Last, c->Points.First + k, &al);
		c->Points.Last--;
		return 0;
	}
}
