using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using FenveLor.HelperClasses;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace FenveLor
{
    /// <summary>
    /// Watches the open drawings' commands. When a command ends, the jobs that follow up on the
    /// objects it made run: new supports are tagged, new beams update the steel, and a running
    /// replace hands the new objects to the Modify pane.
    /// </summary>
    public class DocumentEvents
    {
        private readonly List<Document> _hooked = new List<Document>();
        private readonly List<Document> _open = new List<Document>();

        public DocumentEvents()
        {
            collectAllDocs();
            Do();
        }

        public void collectAllDocs()
        {
            _open.Clear();
            foreach (Document doc in Application.DocumentManager)
            {
                if (!_open.Contains(doc))
                {
                    _open.Add(doc);
                }
            }
        }

        /// <summary>
        /// Hooks every collected document not hooked yet and lets go of those no longer open.
        /// </summary>
        public void Do()
        {
            foreach (Document doc in _open)
            {
                if (!_hooked.Contains(doc))
                {
                    doc.CommandEnded += Document_CommandEnded;
                    _hooked.Add(doc);
                }
            }
            for (int i = _hooked.Count - 1; i >= 0; i--)
            {
                if (!_open.Contains(_hooked[i]))
                {
                    _hooked[i].CommandEnded -= Document_CommandEnded;
                    _hooked.RemoveAt(i);
                }
            }
        }

        public void removeDoc(ref Document doc)
        {
            if (doc == null) return;
            if (_hooked.Remove(doc))
            {
                doc.CommandEnded -= Document_CommandEnded;
            }
            _open.Remove(doc);
        }

        private void Document_CommandEnded(object sender, CommandEventArgs e)
        {
            Document doc = sender as Document;
            if (doc == null) return;
            string cmd = e.GlobalCommandName.ToUpper();
            try
            {
                if (LINKo7PLANTGV._supportIds.Count > 0)
                {
                    // AutoTag clears _supportIds when done.
                    GeneralUtils.AutoTag(GeneralUtils.GetAppSupports(doc.Database));
                }
                if (LINKo7PLANTGV._structIds.Count > 1)
                {
                    GeneralUtils.UpdateSteel();
                    LINKo7PLANTGV._structIds.Clear();
                }
                if (LINKo7PLANTGV.replaceStarted)
                {
                    ReplaceInModifyPane(cmd);
                }
            }
            catch (System.Exception ex)
            {
                doc.Editor.WriteMessage("\n" + ex.Message);
            }
        }

        // Plates come back through ReplacePlates; beams and footings are paired with the ids they
        // replace.
        private static void ReplaceInModifyPane(string cmd)
        {
            if (garbeliaAutoAppLoader.m_ModifyView == null) return;
            if (cmd.Contains("PLANTSTEELPLATE"))
            {
                garbeliaAutoAppLoader.m_ModifyView.ReplacePlates();
            }
            else if (cmd.Contains("PLNT3STEELINSERT") || cmd.Contains("PLNT3STEELFOOTING"))
            {
                garbeliaAutoAppLoader.m_ModifyView.RefreshReplaced();
            }
        }
    }
}
