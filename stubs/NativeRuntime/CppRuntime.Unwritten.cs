// Stand-in for C++ runtime functions (CRT, ATL) that the native GARBELIA layer calls; not yet given work they throw.
using System;
using System.Runtime.InteropServices;

public abstract unsafe partial class CppRuntime
{
	public static unsafe void __ExceptionPtrDestroy(void* a0)
	{
		throw new NotImplementedException();
	}

	public static unsafe IAtlStringMgr* AfxGetStringManager()
	{
		throw new NotImplementedException();
	}

	public static unsafe int MessageBoxW(HWND__* a0, char* a1, char* a2, uint a3)
	{
		throw new NotImplementedException();
	}

}
