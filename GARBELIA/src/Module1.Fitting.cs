// The plug-in's own LRCInterface functions that work with the user's picks: placing a Plant 3D fitting from its spec and selecting one object.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dTagUtil;

internal unsafe partial class Module1
{
	/// <summary>
	/// Places the spec part of the given type, long description (PartFamilyLongDesc) and size at
	/// the point the user picks, as an inline asset of the drawing in the current line number.
	/// </summary>
	internal static unsafe void LRCInterface_InsertFitting(LRCInterface* iface, string partType, string longdesc, string spec, string currentSize)
	{
		SpecPart part = SpecManager.GetSpecManager().SelectParts(spec, partType).FirstOrDefault(p =>
			string.Equals(Convert.ToString(p.PropValue("PartFamilyLongDesc")), longdesc, StringComparison.OrdinalIgnoreCase)
			&& string.Equals(Convert.ToString(p.PropValue("Size")), currentSize, StringComparison.OrdinalIgnoreCase));
		if (part == null)
		{
			PrintMessage("\nNo " + partType + " " + longdesc + " of size " + currentSize + " in spec " + spec);
			return;
		}
		PromptPointResult picked = CurrentEditor().GetPoint("\nSpecify the insertion point of the " + partType + ": ");
		if (picked.Status != PromptStatus.OK)
		{
			return;
		}
		PipeInlineAsset fitting = new PipeInlineAsset();
		fitting.PartSizeProperties.Type = part.Type;
		fitting.PartSizeProperties.Spec = part.Spec;
		fitting.PartSizeProperties.PartId = part.PartId;
		fitting.PartSizeProperties.NominalDiameter = part.NominalDiameter;
		foreach (string name in part.PropNames)
		{
			fitting.PartSizeProperties.SetPropValue(name, part.PropValue(name));
		}
		fitting.Position = picked.Value;
		using (PipingObjectAdder adder = new PipingObjectAdder(DataLinksManager3d.Get3dManager(PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager), CurrentDocument().Database))
		{
			adder.LineGroupId = PnP3dTagFormat.findOrCreateNewLineGroup(new UISettings().CurrentLineNumber);
			adder.Add(part, fitting);
		}
	}

	/// <summary>
	/// The object the user picks and the point he picks it at.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LRCInterface_GetSingleSelect(LRCInterface* iface, string prompt, ref ObjectId id, ref Point3d pt)
	{
		PromptEntityResult picked = CurrentEditor().GetEntity(prompt);
		if (picked.Status != PromptStatus.OK)
		{
			return false;
		}
		id = picked.ObjectId;
		pt = picked.PickedPoint;
		return true;
	}
}
