using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using Document = Autodesk.Revit.DB.Document;
using System.IO;
using FenveLor.Models;

namespace FenveLor.HelperClasses
{
    internal static class LINKo7CurrentGlobalVars      //// the variables that are specific to a docment are within LINKo7GlobalVars class which are inside this class in the Dictionary SavedStates and are updateds using the Update method
    {
        // Holds the UIApplication and UIDocument

        internal static UIApplication m_UIApplication = null;
        internal static UIDocument m_UIDocument = null;

        //
        static internal Dictionary<string, LINKo7GlobalVars> SavedStates;

        /// <summary>
        /// This is the same object as the SavedStates entry for LINKo7GV.Doc, so writes through it
        /// change that model's settings.
        /// </summary>
        static internal LINKo7GlobalVars _savedState = null;

        static internal LINKo7GlobalVars _savedStateBackup = new LINKo7GlobalVars();

        static internal Autodesk.Revit.ApplicationServices.Application m_revit = null;


        /// <summary>
        /// States are keyed by doc.Title, so two open models with the same title share one state.
        /// doc must not be null.
        /// </summary>
        internal static void Update(Document doc)
        {
            // On the first call this branch adds the entry, so the lookup below then simply finds
            // it.
            if (SavedStates == null)
            {
                SavedStates = new Dictionary<string, LINKo7GlobalVars>();
                _savedState = new LINKo7GlobalVars();
                SavedStates.Add(doc.Title, _savedState);
                LINKo7GV.Doc = doc;
            }

            if (SavedStates.ContainsKey(doc.Title))
            {
                _savedState = SavedStates[doc.Title];
                LINKo7GV.Doc = doc;
            }
            else
            {
                _savedState = new LINKo7GlobalVars();
                SavedStates.Add(doc.Title, _savedState);
                LINKo7GV.Doc = doc;
            }

            // shared folder for exchanging files
            string sProgramData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            string sSharedFolder = sProgramData + "\\SharedLINKo7\\";

            if (!Directory.Exists(sSharedFolder))
            {
                System.IO.Directory.CreateDirectory(sSharedFolder);
            }

            _savedState.SharedFolder = sSharedFolder;

            // This is only reassigned for family documents. For a project document it keeps the
            // previous family's creator.
            if (LINKo7GV.Doc.IsFamilyDocument)
            {
                LINKo7GV.m_familyCreator = LINKo7GV.Doc.FamilyCreate;
            }

            LINKo7GV.Doc.GetUnits().GetType();

            // Only metric models change this value here. Because states are reused, the value
            // persists for that model across later calls.
            if (LINKo7GV.Doc.DisplayUnitSystem == DisplayUnit.METRIC)
            {
                _savedState._IFCUnitsRevit = IFCUnits.Millimetre;
            }

        }

    }
}
