// Stand-in for the ObjectARX native functions (acdb*/acut*/aced*) that the native GARBELIA layer calls; not yet given work they throw.
using System;
using System.Runtime.InteropServices;

public static unsafe partial class ObjectArx
{
	public static unsafe void acedCmdS(resbuf* a0, bool a1, long a2)
	{
		throw new NotImplementedException();
	}

	public static unsafe void acutRelRb(resbuf* a0)
	{
		throw new NotImplementedException();
	}

}
