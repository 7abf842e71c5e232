// The plug-in's own LRCInterface functions for property lines (PL3Boundary) and their levels (PL3Level) in the current drawing.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using GARBELIA.Drawing;

internal unsafe partial class Module1
{
	/// <summary>
	/// The weight index follows MapLineWeightIndex (0 the layer's weight, then ascending).
	/// </summary>
	private static void SetBoundaryWeight(PropertyLineEntity boundary, int weight)
	{
		AcDb.LineWeight lineWeight = AcDb.LineWeight.kLnWtByLayer;
		MapLineWeightIndex(weight, &lineWeight);
		boundary.Weight = weight;
		boundary.LineWeight = (LineWeight)(int)lineWeight;
	}

	/// <summary>
	/// The user picks the polyline that outlines the property line; with correction the polyline
	/// is erased once the property line has taken its vertices.
	/// </summary>
	internal static unsafe void LRCInterface_CreatePropertyLine(LRCInterface* iface, int weight, double dimensionOffset, string name, bool isInner, bool correction)
	{
		PromptEntityResult picked = CurrentEditor().GetEntity("\nSelect the polyline of the property line: ");
		if (picked.Status != PromptStatus.OK)
		{
			return;
		}
		Polyline outline = OpenAs<Polyline>(picked.ObjectId);
		if (outline == null || outline.NumberOfVertices < 3)
		{
			PrintMessage("\nThe property line must be a polyline of three or more vertices");
			return;
		}
		PropertyLineEntity boundary = new PropertyLineEntity();
		boundary.Name = name;
		boundary.DimensionOffset = dimensionOffset;
		boundary.IsInner = isInner;
		for (int i = 0; i < outline.NumberOfVertices; i++)
		{
			boundary.Points.Add(outline.GetPoint3dAt(i));
		}
		SetBoundaryWeight(boundary, weight);
		AppendEntity(boundary);
		if (correction)
		{
			outline.Erase();
		}
	}

	internal static unsafe void LRCInterface_UpdatePropertyLine(LRCInterface* iface, ObjectId boundaryId, int weight, double dimensionOffset, string name)
	{
		PropertyLineEntity boundary = OpenAs<PropertyLineEntity>(boundaryId);
		if (boundary == null)
		{
			PrintMessage("\nThe object is not a property line");
			return;
		}
		boundary.Name = name;
		boundary.DimensionOffset = dimensionOffset;
		SetBoundaryWeight(boundary, weight);
	}

	internal static unsafe void LRCInterface_GetPropertyLine(LRCInterface* iface, ObjectId boundaryId, ref double dimensionOffset, ref int weight)
	{
		PropertyLineEntity boundary = OpenAs<PropertyLineEntity>(boundaryId);
		if (boundary != null)
		{
			dimensionOffset = boundary.DimensionOffset;
			weight = boundary.Weight;
		}
	}

	internal static unsafe void LRCInterface_GetAllBoundaries(LRCInterface* iface, ref ObjectIdCollection boundaryIds, ref StringCollection boundaryNames)
	{
		foreach (PropertyLineEntity boundary in ModelSpaceEntities<PropertyLineEntity>())
		{
			boundaryIds.Add(boundary.ObjectId);
			boundaryNames.Add(boundary.Name);
		}
	}

	/// <summary>
	/// show 0 hides the property lines, any other value shows them.
	/// </summary>
	internal static unsafe void LRCInterface_PropertyLineShow(LRCInterface* iface, ObjectIdCollection boundaryIds, int show)
	{
		foreach (ObjectId id in boundaryIds)
		{
			LRCInterface_ShowPropertLine(iface, show, id);
		}
	}

	internal static unsafe void LRCInterface_ShowPropertLine(LRCInterface* iface, int show, ObjectId boundaryId)
	{
		PropertyLineEntity boundary = OpenAs<PropertyLineEntity>(boundaryId);
		if (boundary != null)
		{
			boundary.Visible = show != 0;
		}
	}

	/// <summary>
	/// The property line that the grid, dimension and frame functions work on; false clears it.
	/// </summary>
	internal static unsafe void LRCInterface_SetBoundaryId(LRCInterface* iface, ObjectId boundaryId, bool b)
	{
		DataOf(iface).BoundaryId = b ? boundaryId : ObjectId.Null;
	}

