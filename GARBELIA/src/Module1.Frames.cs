// The plug-in's own LRCInterface functions for stick frames: columns, beams, girders, cantilevers and braces (LK7MemberEntity) on grids and levels, and what is shown of them.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using GARBELIA.Drawing;

internal unsafe partial class Module1
{
	private static MemberEntity AddMember(string kind, Point3d start, Point3d end, ObjectId boundaryId, IEnumerable<ColumnGridEntity> grids, double level, string guid)
	{
		MemberEntity member = new MemberEntity();
		member.Kind = kind;
		member.Points.Add(start);
		member.Points.Add(end);
		member.BoundaryId = boundaryId;
		member.GridIds.AddRange(grids.Select(g => g.ObjectId).Distinct());
		member.Level = level;
		member.Guid = guid;
		AppendEntity(member);
		return member;
	}

	private static bool CheckLevels(DoubleCollection levels, int least)
	{
		if (levels.Count < least)
		{
			PrintMessage(least > 1 ? "\nSelect two or more levels" : "\nNo levels have been selected");
			return false;
		}
		return true;
	}

	/// <summary>
	/// The points the user picks until he ends the prompt.
	/// </summary>
	private static List<Point3d> PickPoints(string prompt)
	{
		List<Point3d> points = new List<Point3d>();
		for (PromptPointResult picked = CurrentEditor().GetPoint(prompt); picked.Status == PromptStatus.OK; picked = CurrentEditor().GetPoint(prompt))
		{
			points.Add(picked.Value);
		}
		return points;
	}

	private static MemberEntity PickColumn(string prompt)
	{
		PromptEntityResult picked = CurrentEditor().GetEntity(prompt);
		if (picked.Status != PromptStatus.OK)
		{
			return null;
		}
		MemberEntity column = OpenAs<MemberEntity>(picked.ObjectId);
		if (column == null || column.Kind != "Column")
		{
			PrintMessage("\nThe selected object is not a column");
			return null;
		}
		return column;
	}

	/// <summary>
	/// One column per level with a height: from the level (less the foundation offset at the
	/// lowest level) up to the level above it less the column offset.
	/// </summary>
	private static void AddColumnsAtLevels(Point3d at, ObjectId boundaryId, IEnumerable<ColumnGridEntity> grids, DoubleCollection levels, DoubleCollection heights, double footOffset, double columnOffset)
	{
		double lowest = levels.Min();
		for (int i = 0; i < levels.Count && i < heights.Count; i++)
		{
			if (heights[i] <= 0)
			{
				continue;
			}
			double bottom = levels[i] - (levels[i] == lowest ? footOffset : 0.0);
			double top = levels[i] + heights[i] - columnOffset;
			AddMember("Column", new Point3d(at.X, at.Y, bottom), new Point3d(at.X, at.Y, top), boundaryId, grids, levels[i], "");
		}
	}

	/// <summary>
	/// The nodes along a straight grid with the other grids of its property line, from its start.
	/// </summary>
	private static List<Tuple<Point3d, ColumnGridEntity, ColumnGridEntity>> NodesAlong(ColumnGridEntity grid)
	{
		Vector3d dir = grid.End - grid.Start;
		return GridNodes(new List<ColumnGridEntity> { grid }, GridsOf(grid.BoundaryId)).OrderBy(n => (n.Item1 - grid.Start).DotProduct(dir)).ToList();
	}

