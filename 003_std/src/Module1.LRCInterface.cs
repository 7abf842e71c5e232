// The plug-in's own LRCInterface and ExplodedSolidsBrep functions behind the wrapper methods that 001 calls; their work on the drawing is not written yet, so they throw.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

internal unsafe partial class Module1
{
	internal static unsafe void LRCInterface_InsertFitting(LRCInterface* iface, string partType, string longdesc, string spec, string currentSize)
	{
		throw new NotImplementedException();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LRCInterface_GetSingleSelect(LRCInterface* iface, string prompt, ref ObjectId id, ref Point3d pt)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_GetAllBoundaries(LRCInterface* iface, ref ObjectIdCollection boundaryIds, ref StringCollection boundaryNames)
	{
		throw new NotImplementedException();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LRCInterface_GetGrids(LRCInterface* iface, ref StringCollection gridNames, ref ObjectIdCollection gridIds, ref ObjectIdCollection boundaryIds)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_GetLevels(LRCInterface* iface, ref DoubleCollection elevations, ref StringCollection names, ref ObjectIdCollection levelIds, ref ObjectIdCollection boundaryIds)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateLevels(LRCInterface* iface, StringCollection names, DoubleCollection elevations, ObjectId boundaryId)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_UpdateLevel(LRCInterface* iface, string oldName, string newName, double elevation, ObjectId levelId)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_DeleteLevels(LRCInterface* iface, ObjectIdCollection levelIds)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreatePropertyLine(LRCInterface* iface, int weight, double dimensionOffset, string name, bool isInner, bool correction)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_UpdatePropertyLine(LRCInterface* iface, ObjectId boundaryId, int weight, double dimensionOffset, string name)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_GetPropertyLine(LRCInterface* iface, ObjectId boundaryId, ref double dimensionOffset, ref int weight)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_PropertyLineShow(LRCInterface* iface, ObjectIdCollection boundaryIds, int show)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_ShowPropertLine(LRCInterface* iface, int show, ObjectId boundaryId)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_ShowStickFrame(LRCInterface* iface, int show)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_ShowAllLevels(LRCInterface* iface, int show)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_ShowHideEntities(LRCInterface* iface, ObjectIdCollection ids, bool show)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_ViewFrameElements(LRCInterface* iface, int mode, ObjectIdCollection elementIds, ObjectIdCollection gridIds, DoubleCollection selectedElevations, DoubleCollection allElevations, ObjectId boundaryId)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_SetIncludeMember(LRCInterface* iface, bool b)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_SetMembersIdArray(LRCInterface* iface, ObjectIdCollection ids, Point3dCollection points)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_SetColumnGridData(LRCInterface* iface, bool bImperial, double dist, double bubble, string name, bool bFramed)
	{
		throw new NotImplementedException();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LRCInterface_CreateGrid(LRCInterface* iface, ObjectId boundaryId, bool b)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateGrid2Points(LRCInterface* iface, string name, double bubble, bool bFramed, ObjectId boundaryId, bool b)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateGrid3Points(LRCInterface* iface, string name, double bubble, bool bFramed, ObjectId boundaryId, bool b)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_SetBoundaryId(LRCInterface* iface, ObjectId boundaryId, bool b)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_SetGuid(LRCInterface* iface, string guid)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_SetName(LRCInterface* iface, string name)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_SetBubbleSize(LRCInterface* iface, double bubble, ObjectIdCollection ids)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_MoveGrid(LRCInterface* iface, int mode, double distance, ObjectId gridId, double maxHeight)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_AddElevation(LRCInterface* iface, double elevation, int mode)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_UpdateGridText(LRCInterface* iface, double sizeFactor, string layer)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateFrame2D(LRCInterface* iface, ObjectId boundaryId, ObjectIdCollection gridIds, DoubleCollection elevations, double footOffset, double columnOffset)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_DeleteFrame2D(LRCInterface* iface, ObjectIdCollection gridIds)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateBrace(LRCInterface* iface, DoubleCollection levels, int braceType, double vertexWidth)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateColumnSelectGrid(LRCInterface* iface, DoubleCollection levels, DoubleCollection heights, double offset, double colOffset)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateColumnHeightWithLevels(LRCInterface* iface, DoubleCollection levels, DoubleCollection heights, double offset, double colOffset)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateColumnHeightGridIntersectWithLevels(LRCInterface* iface, DoubleCollection levels, DoubleCollection heights, double offset, double colOffset)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateCantileverWithLevels(LRCInterface* iface, DoubleCollection levels, double length)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateGirderWithLevels(LRCInterface* iface, DoubleCollection levels, double z1, double z2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateBeamByGridWithLevels(LRCInterface* iface, DoubleCollection levels, double length, double z1, double z2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_CreateBeamBy2Points(LRCInterface* iface, double z1, double z2, DoubleCollection levels)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ExplodedSolidsBrep_ExplodeSolid(ExplodedSolidsBrep* brep, ObjectId id, double unitMultiplier, string pnpClassName, string pnpClass, int maxNumber, double minArea, ref StringCollection layers, bool bMesh, bool bIncludeAcadEntities, ref int counter, bool isBlock, Vector3d translation)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ExplodedSolidsBrep_ConvertFromMgdClass5(ExplodedSolidsBrep* brep, ref List<List<StringCollection>> objData)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Point3d ExplodedSolidsBrep_GetCentroid(ExplodedSolidsBrep* brep)
	{
		throw new NotImplementedException();
	}
}
