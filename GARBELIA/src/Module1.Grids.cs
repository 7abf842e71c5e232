// The plug-in's own LRCInterface functions for column grids (PL3ColumnGrid on layer PL3_GRID, node labels on PL3_NODE) in the current drawing.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using GARBELIA.Drawing;

internal unsafe partial class Module1
{
	/// <summary>
	/// The settings the 1-point grid uses: bAlongX places the grid at an X position (a line
	/// parallel to Y), otherwise at a Y position; dist shifts it from the picked point.
	/// </summary>
	internal static unsafe void LRCInterface_SetColumnGridData(LRCInterface* iface, bool bImperial, double dist, double bubble, string name, bool bFramed)
	{
		InterfaceData data = DataOf(iface);
		data.GridAlongX = bImperial;
		data.GridDistance = dist;
		data.BubbleSize = bubble;
		data.GridName = name;
		data.GridFramed = bFramed;
	}

	/// <summary>
	/// Direction of the grid at its start, pointing into the grid.
	/// </summary>
	private static Vector3d GridStartDirection(ColumnGridEntity grid)
	{
		return (grid.Points[1] - grid.Points[0]).GetNormal();
	}

	/// <summary>
	/// Puts the bubble (when framed) and the label just outside the grid's start point.
	/// </summary>
	private static void PlaceBubble(ColumnGridEntity grid)
	{
		Point3d center = grid.Start - GridStartDirection(grid) * (grid.BubbleSize / 2.0);
		Circle bubble = OpenAs<Circle>(grid.BubbleId);
		if (bubble != null)
		{
			bubble.Center = center;
			bubble.Radius = grid.BubbleSize / 2.0;
		}
		DBText text = OpenAs<DBText>(grid.TextId);
		if (text != null)
		{
			text.Position = center;
			text.AlignmentPoint = center;
			text.Height = grid.BubbleSize / 2.0;
			text.TextString = grid.Name;
		}
	}

	/// <summary>
	/// Labels (on PL3_NODE) each node where the grid crosses another grid of its property line.
	/// </summary>
	private static void LabelNodes(ColumnGridEntity grid)
	{
		foreach (ObjectId id in grid.NodeTextIds.Where(id => !id.IsErased))
		{
			id.GetObject(OpenMode.ForWrite).Erase();
		}
		grid.NodeTextIds.Clear();
		List<ColumnGridEntity> others = GridsOf(grid.BoundaryId);
		foreach (Tuple<Point3d, ColumnGridEntity, ColumnGridEntity> node in GridNodes(new List<ColumnGridEntity> { grid }, others))
		{
			// The older grid's name comes first.
			bool older = node.Item2.ObjectId.Handle.Value < node.Item3.ObjectId.Handle.Value;
			DBText text = new DBText();
			text.TextString = older ? node.Item2.Name + "-" + node.Item3.Name : node.Item3.Name + "-" + node.Item2.Name;
			text.Position = node.Item1;
			text.Height = grid.BubbleSize / 4.0;
			ObjectId id = AppendEntity(text, NodeLayer);
			node.Item2.NodeTextIds.Add(id);
			node.Item3.NodeTextIds.Add(id);
		}
	}

	/// <summary>
	/// Adds a named grid through the points to the property line, with its bubble and label on
	/// PL3_GRID; bNodes also labels the nodes it makes with the other grids.
	/// </summary>
	private static ColumnGridEntity AddGrid(ObjectId boundaryId, string name, double bubble, bool framed, List<Point3d> points, bool isArc, bool bNodes)
	{
		ColumnGridEntity grid = new ColumnGridEntity();
		grid.Name = name;
		grid.BoundaryId = boundaryId;
		grid.BubbleSize = bubble;
		grid.Framed = framed;
		grid.IsArc = isArc;
		grid.Points.AddRange(points);
		AppendEntity(grid, GridLayer);
		if (framed)
		{
			grid.BubbleId = AppendEntity(new Circle(), GridLayer);
		}
		DBText text = new DBText();
		text.HorizontalMode = TextHorizontalMode.TextMid;
		text.VerticalMode = TextVerticalMode.TextVerticalMid;
		grid.TextId = AppendEntity(text, GridLayer);
		PlaceBubble(grid);
		if (bNodes)
		{
			LabelNodes(grid);
		}
		return grid;
	}

