// Replaces the C++ standard library's exception internals the native half calls: ~exception,
// exception_ptr copy, the istream sentry's release, and the _Nil constant of the map's insert.
using System.Threading;

internal partial class Module1
{
	internal static std._Nil Nil;

	/// <summary>
	/// ~exception: frees the message when the exception owns it.
	/// </summary>
	internal static unsafe void DestructException(std.exception* self)
	{
		if (self->DoFree != 0)
		{
			delete(self->What);
		}
		self->What = null;
		self->DoFree = 0;
	}

	/// <summary>
	/// exception_ptr assignment: shares right's exception and lets go of the one held before.
	/// </summary>
	internal static unsafe void __ExceptionPtrCopy(std.exception_ptr* self, std.exception_ptr* right)
	{
		if (right->Rep != null)
		{
			Interlocked.Increment(ref right->Rep->Uses);
		}
		ReleaseShared(self->Rep);
		*self = *right;
	}

	/// <summary>
	/// ~_Sentry_base: the stand-in streams take no lock, so there is none to give back.
	/// </summary>
	internal static unsafe void DestructSentryBase(std.istream._Sentry_base* self)
	{
	}
}
