using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using FenveLor.HelperClasses;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace FenveLor
{
    /// <summary>
    /// Watches the databases of the open drawings and records each newly appended object in the id
    /// list of the job that follows up on it: supports for auto tagging, pipes, inline assets and
    /// routing lines for the pipe alignment, beams for the steel update, and new structure objects
    /// while a replace runs.
    /// </summary>
    public class DatabaseEvents
    {
        private readonly List<Database> _hooked = new List<Database>();
        private readonly List<Database> _open = new List<Database>();

        public DatabaseEvents()
        {
            collectAllDbs();
            Do();
        }

        public void collectAllDbs()
        {
            _open.Clear();
            foreach (Document doc in Application.DocumentManager)
            {
                if (doc.Database != null && !_open.Contains(doc.Database))
                {
                    _open.Add(doc.Database);
                }
            }
        }

        /// <summary>
        /// Hooks every collected database not hooked yet and lets go of those no longer open.
        /// </summary>
        public void Do()
        {
            foreach (Database db in _open)
            {
                if (!_hooked.Contains(db))
                {
                    db.ObjectAppended += Database_ObjectAppended;
                    _hooked.Add(db);
                }
            }
            for (int i = _hooked.Count - 1; i >= 0; i--)
            {
                if (!_open.Contains(_hooked[i]))
                {
                    _hooked[i].ObjectAppended -= Database_ObjectAppended;
                    _hooked.RemoveAt(i);
                }
            }
        }

        public void removeDb(ref Database db)
        {
            if (db == null) return;
            if (_hooked.Remove(db))
            {
                db.ObjectAppended -= Database_ObjectAppended;
            }
            _open.Remove(db);
        }

        private void Database_ObjectAppended(object sender, ObjectEventArgs e)
        {
            DBObject obj = e.DBObject;
            if (obj == null) return;
            ObjectId id = obj.ObjectId;
            string dxf = id.ObjectClass.DxfName.ToUpper();
            if (dxf.Equals("ACPPSUPPORT"))
            {
                LINKo7PLANTGV._supportIds.Add(id);
            }
            else if (dxf.Equals("ACPPPIPE") || dxf.Equals("ACPPPIPEINLINEASSET"))
            {
                LINKo7PLANTGV._PipeRoutingIds.Add(id);
            }
            else if (dxf.Equals("ACPPSTRUCTUREBEAM"))
            {
                LINKo7PLANTGV._structIds.Add(id);
            }
            else if (dxf.Equals("LINE") && obj is Entity ent && ent.Layer.Equals("PL3_Piping"))
            {
                // Routing lines; they are erased once converted to pipe.
                LINKo7PLANTGV._equipmentIds.Add(id);
            }
            if (LINKo7PLANTGV.replaceStarted && dxf.StartsWith("ACPPSTRUCTURE"))
            {
                LINKo7PLANTGV._replacenewIds.Add(id);
            }
        }
    }
}
