/*
 * Revit command that stores the active UI document and document in shared globals, increments the
 * shared command counter, and opens a help web page in the default browser. A launch failure is
 * shown as an "RVM-910" message instead of being thrown, and Revit always gets Succeeded.
 */
using System;
using System.Diagnostics;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveLor.HelperClasses;
using FenveLor.Models;

namespace FenveLor.Commands;

[Transaction(TransactionMode.Manual)]
[Regeneration(RegenerationOption.Manual)]
public class LINKo7Help : IExternalCommand
{
    public Result Execute
        (ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
    {
        LINKo7CurrentGlobalVars.m_UIDocument = commandData.Application.ActiveUIDocument;
        LINKo7GV.Doc = commandData.Application.ActiveUIDocument.Document;
        LINKo7GV.bRevmo8CommandIssued++;
        try
        {
            var url = "https://www.vendor.example/planto3revithelp";
            // With shell execution the operating system hands the address to its registered
            // browser; without it, Process.Start would try to run the address as an executable and
            // throw.
            var psi = new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            };

            Process.Start(psi);
        }
        catch (Exception e)
        {
            GeneralUtils.DisplayMessage("Error RVM-910" + e.Message);
        }

        return Result.Succeeded;
    }
}
