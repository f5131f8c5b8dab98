// Replaces the ATL internals the native half calls: freeing the buffer an ATL holder (ATL.CHeapPtr)
// owns.
internal partial class Module1
{
	internal static unsafe void FreeHeapPtr(ATL.CHeapPtr* self)
	{
		free(self->Buffer);
		self->Buffer = null;
	}
}