	private static PropertyLineEntity GridBoundary(ObjectId boundaryId)
	{
		PropertyLineEntity boundary = OpenAs<PropertyLineEntity>(boundaryId);
		if (boundary == null)
		{
			PrintMessage("\nNo Property Line has been selected");
		}
		return boundary;
	}

	/// <summary>
	/// The 1-point grid: a line across the whole property line through the picked point (shifted
	/// by the grid distance), in the direction SetColumnGridData chose.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LRCInterface_CreateGrid(LRCInterface* iface, ObjectId boundaryId, bool b)
	{
		PropertyLineEntity boundary = GridBoundary(boundaryId);
		if (boundary == null)
		{
			return false;
		}
		PromptPointResult picked = CurrentEditor().GetPoint("\nPick a point on the grid line: ");
		if (picked.Status != PromptStatus.OK)
		{
			return false;
		}
		InterfaceData data = DataOf(iface);
		Extents3d extents = boundary.GeometricExtents;
		Point3d p = picked.Value;
		double z = boundary.Points[0].Z;
		List<Point3d> points = new List<Point3d>();
		if (data.GridAlongX)
		{
			double x = p.X + data.GridDistance;
			points.Add(new Point3d(x, extents.MinPoint.Y, z));
			points.Add(new Point3d(x, extents.MaxPoint.Y, z));
		}
		else
		{
			double y = p.Y + data.GridDistance;
			points.Add(new Point3d(extents.MinPoint.X, y, z));
			points.Add(new Point3d(extents.MaxPoint.X, y, z));
		}
		AddGrid(boundaryId, data.GridName, data.BubbleSize, data.GridFramed, points, false, b);
		return true;
	}

	internal static unsafe void LRCInterface_CreateGrid2Points(LRCInterface* iface, string name, double bubble, bool bFramed, ObjectId boundaryId, bool b)
	{
		if (GridBoundary(boundaryId) == null)
		{
			return;
		}
		Editor ed = CurrentEditor();
		PromptPointResult first = ed.GetPoint("\nPick the start of the grid line: ");
		if (first.Status != PromptStatus.OK)
		{
			return;
		}
		PromptPointOptions options = new PromptPointOptions("\nPick the end of the grid line: ");
		options.BasePoint = first.Value;
		options.UseBasePoint = true;
		PromptPointResult second = ed.GetPoint(options);
		if (second.Status != PromptStatus.OK || second.Value.DistanceTo(first.Value) < GeomTolerance)
		{
			return;
		}
		AddGrid(boundaryId, name, bubble, bFramed, new List<Point3d> { first.Value, second.Value }, false, b);
	}

	/// <summary>
	/// The arc grid through three picked points (start, a point on the arc, end).
	/// </summary>
	internal static unsafe void LRCInterface_CreateGrid3Points(LRCInterface* iface, string name, double bubble, bool bFramed, ObjectId boundaryId, bool b)
	{
		if (GridBoundary(boundaryId) == null)
		{
			return;
		}
		Editor ed = CurrentEditor();
		List<Point3d> points = new List<Point3d>();
		foreach (string prompt in new[] { "\nPick the start of the arc grid: ", "\nPick a point on the arc grid: ", "\nPick the end of the arc grid: " })
		{
			PromptPointResult picked = ed.GetPoint(prompt);
			if (picked.Status != PromptStatus.OK)
			{
				return;
			}
			points.Add(picked.Value);
		}
		Vector3d chord1 = points[1] - points[0], chord2 = points[2] - points[0];
		if (Math.Abs(chord1.X * chord2.Y - chord1.Y * chord2.X) < GeomTolerance)
		{
			PrintMessage("\nThe three points of an arc grid must not lie on one line");
			return;
		}
		AddGrid(boundaryId, name, bubble, bFramed, points, true, b);
	}

