// Replaces the C runtime and the C++/CLI module start-up the native half calls: the heap
// (malloc/free, operator new/delete), memmove, _hypot, the byte I/O of FILE streams, and the exit
// list (_atexit_m) with the module initialiser and its flag.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal static unsafe void* malloc(ulong size)
	{
		try
		{
			return (void*)Marshal.AllocHGlobal((IntPtr)(long)Math.Max(size, 1ul));
		}
		catch (OutOfMemoryException)
		{
			return null;
		}
	}

	internal static unsafe void free(void* p)
	{
		if (p != null)
		{
			Marshal.FreeHGlobal((IntPtr)p);
		}
	}

	internal static unsafe void* memmove(void* dest, void* src, ulong count)
	{
		Buffer.MemoryCopy(src, dest, count, count);
		return dest;
	}

	internal static double _hypot(double x, double y)
	{
		return Math.Sqrt(x * x + y * y);
	}

	/// <summary>
	/// operator new: a failed allocation throws through ThrowBadAlloc, so the result is never null.
	/// </summary>
	internal static unsafe void* @new(ulong size)
	{
		void* p = malloc(size);
		if (p == null)
		{
			ThrowBadAlloc();
		}
		return p;
	}

	internal static unsafe void delete(void* pointer)
	{
		free(pointer);
	}

	/// <summary>
	/// std::_Xbad_alloc.
	/// </summary>
	internal static void ThrowBadAlloc()
	{
		throw new OutOfMemoryException();
	}

	// FILE: Pushed holds the byte ungetc gave back plus one, 0 when there is none.
	internal static unsafe int fgetc(_iobuf* file)
	{
		if (file->Pushed != 0)
		{
			int c = file->Pushed - 1;
			file->Pushed = 0;
			return c;
		}
		return ((Stream)GCHandle.FromIntPtr(file->Stream).Target).ReadByte();
	}

	internal static unsafe int fputc(int c, _iobuf* file)
	{
		try
		{
			((Stream)GCHandle.FromIntPtr(file->Stream).Target).WriteByte((byte)c);
		}
		catch (IOException)
		{
			return -1;
		}
		return c & 0xFF;
	}

	internal static unsafe int ungetc(int c, _iobuf* file)
	{
		if (c == -1)
		{
			return -1;
		}
		file->Pushed = (c & 0xFF) + 1;
		return c & 0xFF;
	}

	// The exit list: run in reverse order of registration when the process ends.
	private static readonly List<IntPtr> exitList = new List<IntPtr>();

	internal static unsafe int _atexit_m(delegate*<void> function)
	{
		lock (exitList)
		{
			exitList.Add((IntPtr)function);
		}
		return 0;
	}

	/// <summary>
	/// The module initialiser: from its first call on, the exit list runs when the process ends.
	/// </summary>
	internal static void InitializeModuleCore()
	{
		lock (exitList)
		{
			if (!exitHooked)
			{
				AppDomain.CurrentDomain.ProcessExit += RunExitList;
				exitHooked = true;
			}
		}
	}

	private static bool exitHooked;

	private static unsafe void RunExitList(object sender, EventArgs e)
	{
		IntPtr[] functions;
		lock (exitList)
		{
			functions = exitList.ToArray();
			exitList.Clear();
		}
		for (int i = functions.Length - 1; i >= 0; i--)
		{
			((delegate*<void>)functions[i])();
		}
	}

	// Set once the module initialiser has run.
	internal static bool moduleInitialized;

	// The exit handlers of the translation units: they destroy the units' file-scope objects, and
	// the units compiled here have none.
	internal static void ExitCallback() { }
	internal static void ExitHandler() => ExitCallback();
	internal static void ExitHandler2() => ExitCallback();
	internal static void ExitHandlerAlt() => ExitCallback();
	internal static void ShutdownHandler() => ExitCallback();
	internal static void ExitHandler4() => ExitCallback();
	internal static void ShutdownHandler2() => ExitCallback();
	internal static void StreamCleanupHandler() => ExitCallback();
	internal static void ExitHandler3() => ExitCallback();
}
