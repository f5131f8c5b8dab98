using pcu;

// The native calls of the tone curve, which another part of the engine writes: until then each
// does nothing and reports an error (-1).
internal partial class Module1
{
	internal static unsafe int SetLUTContrastAuto(CPCRomeFrame* self, bool val) => -1;
}
