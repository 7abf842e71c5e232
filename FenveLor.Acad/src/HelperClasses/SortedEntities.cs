/*
 * SortedEntities groups ObjectIds of drawing entities into one collection per kind: pipe,
 * coupling, flange, cap, elbow, tee, cross, reducer, valve, equipment, connector and other. It
 * also keeps a reference to a Database. Every collection is created empty when the object is
 * built, so callers can add to any of them at once without a null check.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PnPProject;
using Autodesk.ProcessPower.ProjectManager;
using FenveLor.Models;
using FenveLor.ViewModels;


namespace FenveLor.HelperClasses
{
    [Serializable]
    public class SortedEntities
    {
        /// <summary>
        /// Nothing here assigns db, so it stays null until a caller sets it.
        /// </summary>
        public Database db;
        //Pipe only
        public ObjectIdCollection _PipeIdCol = new ObjectIdCollection();
        public ObjectIdCollection _CouplingIdCol = new ObjectIdCollection();
        public ObjectIdCollection _FlangeIdCol = new ObjectIdCollection();
        public ObjectIdCollection _CapIdCol = new ObjectIdCollection();
        public ObjectIdCollection _ElbowIdCol = new ObjectIdCollection();
        public ObjectIdCollection _TeeIdCol = new ObjectIdCollection();
        public ObjectIdCollection _CrossIdCol = new ObjectIdCollection();
        public ObjectIdCollection _ReducerIdCol = new ObjectIdCollection();
        public ObjectIdCollection _ValveIdCol = new ObjectIdCollection();
        //Plant3D
        public ObjectIdCollection _EquipmenrIdCol = new ObjectIdCollection();
        public ObjectIdCollection _ConnectorIdCol = new ObjectIdCollection();

        public ObjectIdCollection _OtherIdCol = new ObjectIdCollection();
    }
}
