namespace pcu
{
	// One adjustable value of a picture control with its range.
	internal struct _pcuvalue { public double Value; public double Min; public double Max; public double Step; }

	// The values of one picture control (520 bytes).
	internal struct _pcuparameters
	{
		public int PictureControlID;
		public int BasePicconID;
		public int Process;
		public int ModifiedPictureControlVersion;
		public int RecordedPictureControlVersion;
		public byte isValidParameters;
		public byte isSelectable;
		public byte UsingCustomCurve;
		public byte IsDetailAdjustApplied;
		public std.@string Name;
		public std.@string Comment;
		public std.@string Copyright;
		public _pcuvalue QuickAdjust;
		public _pcuvalue Sharpening;
		public _pcuvalue Clarity;
		public _pcuvalue Contrast;
		public _pcuvalue Brightness;
		public _pcuvalue Saturation;
		public _pcuvalue Hue;
		public _pcuvalue ToningSaturation;
		public byte CanSetQuickAdjust;
		public byte CanSetClarity;
		public byte CanSetContrast;
		public byte CanSetBrightness;
		public byte CanSetSaturation;
		public byte CanSetHue;
		public byte CanSetToningSaturation;
		public byte CanSetFilter;
		public byte CanSetToning;
		public byte IsAutoSharpeningEnabled;
		public byte IsAutoClarityEnabled;
		public byte IsAutoContrastEnabled;
		public byte IsAutoSaturationEnabled;
		public int FilterType;
		public int ToningType;
		public std.FilterItemVector FilterList;
		public std.ToningItemVector ToningList;
		// The custom curve stored with the picture control.
		public _lutparameters Curve;
	}
}

internal partial class Module1
{
	/// <summary>
	/// Copy constructor: the plain values byte for byte, then fresh copies of the strings, the
	/// filter and toning lists and the curve.
	/// </summary>
	internal static unsafe void CopyConstructParameters(pcu._pcuparameters* self, pcu._pcuparameters* other)
	{
		*self = *other;
		self->Name = default;
		CopyAssignString(&self->Name, &other->Name);
		self->Comment = default;
		CopyAssignString(&self->Comment, &other->Comment);
		self->Copyright = default;
		CopyAssignString(&self->Copyright, &other->Copyright);
		std.FilterInfoAllocatorWrap filterAl = default;
		ulong count = (ulong)(other->FilterList.Last - other->FilterList.First);
		self->FilterList.First = AllocateFilterItems(&filterAl, count);
		self->FilterList.Last = CopyFilterItems(other->FilterList.First, other->FilterList.Last, self->FilterList.First, &filterAl);
		self->FilterList.End = self->FilterList.Last;
		std.ToningInfoAllocatorWrap toningAl = default;
		count = (ulong)(other->ToningList.Last - other->ToningList.First);
		self->ToningList.First = AllocateToningItems(&toningAl, count);
		self->ToningList.Last = CopyToningItems(other->ToningList.First, other->ToningList.Last, self->ToningList.First, &toningAl);
		self->ToningList.End = self->ToningList.Last;
		CopyCurve(&self->Curve, &other->Curve);
	}

	/// <summary>
	/// Destructor: frees the strings, the lists and the curve points.
	/// </summary>
	internal static unsafe void DestructParameters(pcu._pcuparameters* self)
	{
		ClearString(&self->Name);
		ClearString(&self->Comment);
		ClearString(&self->Copyright);
		ClearFilterItemVector(&self->FilterList);
		ClearToningItemVector(&self->ToningList);
		ClearPositionVector(&self->Curve.Points);
	}
}