	/// <summary>
	/// Every column grid of the drawing with its property line; false when there is none.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LRCInterface_GetGrids(LRCInterface* iface, ref StringCollection gridNames, ref ObjectIdCollection gridIds, ref ObjectIdCollection boundaryIds)
	{
		List<ColumnGridEntity> grids = ModelSpaceEntities<ColumnGridEntity>();
		foreach (ColumnGridEntity grid in grids)
		{
			gridNames.Add(grid.Name);
			gridIds.Add(grid.ObjectId);
			boundaryIds.Add(grid.BoundaryId);
		}
		return grids.Count > 0;
	}

	/// <summary>
	/// The user picks the grid that takes the new name.
	/// </summary>
	internal static unsafe void LRCInterface_SetName(LRCInterface* iface, string name)
	{
		ColumnGridEntity grid = PickGrid("\nSelect the column grid to rename: ");
		if (grid == null)
		{
			return;
		}
		grid.Name = name;
		PlaceBubble(grid);
		if (grid.NodeTextIds.Count > 0)
		{
			LabelNodes(grid);
		}
	}

	private static ColumnGridEntity PickGrid(string prompt)
	{
		PromptEntityResult picked = CurrentEditor().GetEntity(prompt);
		if (picked.Status != PromptStatus.OK)
		{
			return null;
		}
		ColumnGridEntity grid = OpenAs<ColumnGridEntity>(picked.ObjectId);
		if (grid == null)
		{
			PrintMessage("\nThe selected object is not a column grid");
		}
		return grid;
	}

	internal static unsafe void LRCInterface_SetBubbleSize(LRCInterface* iface, double bubble, ObjectIdCollection ids)
	{
		foreach (ObjectId id in ids)
		{
			ColumnGridEntity grid = OpenAs<ColumnGridEntity>(id);
			if (grid != null)
			{
				grid.BubbleSize = bubble;
				PlaceBubble(grid);
			}
		}
	}

	/// <summary>
	/// Moves the grid North (0), South (1), East (2) or West (3) with its bubble and label; frame
	/// members on it follow where their ends lie on the grid (below maxHeight when that is
	/// positive), and its nodes are labelled again.
	/// </summary>
	internal static unsafe void LRCInterface_MoveGrid(LRCInterface* iface, int mode, double distance, ObjectId gridId, double maxHeight)
	{
		ColumnGridEntity grid = OpenAs<ColumnGridEntity>(gridId);
		if (grid == null)
		{
			PrintMessage("\nNo column grid has been selected");
			return;
		}
		Vector3d[] directions = { Vector3d.YAxis, -Vector3d.YAxis, Vector3d.XAxis, -Vector3d.XAxis };
		if (mode < 0 || mode >= directions.Length)
		{
			return;
		}
		Vector3d move = directions[mode] * distance;
		Point3d lineStart = grid.Start;
		Vector3d lineDir = (grid.End - grid.Start).GetNormal();
		foreach (MemberEntity member in ModelSpaceEntities<MemberEntity>().Where(m => m.GridIds.Contains(gridId)))
		{
			for (int i = 0; i < member.Points.Count; i++)
			{
				Point3d p = member.Points[i];
				Vector3d v = new Point3d(p.X, p.Y, lineStart.Z) - lineStart;
				bool onGrid = (v - lineDir * v.DotProduct(lineDir)).Length < GeomTolerance;
				if (onGrid && (maxHeight <= 0 || p.Z <= maxHeight))
				{
					member.Points[i] = p + move;
				}
			}
		}
		Matrix3d displacement = Matrix3d.Displacement(move);
		grid.TransformBy(displacement);
		PlaceBubble(grid);
		if (grid.NodeTextIds.Count > 0)
		{
			LabelNodes(grid);
		}
	}

