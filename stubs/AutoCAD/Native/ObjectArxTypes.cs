// Stand-in for the ObjectARX native declarations (AcDb*/AcGe*/AcRx*/AcGi*/AcCm* structs and AcDb/AcGe/Acad enums) that the native GARBELIA layer names.
using System;
using System.Runtime.InteropServices;

public unsafe struct AcCmEntityColor
{
}

public unsafe struct AcCmTransparency
{
}

public unsafe struct AcDb3dPolyline
{
}

public unsafe struct AcDb3dSolid
{
}

public unsafe struct AcDbArc
{
	/// <summary>
	/// The ObjectARX AcDbArc is a database object read through accessors such as center(), normal()
	/// and radius(). This stub holds the same five values as plain public fields.
	/// </summary>
	public AcGePoint3d center; public AcGeVector3d normal; public double radius, startAngle, endAngle;
}

public unsafe struct AcDbBlockReference
{
}

public unsafe struct AcDbBlockTable
{
}

public unsafe struct AcDbBlockTableRecord
{
}

public unsafe struct AcDbBody
{
}

public unsafe struct AcDbCircle
{
}

public unsafe struct AcDbCurve
{
}

public unsafe struct AcDbDatabase
{
}

public unsafe struct AcDbDictionary
{
}

public unsafe struct AcDbDimStyleTable
{
}

public unsafe struct AcDbDimStyleTableRecord
{
}

public unsafe struct AcDbEllipse
{
}

public unsafe struct AcDbEntity
{
}

public unsafe struct AcDbExtents
{
}

public unsafe struct AcDbFace
{
}

public unsafe struct AcDbLayerTable
{
}

public unsafe struct AcDbLayerTableRecord
{
}

public unsafe struct AcDbLine
{
}

public unsafe struct AcDbLinetypeTable
{
}

public unsafe struct AcDbObject
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public unsafe struct AcDbObjectId
{
}

public unsafe struct AcDbPolyFaceMesh
{
}

public unsafe struct AcDbPolyline
{
}

public unsafe struct AcDbRegion
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
public unsafe struct AcDbSoftPointerId
{
}

public unsafe struct AcDbStub
{
}

public unsafe struct AcDbSubDMesh
{
}

public unsafe struct AcDbSubentId
{
}

public unsafe struct AcDbSymbolTable
{
}

public unsafe struct AcDbSymbolTableIterator
{
}

public unsafe struct AcDbSymbolTableRecord
{
}

public unsafe struct AcDbTextStyleTable
{
}

public unsafe struct AcDbTextStyleTableRecord
{
}

public unsafe struct AcDbUCSTable
{
}

public unsafe struct AcDbUCSTableRecord
{
}

public unsafe struct AcDbViewportTable
{
}

public unsafe struct AcDbViewportTableIterator
{
}

public unsafe struct AcDbViewportTableRecord
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public unsafe struct AcGeBoundBlock3d
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public unsafe struct AcGeBoundedPlane
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public unsafe struct AcGeCircArc3d
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public unsafe struct AcGeEllipArc3d
{
}

public unsafe struct AcGeEntity3d
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public unsafe struct AcGeLine3d
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public unsafe struct AcGeLinearEnt3d
{
}

public unsafe struct AcGeMatrix3d
{
	public fixed double entry[16];
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public unsafe struct AcGePlanarEnt
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public unsafe struct AcGePlane
{
}

public unsafe struct AcGePoint3d
{
	public double x, y, z;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
public unsafe struct AcGeRay3d
{
}

public unsafe struct AcGeSurface
{
}

public unsafe struct AcGeTol
{
	public double equalPoint, equalVector;
}

public unsafe struct AcGeVector2d
{
	public double x, y;
}

public unsafe struct AcGeVector3d
{
	public double x, y, z;
}

public unsafe struct AcGiKernelDescriptor
{
}

public unsafe struct AcGiWorldDraw
{
}

public unsafe struct AcRxClass
{
}

public unsafe struct AcRxDictionary
{
}

public unsafe struct AcRxObject
{
}

public unsafe struct AcString
{
}

public unsafe struct AcUniqueString
{
}

public unsafe struct CAcExtensionModule
{
}

public unsafe struct DoubleArray
{
}

public unsafe struct DoubleBuffer
{
}

public unsafe struct hz
{
}

public unsafe struct ig
{
}

public unsafe struct ih
{
}

public unsafe struct IntArray
{
}

public unsafe struct IntBuffer
{
}

public unsafe struct NativeLinkBlock
{
}

public unsafe struct NativeRecordBlock
{
}

public unsafe struct ObjectIdArray
{
}

public unsafe struct ObjectIdBuffer
{
}

public unsafe struct Point3dArray
{
}

public unsafe struct PointBuffer
{
}

public unsafe struct resbuf
{
}

public unsafe struct Vector2dBuffer
{
}

namespace Acad
{
	public enum ErrorStatus
	{
		eOk = 0,
		eNotApplicable,
		eNullEntityPointer
	}

}

namespace AcDb
{
	/// <summary>
	/// Empty here, while ObjectARX defines kOnBothOperands, kExtendThis, kExtendArg and
	/// kExtendBoth. Only casts from integers can produce a value of it.
	/// </summary>
	public enum Intersect
	{
		
	}

	/// <summary>
	/// Lacks kLnWt000 (0), kLnWtByBlock (-2) and kLnWtByLwDefault (-3), which the ObjectARX enum
	/// has.
	/// </summary>
	public enum LineWeight
	{
		kLnWt005 = 5,
		kLnWt009 = 9,
		kLnWt013 = 13,
		kLnWt015 = 15,
		kLnWt018 = 18,
		kLnWt020 = 20,
		kLnWt025 = 25,
		kLnWt030 = 30,
		kLnWt035 = 35,
		kLnWt040 = 40,
		kLnWt050 = 50,
		kLnWt053 = 53,
		kLnWt060 = 60,
		kLnWt070 = 70,
		kLnWt080 = 80,
		kLnWt090 = 90,
		kLnWt100 = 100,
		kLnWt106 = 106,
		kLnWt120 = 120,
		kLnWt140 = 140,
		kLnWt158 = 158,
		kLnWt200 = 200,
		kLnWt211 = 211,
		kLnWtByLayer = -1
	}

	public enum OpenMode
	{
		kForRead,
		kForWrite
	}

	public enum Planarity
	{
		
	}

}

namespace AcGe
{
	public enum EntityId
	{
		
	}

}

