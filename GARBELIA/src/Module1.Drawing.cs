// The plug-in's own LRCInterface state and the drawing helpers its LRCInterface_* functions share: the current drawing, model space, layers, and grid-line geometry.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using GARBELIA.Drawing;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

internal unsafe partial class Module1
{
	/// <summary>
	/// What an LRCInterface keeps between calls: the column grid settings, the current property
	/// line, the frame GUID and the view switches with the members they apply to.
	/// </summary>
	private sealed class InterfaceData
	{
		internal bool GridAlongX = true;

		internal double GridDistance;

		internal double BubbleSize = 1.0;

		internal string GridName = "";

		internal bool GridFramed = true;

		internal ObjectId BoundaryId;

		internal string Guid = "";

		internal bool IncludeGrids;

		internal bool IncludeMembers;

		internal List<ObjectId> MemberIds = new List<ObjectId>();

		internal List<Point3d> MemberPoints = new List<Point3d>();
	}

	private static readonly Dictionary<IntPtr, InterfaceData> interfaceData = new Dictionary<IntPtr, InterfaceData>();

	private const string GridLayer = "PL3_GRID";

	private const string NodeLayer = "PL3_NODE";

	private const double GeomTolerance = 1e-6;

	private static InterfaceData DataOf(LRCInterface* iface)
	{
		if (!interfaceData.TryGetValue((IntPtr)iface, out InterfaceData data))
		{
			data = new InterfaceData();
			interfaceData[(IntPtr)iface] = data;
		}
		return data;
	}

	private static Document CurrentDocument()
	{
		return AcadApp.DocumentManager.MdiActiveDocument;
	}

	private static Editor CurrentEditor()
	{
		return CurrentDocument().Editor;
	}

	private static void PrintMessage(string message)
	{
		CurrentEditor().WriteMessage(message);
	}

	/// <summary>
	/// Adds a new entity to the model space of the current drawing, on the given layer (created
	/// when the drawing lacks it) or on the current layer.
	/// </summary>
	private static ObjectId AppendEntity(Entity entity, string layer = null)
	{
		Database db = CurrentDocument().Database;
		using (Transaction tr = db.TransactionManager.StartTransaction())
		{
			if (layer != null)
			{
				LayerTable layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
				if (!layers.Has(layer))
				{
					layers.UpgradeOpen();
					LayerTableRecord record = new LayerTableRecord();
					record.Name = layer;
					layers.Add(record);
					tr.AddNewlyCreatedDBObject(record, true);
				}
				entity.Layer = layer;
			}
			BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
			ObjectId id = ms.AppendEntity(entity);
			tr.AddNewlyCreatedDBObject(entity, true);
			tr.Commit();
			return id;
		}
	}

	/// <summary>
	/// The object behind id when it is a live object of type T; null otherwise.
	/// </summary>
	private static T OpenAs<T>(ObjectId id) where T : DBObject
	{
		if (id.IsNull || id.IsErased || !id.IsValid)
		{
			return null;
		}
		return id.GetObject(OpenMode.ForWrite) as T;
	}

	/// <summary>
	/// The live entities of type T in the model space of the current drawing, in creation order.
	/// </summary>
	private static List<T> ModelSpaceEntities<T>() where T : Entity
	{
		Database db = CurrentDocument().Database;
		List<T> found = new List<T>();
		using (Transaction tr = db.TransactionManager.StartTransaction())
		{
			BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead);
			foreach (ObjectId id in ms)
			{
				if (tr.GetObject(id, OpenMode.ForRead) is T entity)
				{
					found.Add(entity);
				}
			}
			tr.Commit();
		}
		return found;
	}

	private static List<ColumnGridEntity> GridsOf(ObjectId boundaryId)
	{
		return ModelSpaceEntities<ColumnGridEntity>().Where(g => g.BoundaryId == boundaryId).ToList();
	}

	private static void SetVisible(ObjectId id, bool visible)
	{
		Entity entity = OpenAs<Entity>(id);
		if (entity != null)
		{
			entity.Visible = visible;
		}
	}

	/// <summary>
	/// A grid with its bubble, label and node labels.
	/// </summary>
	private static IEnumerable<ObjectId> GridParts(ColumnGridEntity grid)
	{
		yield return grid.ObjectId;
		yield return grid.BubbleId;
		yield return grid.TextId;
		foreach (ObjectId id in grid.NodeTextIds)
		{
			yield return id;
		}
	}

	/// <summary>
	/// Where two straight grid lines cross in plan (end points included), at the first line's
	/// height.
	/// </summary>
	private static bool GridIntersection(ColumnGridEntity a, ColumnGridEntity b, out Point3d node)
	{
		node = Point3d.Origin;
		if (a.IsArc || b.IsArc)
		{
			return false;
		}
		Point3d p = a.Start, q = b.Start;
		Vector3d r = a.End - p, s = b.End - q;
		double cross = r.X * s.Y - r.Y * s.X;
		if (Math.Abs(cross) < GeomTolerance * r.Length * s.Length)
		{
			return false;
		}
		double qpx = q.X - p.X, qpy = q.Y - p.Y;
		double t = (qpx * s.Y - qpy * s.X) / cross;
		double u = (qpx * r.Y - qpy * r.X) / cross;
		if (t < -GeomTolerance || t > 1 + GeomTolerance || u < -GeomTolerance || u > 1 + GeomTolerance)
		{
			return false;
		}
		node = p + r * t;
		return true;
	}

	/// <summary>
	/// The nodes where the given grids cross grids of the other list, each once, with the two
	/// grids that make it.
	/// </summary>
	private static List<Tuple<Point3d, ColumnGridEntity, ColumnGridEntity>> GridNodes(List<ColumnGridEntity> grids, List<ColumnGridEntity> others)
	{
		List<Tuple<Point3d, ColumnGridEntity, ColumnGridEntity>> nodes = new List<Tuple<Point3d, ColumnGridEntity, ColumnGridEntity>>();
		foreach (ColumnGridEntity a in grids)
		{
			foreach (ColumnGridEntity b in others)
			{
				if (a == b || !GridIntersection(a, b, out Point3d node))
				{
					continue;
				}
				if (!nodes.Any(n => n.Item1.DistanceTo(node) < GeomTolerance))
				{
					nodes.Add(Tuple.Create(node, a, b));
				}
			}
		}
		return nodes;
	}

	/// <summary>
	/// The column grids among the objects the user selects; an empty list (and a message) when
	/// the selection holds none.
	/// </summary>
	private static List<ColumnGridEntity> SelectGrids(string prompt)
	{
		PromptSelectionOptions options = new PromptSelectionOptions();
		options.MessageForAdding = prompt;
		PromptSelectionResult result = CurrentEditor().GetSelection(options);
		List<ColumnGridEntity> grids = new List<ColumnGridEntity>();
		if (result.Status == PromptStatus.OK)
		{
			foreach (ObjectId id in result.Value.GetObjectIds())
			{
				ColumnGridEntity grid = OpenAs<ColumnGridEntity>(id);
				if (grid != null)
				{
					grids.Add(grid);
				}
			}
		}
		if (grids.Count == 0)
		{
			PrintMessage("\nNo column grids have been selected");
		}
		return grids;
	}
}