	/// <summary>
	/// The user picks the grid that takes the elevation; mode tells what snaps to it (0 piping,
	/// 1 steel, 2 both).
	/// </summary>
	internal static unsafe void LRCInterface_AddElevation(LRCInterface* iface, double elevation, int mode)
	{
		ColumnGridEntity grid = PickGrid("\nSelect the column grid: ");
		if (grid != null)
		{
			grid.Elevations.Add(elevation);
			grid.ElevationModes.Add(mode);
		}
	}

	/// <summary>
	/// The user picks the grid near the elevation to delete; the one closest to the picked
	/// height goes.
	/// </summary>
	internal static unsafe void LRCInterface_DeleteElevation(LRCInterface* iface)
	{
		PromptEntityResult picked = CurrentEditor().GetEntity("\nSelect the column grid at the elevation to delete: ");
		if (picked.Status != PromptStatus.OK)
		{
			return;
		}
		ColumnGridEntity grid = OpenAs<ColumnGridEntity>(picked.ObjectId);
		if (grid == null || grid.Elevations.Count == 0)
		{
			PrintMessage("\nThe selected object is not a column grid with elevations");
			return;
		}
		double z = picked.PickedPoint.Z;
		int closest = 0;
		for (int i = 1; i < grid.Elevations.Count; i++)
		{
			if (Math.Abs(grid.Elevations[i] - z) < Math.Abs(grid.Elevations[closest] - z))
			{
				closest = i;
			}
		}
		grid.Elevations.RemoveAt(closest);
		grid.ElevationModes.RemoveAt(closest);
	}

	/// <summary>
	/// Sets the height of every text on the layer (PL3_GRID: grid labels, PL3_NODE: node labels).
	/// </summary>
	internal static unsafe void LRCInterface_UpdateGridText(LRCInterface* iface, double sizeFactor, string layer)
	{
		foreach (DBText text in ModelSpaceEntities<DBText>().Where(t => string.Equals(t.Layer, layer, StringComparison.OrdinalIgnoreCase)))
		{
			text.Height = sizeFactor;
		}
	}

	/// <summary>
	/// Dimensions (on PL3_GRID) the spacing of neighbouring parallel straight grids of the
	/// current property line, beyond their bubbles.
	/// </summary>
	internal static unsafe void LRCInterface_CreateDimension(LRCInterface* iface)
	{
		List<ColumnGridEntity> grids = GridsOf(DataOf(iface).BoundaryId).Where(g => !g.IsArc).ToList();
		if (grids.Count < 2)
		{
			PrintMessage("\nNo column grids to dimension on the property line");
			return;
		}
		while (grids.Count > 0)
		{
			ColumnGridEntity first = grids[0];
			Vector3d dir = (first.End - first.Start).GetNormal();
			Vector3d across = Vector3d.ZAxis.CrossProduct(dir).GetNormal();
			List<ColumnGridEntity> parallel = grids.Where(g => (g.End - g.Start).IsParallelTo(dir)).OrderBy(g => (g.Start - first.Start).DotProduct(across)).ToList();
			grids = grids.Except(parallel).ToList();
			for (int i = 0; i + 1 < parallel.Count; i++)
			{
				Point3d p1 = parallel[i].Start;
				Point3d p2 = p1 + across * (parallel[i + 1].Start - p1).DotProduct(across);
				Point3d dimLine = p1 - dir * (parallel[i].BubbleSize * 1.5);
				AppendEntity(new AlignedDimension(p1, p2, dimLine, "", ObjectId.Null), GridLayer);
			}
		}
	}

	/// <summary>
	/// Whether ViewFrameElements also hides, shows or isolates the grids.
	/// </summary>
	internal static unsafe void LRCInterface_SetIncludeGrids(LRCInterface* iface, bool b)
	{
		DataOf(iface).IncludeGrids = b;
	}
}
