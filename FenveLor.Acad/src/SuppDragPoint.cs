using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dObjects;

namespace FenveLor
{
    //Class to move supports; a support dropped over a pipe snaps onto the pipe's axis
    class SuppDragPoint : EntityJig
    {
        Point3d m_CurrentPos;
        JigPromptPointOptions m_Opts;
        PartSizeProperties m_Part;
        Editor m_Editor;
        // The pipe under the cursor, as the point monitor last saw it.
        ObjectId m_HoverId = ObjectId.Null;

        /// <summary>
        /// The pipe the support was placed on, or Null when it was placed free.
        /// </summary>
        public ObjectId SnapId { get; private set; } = ObjectId.Null;

        public SuppDragPoint(Support support, PartSizeProperties part) :
            base(support)
        {
            this.m_Part = part;
            this.m_CurrentPos = support.Position;
            this.m_Opts = new JigPromptPointOptions("\nSelect support position");
            m_Opts.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted;
        }

        /// <summary>
        /// Places the support at once on the given point of the given pipe.
        /// </summary>
        public SuppDragPoint(Support support, PartSizeProperties part, ObjectId pipeId, Point3d pipePoint) :
            this(support, part)
        {
            SnapId = pipeId;
            MoveTo(pipePoint);
        }

        public void StartPointMonitor()
        {
            m_Editor = Application.DocumentManager.MdiActiveDocument.Editor;
            m_Editor.PointMonitor += Editor_PointMonitor;
        }

        public void StopPointMonitor()
        {
            if (m_Editor != null)
            {
                m_Editor.PointMonitor -= Editor_PointMonitor;
            }
            m_Editor = null;
            m_HoverId = ObjectId.Null;
        }

        private void Editor_PointMonitor(object sender, PointMonitorEventArgs e)
        {
            m_HoverId = ObjectId.Null;
            FullSubentityPath[] paths = e.Context.GetPickedEntities();
            if (paths == null) return;
            foreach (FullSubentityPath path in paths)
            {
                ObjectId[] ids = path.GetObjectIds();
                if (ids.Length == 0) continue;
                // The last id in the path is the picked object itself.
                ObjectId id = ids[ids.Length - 1];
                if (id.ObjectClass.DxfName.ToUpper().Equals("ACPPPIPE"))
                {
                    m_HoverId = id;
                    return;
                }
            }
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            PromptPointResult res = prompts.AcquirePoint(m_Opts);
            if (res.Status != PromptStatus.OK)
            {
                return SamplerStatus.Cancel;
            }
            Point3d pt = res.Value;
            ObjectId snap = ObjectId.Null;
            if (!m_HoverId.IsNull && ClosestOnPipe(m_HoverId, ref pt))
            {
                snap = m_HoverId;
            }
            if (pt.IsEqualTo(m_CurrentPos) && snap == SnapId)
            {
                return SamplerStatus.NoChange;
            }
            SnapId = snap;
            MoveTo(pt);
            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            return true;
        }

        // TransformBy accumulates on the entity, so only the move since the last position is applied.
        private void MoveTo(Point3d pt)
        {
            Entity.TransformBy(Matrix3d.Displacement(pt - m_CurrentPos));
            m_CurrentPos = pt;
        }

        // Moves pt to the nearest point of the pipe's axis, ends included.
        private static bool ClosestOnPipe(ObjectId pipeId, ref Point3d pt)
        {
            using (Transaction tr = pipeId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Pipe pipe = tr.GetObject(pipeId, OpenMode.ForRead) as Pipe;
                if (pipe == null) return false;
                Vector3d axis = pipe.EndPoint - pipe.StartPoint;
                double len2 = axis.DotProduct(axis);
                if (len2 <= 0) return false;
                double t = (pt - pipe.StartPoint).DotProduct(axis) / len2;
                if (t < 0) t = 0;
                if (t > 1) t = 1;
                pt = pipe.StartPoint + axis * t;
                return true;
            }
        }
    }
}
