// The plug-in's own store of drawing defaults (PL3DefaultValues): one object per drawing, opened by OpenDefaultValues, closed by CloseObject, held in native memory; plus the unit and document-lock functions of LRCInterface.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The defaults object a drawing keeps (units, text offsets, flags). Its accessors
/// read and write its fields while it is open.
/// </summary>
internal unsafe struct PL3DefaultValues
{
	internal int units;

	internal int unitsRevit;

	[MarshalAs(UnmanagedType.U1)]
	internal bool flagC;

	internal double angle;

	internal double xOffset;

	internal double yOffset;

	internal double zOffsetTop;

	internal double zOffsetBottom;

	internal double height;
}

internal unsafe partial class Module1
{
	internal static int iUnits;

	internal static bool bUnitSet;

	/// <summary>
	/// The defaults object of each drawing, keyed by the drawing's database.
	/// </summary>
	private static readonly Dictionary<IntPtr, IntPtr> defaultsByDrawing = new Dictionary<IntPtr, IntPtr>();

	/// <summary>
	/// Objects opened and not yet closed, with the mode they were opened in.
	/// </summary>
	private static readonly Dictionary<IntPtr, AcDb.OpenMode> openObjects = new Dictionary<IntPtr, AcDb.OpenMode>();

	/// <summary>
	/// The locks taken on the current document, released last first.
	/// </summary>
	private static readonly Stack<Autodesk.AutoCAD.ApplicationServices.DocumentLock> documentLocks = new Stack<Autodesk.AutoCAD.ApplicationServices.DocumentLock>();

	/// <summary>
	/// Opens the current drawing's defaults object. A drawing that never stored defaults has none
	/// to read (null), and gets one when first opened for write. An object already open for write,
	/// or asked for write while open, can't be opened again (null).
	/// </summary>
	internal static PL3DefaultValues* OpenDefaultValues(AcDb.OpenMode mode)
	{
		IntPtr drawing = (IntPtr)acdbCurDwg();
		if (!defaultsByDrawing.TryGetValue(drawing, out IntPtr block))
		{
			if (mode != AcDb.OpenMode.kForWrite)
			{
				return null;
			}
			block = (IntPtr)@new((ulong)sizeof(PL3DefaultValues));
			memset((void*)block, 0, (ulong)sizeof(PL3DefaultValues));
			defaultsByDrawing[drawing] = block;
		}
		if (openObjects.TryGetValue(block, out AcDb.OpenMode openMode) && (openMode == AcDb.OpenMode.kForWrite || mode == AcDb.OpenMode.kForWrite))
		{
			return null;
		}
		openObjects[block] = mode;
		return (PL3DefaultValues*)block;
	}

	/// <summary>
	/// AcDbObject::close: the object is no longer open.
	/// </summary>
	internal static void CloseObject(AcDbObject* obj)
	{
		openObjects.Remove((IntPtr)obj);
	}

	internal static int ReadUnits(PL3DefaultValues* defaults)
	{
		return defaults->units;
	}

	internal static int ReadUnitsRevit(PL3DefaultValues* defaults)
	{
		return defaults->unitsRevit;
	}

	internal static bool ReadUnitsSetFlag(PL3DefaultValues* defaults)
	{
		return defaults->flagC;
	}

	internal static void WriteUnitsSetFlag(PL3DefaultValues* defaults, bool* bval)
	{
		defaults->flagC = *bval;
	}

	internal static void WriteTextDefaults(PL3DefaultValues* defaults, double angle, double xOffset, double yOffset, double zOffsetTop, double zOffsetBottom, double height)
	{
		defaults->angle = angle;
		defaults->xOffset = xOffset;
		defaults->yOffset = yOffset;
		defaults->zOffsetTop = zOffsetTop;
		defaults->zOffsetBottom = zOffsetBottom;
		defaults->height = height;
	}

	internal static void ReadTextDefaults(PL3DefaultValues* defaults, double* angle, double* xOffset, double* yOffset, double* zOffsetTop, double* zOffsetBottom, double* height)
	{
		*angle = defaults->angle;
		*xOffset = defaults->xOffset;
		*yOffset = defaults->yOffset;
		*zOffsetTop = defaults->zOffsetTop;
		*zOffsetBottom = defaults->zOffsetBottom;
		*height = defaults->height;
	}

	/// <summary>
	/// Stores the drawing units and the Revit units in the drawing's defaults, and refreshes the
	/// iUnits/bUnitSet cache that GetScaleForUnits reads.
	/// </summary>
	internal static void LRCInterface_SetUnits(LRCInterface* iface, int iunits, int unitsRevit)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			ptr->units = iunits;
			ptr->unitsRevit = unitsRevit;
			CloseObject((AcDbObject*)ptr);
			iUnits = iunits;
			bUnitSet = true;
		}
	}

	internal static void LRCInterface_LockDocument(LRCInterface* iface)
	{
		documentLocks.Push(CurrentDocument().LockDocument());
	}

	internal static void LRCInterface_UnlockDocument(LRCInterface* iface)
	{
		if (documentLocks.Count > 0)
		{
			documentLocks.Pop().Dispose();
		}
	}

	internal static void ExplodedSolidsBrep_LockDocument(ExplodedSolidsBrep* brep)
	{
		documentLocks.Push(CurrentDocument().LockDocument());
	}

	internal static void ExplodedSolidsBrep_UnlockDocument(ExplodedSolidsBrep* brep)
	{
		if (documentLocks.Count > 0)
		{
			documentLocks.Pop().Dispose();
		}
	}
}
