/*
 * Revit command that saves the active UI document and document to shared globals, then, if the
 * IsTerraine check passes, clears the saved message-shown flag and opens the units dialog. Errors
 * are shown as "Error 41" messages, and Succeeded is returned either way.
 */
using System;
using FenveLor.HelperClasses;
using FenveLor.Views;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveLor.Models;

namespace FenveLor.Commands;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class LINKo7Units : IExternalCommand
{
    private void DoIt()
    {
        LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = false;
        // ShowDialog is modal, so Execute returns only after the user closes the units window.
        new UnitsView_Pro().ShowDialog();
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
            GeneralUtils.DisplayMessage("Error 41: " + e.Message);
        }

        return Result.Succeeded;
    }
}