	/// <summary>
	/// The automatic frame of a property line: columns at every node of the grids between
	/// neighbouring levels, beams along each grid between its nodes at every level above the
	/// lowest. No grid ids means all grids of the property line.
	/// </summary>
	internal static unsafe void LRCInterface_CreateFrame2D(LRCInterface* iface, ObjectId boundaryId, ObjectIdCollection gridIds, DoubleCollection elevations, double footOffset, double columnOffset)
	{
		if (GridBoundary(boundaryId) == null || !CheckLevels(elevations, 2))
		{
			return;
		}
		List<ColumnGridEntity> grids = GridsOf(boundaryId).Where(g => !g.IsArc && (gridIds.Count == 0 || gridIds.Contains(g.ObjectId))).ToList();
		if (grids.Count == 0)
		{
			PrintMessage("\nNo column grids were found on the property line");
			return;
		}
		string guid = DataOf(iface).Guid;
		List<double> levels = elevations.Distinct().OrderBy(e => e).ToList();
		foreach (Tuple<Point3d, ColumnGridEntity, ColumnGridEntity> node in GridNodes(grids, grids))
		{
			for (int i = 0; i + 1 < levels.Count; i++)
			{
				double bottom = levels[i] - (i == 0 ? footOffset : 0.0);
				Point3d p = node.Item1;
				AddMember("Column", new Point3d(p.X, p.Y, bottom), new Point3d(p.X, p.Y, levels[i + 1] - columnOffset), boundaryId, new[] { node.Item2, node.Item3 }, levels[i], guid);
			}
		}
		foreach (ColumnGridEntity grid in grids)
		{
			List<Point3d> nodes = GridNodes(new List<ColumnGridEntity> { grid }, grids).Select(n => n.Item1).OrderBy(n => (n - grid.Start).DotProduct(grid.End - grid.Start)).ToList();
			for (int i = 1; i < levels.Count; i++)
			{
				for (int k = 0; k + 1 < nodes.Count; k++)
				{
					AddMember("Beam", new Point3d(nodes[k].X, nodes[k].Y, levels[i]), new Point3d(nodes[k + 1].X, nodes[k + 1].Y, levels[i]), boundaryId, new[] { grid }, levels[i], guid);
				}
			}
		}
	}

	/// <summary>
	/// Erases the automatic frame members on the grids (all of the current property line's when
	/// no grid is given).
	/// </summary>
	internal static unsafe void LRCInterface_DeleteFrame2D(LRCInterface* iface, ObjectIdCollection gridIds)
	{
		ObjectId boundaryId = DataOf(iface).BoundaryId;
		foreach (MemberEntity member in ModelSpaceEntities<MemberEntity>().Where(m => m.Guid.Length > 0))
		{
			if (gridIds.Count == 0 ? member.BoundaryId == boundaryId : member.GridIds.Any(gridIds.Contains))
			{
				member.Erase();
			}
		}
	}

	/// <summary>
	/// Columns of height h at each picked point.
	/// </summary>
	internal static unsafe void LRCInterface_CreateColumnHeight(LRCInterface* iface, double h, double fo, double co)
	{
		ObjectId boundaryId = DataOf(iface).BoundaryId;
		foreach (Point3d p in PickPoints("\nPick a column location: "))
		{
			AddMember("Column", new Point3d(p.X, p.Y, p.Z - fo), new Point3d(p.X, p.Y, p.Z + h - co), boundaryId, new ColumnGridEntity[0], p.Z, "");
		}
	}

	/// <summary>
	/// A column at the picked reference point, as high as the distance the user gives from it,
	/// turned by angle h.
	/// </summary>
	internal static unsafe void LRCInterface_CreateColumnRefrenece(LRCInterface* iface, double h, double fo, double co)
	{
		Editor ed = CurrentEditor();
		PromptPointResult picked = ed.GetPoint("\nPick the column reference point: ");
		if (picked.Status != PromptStatus.OK)
		{
			return;
		}
		Point3d p = picked.Value;
		PromptDistanceOptions options = new PromptDistanceOptions("\nColumn height: ");
		options.BasePoint = p;
		options.UseBasePoint = true;
		PromptDoubleResult height = ed.GetDistance(options);
		if (height.Status != PromptStatus.OK || height.Value <= 0)
		{
			PrintMessage("\nColumn height must be greater than zero");
			return;
		}
		MemberEntity column = AddMember("Column", new Point3d(p.X, p.Y, p.Z - fo), new Point3d(p.X, p.Y, p.Z + height.Value - co), DataOf(iface).BoundaryId, new ColumnGridEntity[0], p.Z, "");
		column.Rotation = h;
	}

