// Stand-in for the C++ runtime pieces the native GARBELIA layer calls (operator new/delete, memcpy/memmove/memset, errno, atexit) over native heap memory.
using System;
using System.Runtime.InteropServices;

public abstract unsafe partial class CppRuntime
{
	private static int* errnoCell;

	public static void* @new(ulong size)
	{
		return (void*)Marshal.AllocHGlobal((IntPtr)(long)(size == 0 ? 1 : size));
	}

	public static void delete(void* block, ulong size)
	{
		if (block != null)
		{
			Marshal.FreeHGlobal((IntPtr)block);
		}
	}

	public static void memcpy(void* destination, void* source, ulong count)
	{
		Buffer.MemoryCopy(source, destination, count, count);
	}

	public static void memmove(void* destination, void* source, ulong count)
	{
		// Buffer.MemoryCopy copies overlapping ranges correctly.
		Buffer.MemoryCopy(source, destination, count, count);
	}

	public static void memset(void* destination, int value, ulong count)
	{
		byte* p = (byte*)destination;
		for (ulong i = 0; i < count; i++)
		{
			p[i] = (byte)value;
		}
	}

	/// <summary>
	/// One cell serves every thread here, while the C runtime keeps a separate errno per thread.
	/// </summary>
	public static int* _errno()
	{
		if (errnoCell == null)
		{
			errnoCell = (int*)Marshal.AllocHGlobal(sizeof(int));
			*errnoCell = 0;
		}
		return errnoCell;
	}

	public static void _invalid_parameter_noinfo()
	{
		// Throws here, while the C runtime calls its invalid-parameter handler, which ends the
		// process by default.
		throw new ArgumentException("Invalid parameter passed to a C runtime function.");
	}

	public static double fabs(double x)
	{
		return Math.Abs(x);
	}

	public static void _atexit_m(delegate*<void> function)
	{
		IntPtr target = (IntPtr)function;
		AppDomain.CurrentDomain.ProcessExit += (s, e) => ((delegate*<void>)target)();
	}
}
