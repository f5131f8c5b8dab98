using pcu;

// The native calls of the tone curve, which another part of the engine writes: until then each
// does nothing and reports an error (-1).
internal partial class Module1
{
	internal static unsafe int ResetLUT(CPCRomeFrame* self) => -1;
	internal static unsafe int SetLUTEnabled(CPCRomeFrame* self, bool val) => -1;
	internal static unsafe int SetLUTContrastAuto(CPCRomeFrame* self, bool val) => -1;
	internal static unsafe int DeleteLUTViewPointValues(CPCRomeFrame* self, double x, double y, bool val) => -1;
	internal static unsafe int SetLUTBlackLevel(CPCRomeFrame* self, double val) => -1;
	internal static unsafe int SetLUTBlackOutLevel(CPCRomeFrame* self, double val) => -1;
	internal static unsafe int SetLUTWhiteLevel(CPCRomeFrame* self, double val) => -1;
	internal static unsafe int SetLUTWhiteOutLevel(CPCRomeFrame* self, double val) => -1;
	internal static unsafe int SetLUTGammaLevel(CPCRomeFrame* self, double val) => -1;
	internal static unsafe int SetLUTGamma(CPCRomeFrame* self, double val) => -1;
}