	/// <summary>
	/// Columns of height h at the nodes of the selected grids.
	/// </summary>
	internal static unsafe void LRCInterface_CreateColumnHeightGridIntersect(LRCInterface* iface, double h, double fo, double co)
	{
		List<ColumnGridEntity> grids = SelectGrids("\nSelect the column grids: ");
		foreach (Tuple<Point3d, ColumnGridEntity, ColumnGridEntity> node in GridNodes(grids, grids))
		{
			Point3d p = node.Item1;
			AddMember("Column", new Point3d(p.X, p.Y, p.Z - fo), new Point3d(p.X, p.Y, p.Z + h - co), node.Item2.BoundaryId, new[] { node.Item2, node.Item3 }, p.Z, "");
		}
	}

	internal static unsafe void LRCInterface_CreateColumnHeightWithLevels(LRCInterface* iface, DoubleCollection levels, DoubleCollection heights, double offset, double colOffset)
	{
		if (!CheckLevels(levels, 1))
		{
			return;
		}
		ObjectId boundaryId = DataOf(iface).BoundaryId;
		foreach (Point3d p in PickPoints("\nPick a column location: "))
		{
			AddColumnsAtLevels(p, boundaryId, new ColumnGridEntity[0], levels, heights, offset, colOffset);
		}
	}

	/// <summary>
	/// Columns on the levels at the nodes among the selected grids.
	/// </summary>
	internal static unsafe void LRCInterface_CreateColumnHeightGridIntersectWithLevels(LRCInterface* iface, DoubleCollection levels, DoubleCollection heights, double offset, double colOffset)
	{
		if (!CheckLevels(levels, 1))
		{
			return;
		}
		List<ColumnGridEntity> grids = SelectGrids("\nSelect the column grids: ");
		foreach (Tuple<Point3d, ColumnGridEntity, ColumnGridEntity> node in GridNodes(grids, grids))
		{
			AddColumnsAtLevels(node.Item1, node.Item2.BoundaryId, new[] { node.Item2, node.Item3 }, levels, heights, offset, colOffset);
		}
	}

	/// <summary>
	/// Columns on the levels at every node of the selected grids with the other grids of their
	/// property line.
	/// </summary>
	internal static unsafe void LRCInterface_CreateColumnSelectGrid(LRCInterface* iface, DoubleCollection levels, DoubleCollection heights, double offset, double colOffset)
	{
		if (!CheckLevels(levels, 1))
		{
			return;
		}
		List<ColumnGridEntity> grids = SelectGrids("\nSelect the column grids: ");
		List<Tuple<Point3d, ColumnGridEntity, ColumnGridEntity>> nodes = new List<Tuple<Point3d, ColumnGridEntity, ColumnGridEntity>>();
		foreach (ColumnGridEntity grid in grids)
		{
			nodes.AddRange(NodesAlong(grid).Where(n => !nodes.Any(m => m.Item1.DistanceTo(n.Item1) < GeomTolerance)));
		}
		foreach (Tuple<Point3d, ColumnGridEntity, ColumnGridEntity> node in nodes)
		{
			AddColumnsAtLevels(node.Item1, node.Item2.BoundaryId, new[] { node.Item2, node.Item3 }, levels, heights, offset, colOffset);
		}
	}

