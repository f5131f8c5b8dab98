namespace pcu
{
	// The engine's lock: a critical section, set up by Module1.InitializeMutex.
	internal struct CPcuMutex { public _RTL_CRITICAL_SECTION Section; }
	// Holds the mutex it locked, for Module1.ReleaseAutoLock.
	internal unsafe struct CPcuAutoLock { public CPcuMutex* Mutex; }
}

internal partial class Module1
{
	internal static unsafe void LockMutex(pcu.CPcuMutex* self)
	{
		EnterCriticalSection(&self->Section);
	}

	internal static unsafe void UnlockMutex(pcu.CPcuMutex* self)
	{
		LeaveCriticalSection(&self->Section);
	}
}
