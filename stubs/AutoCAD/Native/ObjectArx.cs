// Stand-in for the ObjectARX native functions with work in them: the current drawing's database and acutPrintf.
using System;
using System.Runtime.InteropServices;

public static unsafe partial class ObjectArx
{
	private static AcDbDatabase* currentDrawing;

	/// <summary>
	/// The database of the current drawing; one drawing is open for the life of the host.
	/// </summary>
	public static AcDbDatabase* acdbCurDwg()
	{
		if (currentDrawing == null)
		{
			currentDrawing = (AcDbDatabase*)Marshal.AllocHGlobal(8);
		}
		return currentDrawing;
	}

	public static void acutPrintf(char* format)
	{
		Console.Write(new string(format));
	}

	/// <summary>
	/// acutPrintf with one string argument; only the "%s" conversion is filled in.
	/// </summary>
	public static void acutPrintf(char* format, char* text)
	{
		Console.Write(new string(format).Replace("%s", new string(text)));
	}

	public static Acad.ErrorStatus acdbOpenObject(AcDbObject** pObj, AcDbObjectId id, AcDb.OpenMode mode, bool openErased)
	{
		throw new NotImplementedException();
	}
}