	/// <summary>
	/// The GUID that the next automatic frame's members carry.
	/// </summary>
	internal static unsafe void LRCInterface_SetGuid(LRCInterface* iface, string guid)
	{
		DataOf(iface).Guid = guid;
	}

	private static List<LevelEntity> LevelsOf(ObjectId boundaryId)
	{
		return ModelSpaceEntities<LevelEntity>().Where(l => l.BoundaryId == boundaryId).ToList();
	}

	private static void SetLevelElevation(LevelEntity level, PropertyLineEntity boundary, double elevation)
	{
		level.Elevation = elevation;
		level.Points.Clear();
		if (boundary != null)
		{
			level.Points.AddRange(boundary.Points.Select(p => new Point3d(p.X, p.Y, elevation)));
		}
	}

	/// <summary>
	/// A name the property line already has (in any case) moves that level to the given
	/// elevation instead of adding a second level of the same name.
	/// </summary>
	internal static unsafe void LRCInterface_CreateLevels(LRCInterface* iface, StringCollection names, DoubleCollection elevations, ObjectId boundaryId)
	{
		PropertyLineEntity boundary = OpenAs<PropertyLineEntity>(boundaryId);
		if (boundary == null)
		{
			PrintMessage("\nNo property line has been found in drawing. Please create property line first");
			return;
		}
		List<LevelEntity> levels = LevelsOf(boundaryId);
		int count = Math.Min(names.Count, elevations.Count);
		for (int i = 0; i < count; i++)
		{
			LevelEntity level = levels.FirstOrDefault(l => string.Equals(l.Name, names[i], StringComparison.OrdinalIgnoreCase));
			if (level != null)
			{
				SetLevelElevation(level, boundary, elevations[i]);
				continue;
			}
			level = new LevelEntity();
			level.Name = names[i];
			level.BoundaryId = boundaryId;
			SetLevelElevation(level, boundary, elevations[i]);
			AppendEntity(level);
			levels.Add(level);
		}
	}

	internal static unsafe void LRCInterface_UpdateLevel(LRCInterface* iface, string oldName, string newName, double elevation, ObjectId levelId)
	{
		LevelEntity level = OpenAs<LevelEntity>(levelId);
		if (level == null || !string.Equals(level.Name, oldName, StringComparison.OrdinalIgnoreCase))
		{
			PrintMessage("\nLevel " + oldName + " has not been found");
			return;
		}
		level.Name = newName;
		SetLevelElevation(level, OpenAs<PropertyLineEntity>(level.BoundaryId), elevation);
	}

	/// <summary>
	/// Erases the levels and the frame members made for them on their property line.
	/// </summary>
	internal static unsafe void LRCInterface_DeleteLevels(LRCInterface* iface, ObjectIdCollection levelIds)
	{
		List<MemberEntity> members = ModelSpaceEntities<MemberEntity>();
		foreach (ObjectId id in levelIds)
		{
			LevelEntity level = OpenAs<LevelEntity>(id);
			if (level == null)
			{
				continue;
			}
			foreach (MemberEntity member in members.Where(m => !m.IsErased && m.BoundaryId == level.BoundaryId && Math.Abs(m.Level - level.Elevation) < GeomTolerance))
			{
				member.Erase();
			}
			level.Erase();
		}
	}

	internal static unsafe void LRCInterface_GetLevels(LRCInterface* iface, ref DoubleCollection elevations, ref StringCollection names, ref ObjectIdCollection levelIds, ref ObjectIdCollection boundaryIds)
	{
		foreach (LevelEntity level in ModelSpaceEntities<LevelEntity>())
		{
			elevations.Add(level.Elevation);
			names.Add(level.Name);
			levelIds.Add(level.ObjectId);
			boundaryIds.Add(level.BoundaryId);
		}
	}

	internal static unsafe void LRCInterface_ShowAllLevels(LRCInterface* iface, int show)
	{
		foreach (LevelEntity level in ModelSpaceEntities<LevelEntity>())
		{
			level.Visible = show != 0;
		}
	}
}
