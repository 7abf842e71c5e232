/*
 * Tree node describing a Revit family, type or element for the specification tree, carrying
 * category, paths, names, spec type and child Nodes. It is XML-serializable, and runtime-only
 * members such as EID, TreeID and SteelConnectionsItems are marked [XmlIgnore]. The copy
 * constructor builds a node without children from another node, and CompareTo gives an ordering
 * usable for sorting.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using FenveLor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

namespace FenveLor.ViewModels
{
	[Serializable]
	public class TVNode : ViewModelBase, IComparable
	{
		[XmlIgnore]
		public List<TVNode> ListItems_Type;
		/// <summary>
		/// Starts null and is set to null again by the default constructor.
		/// </summary>
		public List<String> _SectionProperties = null;
		public CESolidLight Solids { get; set; }

		/// <summary>
		/// Sets the defaults; Category becomes OST_Columns here, overriding the INVALID
		/// initializer, while PileType keeps its initializer value of -1.
		/// </summary>
		public TVNode()
		{
			FileName = "";
			Nodes = new ObservableCollection<TVNode>();
			SpecType = 0;
			IsType = false;
			Category = BuiltInCategory.OST_Columns;
			FamilyName = "";
			Name = "";
			TypeName = "";
			EID = 0;
			FullPath = "";
			IsRoot = false;
			_SectionProperties = null;
			GUID = "";
			TypeId = "";
			TreeID = 0;
			IsExpanded = false;
		}
		public ObservableCollection<TVNode> Nodes { get; set; }
		/// <summary>
		/// Copies only some members: Nodes and FileName stay null, TypeName, GUID and TypeId keep
		/// their empty initializers, the source's file name becomes FamilyName and its TypeName
		/// becomes Name.
		/// </summary>
		public TVNode(TVNode ti)
		{
			SpecType = ti.SpecType;
			IsType = ti.IsType;
			Category = ti.Category;
			// Fills a blank file name on the source node itself from FullPath, so C:\a\Beam.rfa
			// gives Beam; a null ti.FileName makes Trim throw.
			if (ti.FileName.Trim().Length == 0 && File.Exists(ti.FullPath))
			{
				ti.FileName = System.IO.Path.GetFileNameWithoutExtension(ti.FullPath);
			}
			FamilyName = ti.FileName;
			Name = ti.TypeName;
			EID = ti.EID;
			FullPath = ti.FullPath;
			Solids = ti.Solids;
		}
		[XmlIgnore]
		public bool IsExpanded { get; set; }
		[XmlIgnore]
		public int EID { get; set; }
		[XmlIgnore]
		public int TreeID { get; set; }
		public bool IsType { get; set; }
		public bool IsRoot { get; set; }
		public int SpecType { get; set; }
		public ElementSpecType _ElementSpecType { get; set; }
		public string FileName { get; set; }
		[XmlIgnore]
		public string TypeId { get; set; } = "";
		public StructuralMaterialType StructuralMaterialType1 { get; set; } = StructuralMaterialType.Generic;
		public StructuralSectionShape StructuralSectionShape1 { get; set; } = StructuralSectionShape.CProfile;
		public string FullPath { get; set; } = "";
		public string TypeName { get; set; } = "";
		public string GUID { get; set; } = "";
		[XmlIgnore]
		public SCItems SteelConnectionsItems { get; set; }
		public string FamilyName { get; set; } = "";
		public BuiltInCategory Category { get; set; } = BuiltInCategory.INVALID;
		public string Name { get; set; } = "";
		public int PileType { get; set; } = -1;
		/// <summary>
		/// Orders by SpecType, FullPath, Name, IsType and Category in turn; returns 0 when all match. The cast
		/// throws if obj is not a TVNode.
		/// </summary>
		public int CompareTo(object obj)
		{
			var ti = (TVNode)obj;
			int c = SpecType.CompareTo(ti.SpecType);
			if (c == 0) c = string.CompareOrdinal(FullPath, ti.FullPath);
			if (c == 0) c = string.CompareOrdinal(Name, ti.Name);
			if (c == 0) c = IsType.CompareTo(ti.IsType);
			if (c == 0) c = ((int)Category).CompareTo((int)ti.Category);
			return c;
		}
	}
}
