/*
 * Revit command that stores the UI document, document and application in shared statics, runs the
 * IsTerraine check, and opens the PLANTo3 modify-element view when it passes. As in the import
 * command, the check is run a second time if the first call returns false. DoIt resets the message
 * flag, increments the command counter and sets the Modify flag before it shows the view.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveLor.Commands;

/// <summary>
/// Currently the way to modify elements in PLANTo3
/// </summary>
[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class ModifyLINKo7 : IExternalCommand
{
	/// <summary>
	/// DoIt
	/// </summary>
	/// <param name="commandData"></param>
	void DoIt(ExternalCommandData commandData)
	{
		HelperClasses.LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = false;
		HelperClasses.LINKo7GV.bRevmo8CommandIssued++;


		try
		{
		HelperClasses.LINKo7GV.Modify = true;
		// This call uses the commandData application directly, not the stored LINKo7GV.uiapp.
		PLANTo3Application._app.ShowModifyElementView(commandData.Application);
		}
		catch (Exception ex)
		{
			HelperClasses.GeneralUtils.DisplayMessage("Error 44: " + ex.Message);
		}


	}
	/// <summary>
	/// Execute
	/// </summary>
	/// <param name="commandData"></param>
	/// <param name="message"></param>
	/// <param name="elements"></param>
	/// <returns></returns>
	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{
		HelperClasses.LINKo7CurrentGlobalVars.m_UIDocument = commandData.Application.ActiveUIDocument;
		HelperClasses.LINKo7GV.Doc = commandData.Application.ActiveUIDocument.Document;
		HelperClasses.LINKo7GV.m_revit = commandData.Application.Application;
		// Exceptions from creating or running IsTerraine, including failures in its static field
		// setup, are caught here and shown as Error 45. The command still returns Succeeded.
		try
		{	
		var isterain1 = new IsTerraine();
		bool dt = isterain1.IsTerain();				
		if (dt)
		{
			DoIt(commandData);
		}
		else
		{
			if (isterain1.IsTerain())
			{
				DoIt(commandData);
			}
		}
		}
		catch (Exception ex)
		{
			HelperClasses.GeneralUtils.DisplayMessage("Error 45: " + ex.Message);
		}
		return Result.Succeeded;
	}
}
