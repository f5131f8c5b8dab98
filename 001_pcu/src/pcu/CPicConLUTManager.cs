namespace pcu
{
	// A tone curve: anchors, input/output levels and gamma.
	internal struct _lutparameters
	{
		public byte isValidParameters;
		public std.ja Points;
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
	/// Makes param the current curve: its values and a copy of its anchors.
	/// </summary>
	internal static unsafe void meu(pcu.CPicConLUTManager* self, pcu._lutparameters* param)
	{
		if (param == &self->Current)
		{
			return;
		}
		ClearJa(&self->Current.Points);
		self->Current = *param;
		std.kj al = default;
		ulong count = (ulong)(param->Points.Last - param->Points.First);
		self->Current.Points.First = AllocatePositions(&al, count);
		self->Current.Points.Last = CopyPositions(param->Points.First, param->Points.Last, self->Current.Points.First, &al);
		self->Current.Points.End = self->Current.Points.Last;
	}
}
