// Replaces the ATL internals the native half calls: freeing the buffer an ATL holder (ATL.ho)
// owns.
internal partial class Module1
{
	internal static unsafe void gmu(ATL.ho* self)
	{
		free(self->Buffer);
		self->Buffer = null;
	}
}
