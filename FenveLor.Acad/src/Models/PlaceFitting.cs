/*
 * Starts placement of a piping fitting for a given spec, size and line number. RunAsync checks for
 * an open Plant project and fills UISettings. It then stores part type, long description, spec and
 * size in static LINKo7PLANTGV fields and queues the Plo3InsertFitting command in the active
 * document, cancelling any running commands first. Exceptions are written to the editor.
 */
using System;
using System.Threading.Tasks;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.P3dUI;
using Plant = Autodesk.ProcessPower.PlantInstance.PlantApplication;
using Autodesk.AutoCAD.Runtime;
using FenveLor.HelperClasses;

namespace FenveLor.Models
{
    public class PlaceFitting
    {
        public async Task RunAsync(string spec, string CurrentSize, string CurrentLineNumber, string shortdesc, string partType, string longdesc)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            try
            {
                var p = Plant.CurrentProject;

                // Without a current Plant project there is nothing to place into, so the method
                // ends silently.
                if (p == null)
                    return;

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;

                // Get DataLinksManager for current document
                DataLinksManager3d.Get3dManager(p.ProjectParts["Piping"].DataLinksManager);

                var uiSettings = new UISettings();
                var specMgr = SpecManager.GetSpecManager();

                uiSettings.CurrentLineNumber = CurrentLineNumber;
                uiSettings.CurrentSpec = spec;
                uiSettings.CurrentSize = CurrentSize;

                string s = "";
                string sCMDNAMES = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDNAMES");
                if (sCMDNAMES.Length > 0)
                {
                    string[] vCMDNAMES = sCMDNAMES.Split(new char[] { '\'' });
                    int iLen = vCMDNAMES.Length;
                    for (int i = 0; i < iLen; i++)
                    {
                        s = s + '\u0003';
                    }
                }
                Document doc2d = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                // The queued command text carries none of these values, so they are handed over
                // through static fields, which must be set before SendStringToExecute.
                LINKo7PLANTGV.partType = partType;
                LINKo7PLANTGV.longdesc = longdesc;
                LINKo7PLANTGV.spec = spec;
                LINKo7PLANTGV.CurrentSize = CurrentSize;
                // The trailing space submits the command name. The flags activate the document, do
                // not wrap up an inactive one, and suppress echo.
                doc2d.SendStringToExecute(s + "Plo3InsertFitting " , true, false, false);

            }
            catch (System.Exception ex)
            {
                if (ex.Message != null)
                    ed.WriteMessage(ex.Message);
            }

        }

    }
}
