namespace pcu
{
	// A tone curve: anchors, input/output levels and gamma.
	internal struct _lutparameters
	{
		public std.PositionVector Points;
		public double BlackLevel;
		public double BlackOutLevel;
		public double WhiteLevel;
		public double WhiteOutLevel;
		public double Gamma;
		public double GammaLevel;
	}

	// The custom curve of the current picture control.
	internal unsafe struct CPicConLUTManager
	{
		public INikonImageAdjustment_PictureControl* PictureControl;
		public _lutparameters Current;
	}
}

internal partial class Module1
{
	/// <summary>
	/// Makes param the current curve.
	/// </summary>
	internal static unsafe void SetCurrentCurve(pcu.CPicConLUTManager* self, pcu._lutparameters* param)
	{
		if (param != &self->Current)
		{
			ClearPositionVector(&self->Current.Points);
			CopyCurve(&self->Current, param);
		}
	}

	/// <summary>
	/// Copy constructor of a curve: the values and a copy of the anchors.
	/// </summary>
	internal static unsafe void CopyCurve(pcu._lutparameters* self, pcu._lutparameters* other)
	{
		*self = *other;
		std.PositionAllocatorWrap al = default;
		self->Points.First = AllocatePositions(&al, (ulong)(other->Points.Last - other->Points.First));
		self->Points.Last = CopyPositions(other->Points.First, other->Points.Last, self->Points.First, &al);
		self->Points.End = self->Points.Last;
	}
}
