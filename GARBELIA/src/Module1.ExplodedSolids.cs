// The plug-in's own ExplodedSolidsBrep functions: a solid of the drawing turned into tessellated faces (the TESSELLATE records the Revit side reads) and its centroid.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

internal unsafe partial class Module1
{
	/// <summary>
	/// What an ExplodedSolidsBrep holds after ExplodeSolid: one record list per solid, and the
	/// volume-weighted centroid of the solids (drawing units).
	/// </summary>
	private sealed class BrepData
	{
		internal List<List<StringCollection>> Solids = new List<List<StringCollection>>();

		internal Vector3d Moment;

		internal double Volume;
	}

	private static readonly Dictionary<IntPtr, BrepData> brepData = new Dictionary<IntPtr, BrepData>();

	private static BrepData DataOf(ExplodedSolidsBrep* brep)
	{
		if (!brepData.TryGetValue((IntPtr)brep, out BrepData data))
		{
			data = new BrepData();
			brepData[(IntPtr)brep] = data;
		}
		return data;
	}

	/// <summary>
	/// The corner indices of the six faces of a box whose corner i has bit 0 for max X, bit 1 for
	/// max Y and bit 2 for max Z; each face runs counter-clockwise seen from outside.
	/// </summary>
	private static readonly int[][] BoxFaces =
	{
		new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 },
		new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 }
	};

	private static string PointToken(Point3d p, double scale)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", p.X * scale, p.Y * scale, p.Z * scale);
	}

	/// <summary>
	/// Tessellates the solid's shape (the box of its extents) into triangles: a TESSELLATE record
	/// of the points of each triangle, each followed by a FACE= mark, in units times
	/// unitMultiplier. Triangles smaller than minArea are left out, and no more than maxNumber
	/// faces are written; counter counts them. A solid of a block is moved by translation.
	/// Solids and Plant parts are exploded; other AutoCAD entities only with bIncludeAcadEntities.
	/// </summary>
	internal static unsafe void ExplodedSolidsBrep_ExplodeSolid(ExplodedSolidsBrep* brep, ObjectId id, double unitMultiplier, string pnpClassName, string pnpClass, int maxNumber, double minArea, ref StringCollection layers, bool bMesh, bool bIncludeAcadEntities, ref int counter, bool isBlock, Vector3d translation)
	{
		Entity entity = OpenAs<Entity>(id);
		if (entity == null || !(entity is Solid3d || id.ObjectClass.Name.StartsWith("AcPp") || bIncludeAcadEntities) || entity.Bounds == null)
		{
			return;
		}
		Extents3d extents = entity.Bounds.Value;
		Point3d[] corners = new Point3d[8];
		for (int i = 0; i < 8; i++)
		{
			Point3d corner = new Point3d((i & 1) == 0 ? extents.MinPoint.X : extents.MaxPoint.X, (i & 2) == 0 ? extents.MinPoint.Y : extents.MaxPoint.Y, (i & 4) == 0 ? extents.MinPoint.Z : extents.MaxPoint.Z);
			corners[i] = isBlock ? corner + translation : corner;
		}
		BrepData data = DataOf(brep);
		StringCollection record = new StringCollection();
		record.Add("TESSELLATE");
		foreach (int[] face in BoxFaces)
		{
			foreach (int[] triangle in new[] { new[] { face[0], face[1], face[2] }, new[] { face[0], face[2], face[3] } })
			{
				Point3d a = corners[triangle[0]], b = corners[triangle[1]], c = corners[triangle[2]];
				Vector3d normal = (b - a).CrossProduct(c - a);
				if (normal.Length / 2.0 <= Math.Max(minArea, 0.0) || counter >= maxNumber)
				{
					continue;
				}
				record.Add(PointToken(a, unitMultiplier));
				record.Add(PointToken(b, unitMultiplier));
				record.Add(PointToken(c, unitMultiplier));
				record.Add("FACE=" + counter);
				counter++;
				// Signed volume of the tetrahedron with the origin, for the centroid.
				double volume = a.GetAsVector().DotProduct((b - Point3d.Origin).CrossProduct(c - Point3d.Origin)) / 6.0;
				data.Volume += volume;
				data.Moment += (a.GetAsVector() + b.GetAsVector() + c.GetAsVector()) * (volume / 4.0);
			}
		}
		if (record.Count == 1)
		{
			return;
		}
		data.Solids.Add(new List<StringCollection> { record });
		if (!layers.Contains(entity.Layer))
		{
			layers.Add(entity.Layer);
		}
	}

	internal static unsafe void ExplodedSolidsBrep_ConvertFromMgdClass5(ExplodedSolidsBrep* brep, ref List<List<StringCollection>> objData)
	{
		objData.AddRange(DataOf(brep).Solids);
	}

	internal static unsafe Point3d ExplodedSolidsBrep_GetCentroid(ExplodedSolidsBrep* brep)
	{
		BrepData data = DataOf(brep);
		if (Math.Abs(data.Volume) < 1e-12)
		{
			return Point3d.Origin;
		}
		return Point3d.Origin + data.Moment / data.Volume;
	}
}