	/// <summary>
	/// A beam between two picked points on each level (z1 and z2 above the level at its ends);
	/// with no level, at the picked heights.
	/// </summary>
	internal static unsafe void LRCInterface_CreateBeamBy2Points(LRCInterface* iface, double z1, double z2, DoubleCollection levels)
	{
		Editor ed = CurrentEditor();
		PromptPointResult first = ed.GetPoint("\nPick the beam start point: ");
		if (first.Status != PromptStatus.OK)
		{
			return;
		}
		PromptPointOptions options = new PromptPointOptions("\nPick the beam end point: ");
		options.BasePoint = first.Value;
		options.UseBasePoint = true;
		PromptPointResult second = ed.GetPoint(options);
		if (second.Status != PromptStatus.OK)
		{
			return;
		}
		Point3d a = first.Value, b = second.Value;
		ObjectId boundaryId = DataOf(iface).BoundaryId;
		if (levels.Count == 0)
		{
			AddMember("Beam", new Point3d(a.X, a.Y, a.Z + z1), new Point3d(b.X, b.Y, b.Z + z2), boundaryId, new ColumnGridEntity[0], a.Z, "");
		}
		foreach (double level in levels)
		{
			AddMember("Beam", new Point3d(a.X, a.Y, level + z1), new Point3d(b.X, b.Y, level + z2), boundaryId, new ColumnGridEntity[0], level, "");
		}
	}

	/// <summary>
	/// Beams along each selected grid between its nodes on every level.
	/// </summary>
	internal static unsafe void LRCInterface_CreateBeamByGridWithLevels(LRCInterface* iface, DoubleCollection levels, double length, double z1, double z2)
	{
		if (!CheckLevels(levels, 1))
		{
			return;
		}
		foreach (ColumnGridEntity grid in SelectGrids("\nSelect the column grids: ").Where(g => !g.IsArc))
		{
			List<Point3d> nodes = NodesAlong(grid).Select(n => n.Item1).ToList();
			foreach (double level in levels)
			{
				for (int k = 0; k + 1 < nodes.Count; k++)
				{
					AddMember("Beam", new Point3d(nodes[k].X, nodes[k].Y, level + z1), new Point3d(nodes[k + 1].X, nodes[k + 1].Y, level + z2), grid.BoundaryId, new[] { grid }, level, "");
				}
			}
		}
	}

	/// <summary>
	/// A girder between two picked columns on every level.
	/// </summary>
	internal static unsafe void LRCInterface_CreateGirderWithLevels(LRCInterface* iface, DoubleCollection levels, double z1, double z2)
	{
		if (!CheckLevels(levels, 1))
		{
			return;
		}
		MemberEntity first = PickColumn("\nSelect the first column: ");
		MemberEntity second = first == null ? null : PickColumn("\nSelect the second column: ");
		if (second == null)
		{
			return;
		}
		Point3d a = first.Start, b = second.Start;
		foreach (double level in levels)
		{
			AddMember("Girder", new Point3d(a.X, a.Y, level + z1), new Point3d(b.X, b.Y, level + z2), first.BoundaryId, new ColumnGridEntity[0], level, "");
		}
	}

	/// <summary>
	/// A cantilever of the given length from a picked column toward a picked point on every level.
	/// </summary>
	internal static unsafe void LRCInterface_CreateCantileverWithLevels(LRCInterface* iface, DoubleCollection levels, double length)
	{
		if (!CheckLevels(levels, 1))
		{
			return;
		}
		MemberEntity column = PickColumn("\nSelect the column: ");
		if (column == null)
		{
			return;
		}
		Point3d a = column.Start;
		PromptPointOptions options = new PromptPointOptions("\nPick the cantilever direction: ");
		options.BasePoint = a;
		options.UseBasePoint = true;
		PromptPointResult picked = CurrentEditor().GetPoint(options);
		if (picked.Status != PromptStatus.OK)
		{
			return;
		}
		Vector3d dir = new Vector3d(picked.Value.X - a.X, picked.Value.Y - a.Y, 0).GetNormal();
		if (dir.IsZeroLength())
		{
			return;
		}
		foreach (double level in levels)
		{
			Point3d start = new Point3d(a.X, a.Y, level);
			AddMember("Cantilever", start, start + dir * length, column.BoundaryId, new ColumnGridEntity[0], level, "");
		}
	}

