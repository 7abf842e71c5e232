/*
 * Revit external command that opens one fixed family file for editing through
 * GeneralUtils.EditFamilyFile. It returns Failed with a message when the active document is null
 * or the call throws.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveLor.Commands;

/// <summary>
/// Allows other versions later...
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class Connect1 : IExternalCommand
{
	/// <summary>
	/// Execute
	/// </summary>
	/// <param name="commandData"></param>
	/// <param name="message"></param>
	/// <param name="elements"></param>
	/// <returns></returns>
	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{

		if (commandData.Application.ActiveUIDocument.Document == null)
		{
			message = "Active document is null.";
			return Result.Failed;
		}
		try
		{
			HelperClasses.GeneralUtils.EditFamilyFile(@"C:\ProgramData\Autodesk\RVT 2022\Libraries\English-Imperial\Doors\Commercial\Door-Exterior-Double.rfa", commandData.Application);
			return Result.Succeeded;
		}
		catch (Exception ex)
		{
			// Revit shows the text put in message when the command returns Failed, so the user
			// sees the exception text.
			message = ex.Message;
			return Result.Failed;
		}
	}

}
