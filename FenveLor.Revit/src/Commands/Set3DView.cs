/*
 * Revit command that, when the IsTerraine check passes, builds a view with
 * GeneralUtils.CreateLINKo7View1 and makes it the active view. Execute must fill the shared
 * globals first, because DoIt reads m_UIDocument. Errors become "Error 46" messages, and Succeeded
 * is always returned.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveLor.HelperClasses;
using FenveLor.Models;

namespace FenveLor.Commands;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class Set3DView : IExternalCommand
{
    private void DoIt()
    {
        LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = false;
        // Unlike the help command, the counter goes up only when the check passes and DoIt runs.
        LINKo7GV.bRevmo8CommandIssued++;
        LINKo7CurrentGlobalVars.m_UIDocument.ActiveView = GeneralUtils.CreateLINKo7View1();
    }

    public Result Execute
        (ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
    {
        LINKo7CurrentGlobalVars.m_UIDocument = commandData.Application.ActiveUIDocument;
        LINKo7GV.Doc = commandData.Application.ActiveUIDocument.Document;

        try
        {
            var sType = new IsTerraine();
            if (sType.IsTerain()) DoIt();

            else if (sType.IsTerain()) DoIt();
        }
        catch (Exception e)
        {
            GeneralUtils.DisplayMessage("Error 46: " + e.Message);
        }

        return Result.Succeeded;
    }
}