	/// <summary>
	/// Braces between two picked columns in each storey between neighbouring levels, by brace
	/// type: X, single diagonal, alternating diagonal, V and inverted V (meeting vertexWidth either
	/// side of mid-bay), K (meeting at mid-height of the second column).
	/// </summary>
	internal static unsafe void LRCInterface_CreateBrace(LRCInterface* iface, DoubleCollection levels, int braceType, double vertexWidth)
	{
		if (!CheckLevels(levels, 2))
		{
			return;
		}
		MemberEntity first = PickColumn("\nSelect the first column: ");
		MemberEntity second = first == null ? null : PickColumn("\nSelect the second column: ");
		if (second == null)
		{
			return;
		}
		Point3d a = new Point3d(first.Start.X, first.Start.Y, 0), b = new Point3d(second.Start.X, second.Start.Y, 0);
		Vector3d u = (b - a).GetNormal();
		Point3d m = a + (b - a) / 2.0;
		List<double> storeys = levels.Distinct().OrderBy(e => e).ToList();
		for (int k = 0; k + 1 < storeys.Count; k++)
		{
			Vector3d lo = Vector3d.ZAxis * storeys[k], hi = Vector3d.ZAxis * storeys[k + 1], mid = (lo + hi) / 2.0;
			List<Point3d[]> braces = new List<Point3d[]>();
			switch (braceType)
			{
				case 0:
					braces.Add(new[] { a + lo, b + hi });
					braces.Add(new[] { b + lo, a + hi });
					break;
				case 1:
					braces.Add(new[] { a + lo, b + hi });
					break;
				case 2:
					braces.Add(k % 2 == 0 ? new[] { a + lo, b + hi } : new[] { b + lo, a + hi });
					break;
				case 3:
					braces.Add(new[] { a + lo, m - u * vertexWidth + hi });
					braces.Add(new[] { b + lo, m + u * vertexWidth + hi });
					break;
				case 4:
					braces.Add(new[] { a + hi, m - u * vertexWidth + lo });
					braces.Add(new[] { b + hi, m + u * vertexWidth + lo });
					break;
				case 5:
					braces.Add(new[] { a + lo, b + mid });
					braces.Add(new[] { a + hi, b + mid });
					break;
			}
			foreach (Point3d[] brace in braces)
			{
				AddMember("Brace", brace[0], brace[1], first.BoundaryId, new ColumnGridEntity[0], storeys[k], "");
			}
		}
	}

	/// <summary>
	/// Erases the frame members among the objects the user selects.
	/// </summary>
	internal static unsafe void LRCInterface_DelteFrameElement(LRCInterface* iface)
	{
		PromptSelectionOptions options = new PromptSelectionOptions();
		options.MessageForAdding = "\nSelect the frame elements to delete: ";
		PromptSelectionResult result = CurrentEditor().GetSelection(options);
		List<MemberEntity> members = result.Status == PromptStatus.OK ? result.Value.GetObjectIds().Select(OpenAs<MemberEntity>).Where(m => m != null).ToList() : new List<MemberEntity>();
		if (members.Count == 0)
		{
			PrintMessage("\nNo frame elements have been selected");
			return;
		}
		foreach (MemberEntity member in members)
		{
			member.Erase();
		}
	}

	/// <summary>
	/// 0 isolates the grids (grids shown, frame members hidden); 1 hides the grids; 2 shows them.
	/// </summary>
	internal static unsafe void LRCInterface_ShowStickFrame(LRCInterface* iface, int show)
	{
		foreach (ColumnGridEntity grid in ModelSpaceEntities<ColumnGridEntity>())
		{
			foreach (ObjectId id in GridParts(grid))
			{
				SetVisible(id, show != 1);
			}
		}
		if (show == 0)
		{
			foreach (MemberEntity member in ModelSpaceEntities<MemberEntity>())
			{
				member.Visible = false;
			}
		}
	}

	/// <summary>
	/// mode 0 isolates, 1 hides, 2 shows the frame members of the property line that were made
	/// for the selected levels on the selected grids (all grids when none is selected), the
	/// level objects given, the grids when SetIncludeGrids allows, and the members given to
	/// SetMembersIdArray that lie between the selected elevations when SetIncludeMember allows.
	/// </summary>
	internal static unsafe void LRCInterface_ViewFrameElements(LRCInterface* iface, int mode, ObjectIdCollection elementIds, ObjectIdCollection gridIds, DoubleCollection selectedElevations, DoubleCollection allElevations, ObjectId boundaryId)
	{
		InterfaceData data = DataOf(iface);
		double low = selectedElevations.Count > 0 ? selectedElevations.Min() : double.MinValue;
		double high = selectedElevations.Count > 0 ? selectedElevations.Max() : double.MaxValue;
		Func<double, bool> inRange = z => z >= low - GeomTolerance && z <= high + GeomTolerance;
		HashSet<ObjectId> chosen = new HashSet<ObjectId>(elementIds.Cast<ObjectId>());
		HashSet<ObjectId> candidates = new HashSet<ObjectId>(LevelsOf(boundaryId).Select(l => l.ObjectId));
		foreach (MemberEntity member in ModelSpaceEntities<MemberEntity>().Where(m => m.BoundaryId == boundaryId))
		{
			candidates.Add(member.ObjectId);
			if (inRange(member.Level) && (gridIds.Count == 0 || member.GridIds.Any(gridIds.Contains)))
			{
				chosen.Add(member.ObjectId);
			}
		}
		if (data.IncludeGrids)
		{
			foreach (ColumnGridEntity grid in GridsOf(boundaryId))
			{
				bool isChosen = gridIds.Count == 0 || gridIds.Contains(grid.ObjectId);
				foreach (ObjectId id in GridParts(grid))
				{
					candidates.Add(id);
					if (isChosen)
					{
						chosen.Add(id);
					}
				}
			}
		}
		if (data.IncludeMembers)
		{
			for (int i = 0; i < data.MemberIds.Count; i++)
			{
				candidates.Add(data.MemberIds[i]);
				if (i < data.MemberPoints.Count && inRange(data.MemberPoints[i].Z))
				{
					chosen.Add(data.MemberIds[i]);
				}
			}
		}
		foreach (ObjectId id in mode == 0 ? candidates.Union(chosen) : chosen)
		{
			SetVisible(id, mode == 0 ? chosen.Contains(id) : mode == 2);
		}
	}

	internal static unsafe void LRCInterface_SetIncludeMember(LRCInterface* iface, bool b)
	{
		DataOf(iface).IncludeMembers = b;
	}

	/// <summary>
	/// The piping and steel members (with a reference point each) that ViewFrameElements also
	/// works on.
	/// </summary>
	internal static unsafe void LRCInterface_SetMembersIdArray(LRCInterface* iface, ObjectIdCollection ids, Point3dCollection points)
	{
		InterfaceData data = DataOf(iface);
		data.MemberIds = ids.Cast<ObjectId>().ToList();
		data.MemberPoints = points.Cast<Point3d>().ToList();
	}

	internal static unsafe void LRCInterface_ReSetMembersIdArray(LRCInterface* iface)
	{
		InterfaceData data = DataOf(iface);
		data.MemberIds.Clear();
		data.MemberPoints.Clear();
	}

	internal static unsafe void LRCInterface_ShowHideEntities(LRCInterface* iface, ObjectIdCollection ids, bool show)
	{
		foreach (ObjectId id in ids)
		{
			SetVisible(id, show);
		}
	}

	/// <summary>
	/// Shows (or hides) every entity of the model space.
	/// </summary>
	internal static unsafe void LRCInterface_ShowAll(LRCInterface* iface, bool bval)
	{
		foreach (Entity entity in ModelSpaceEntities<Entity>())
		{
			entity.Visible = bval;
		}
	}
}
