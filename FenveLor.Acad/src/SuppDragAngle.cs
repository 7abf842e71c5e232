/*
 * Lets the user rotate a support interactively, about an axis through its position taken from its
 * XAxis, by dragging an angle. The entity is transformed inside Sampler, so each sample applies
 * only the change from the last applied angle, and any non-OK input returns it to its starting
 * rotation.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dObjects;

namespace FenveLor
{
    //Class to rotate supports
    class SuppDragAngle : EntityJig
    {
        double m_CurrentAngle;
        double m_DefaultAngle;
        Point3d m_Position;
        Vector3d m_ZAxis;
        Matrix3d m_Trans;
        JigPromptAngleOptions m_Opts;

        public SuppDragAngle(Support support) :
            base(support)
        {
            //Variable initialization
            this.m_CurrentAngle = this.m_DefaultAngle = support.Rotation;
            this.m_Position = support.Position;
            this.m_ZAxis = support.XAxis;
            this.m_Trans = Matrix3d.Identity;
            this.m_Opts = new JigPromptAngleOptions("\nSelect rotation angle");

            m_Opts.UserInputControls = UserInputControls.NullResponseAccepted;
            m_Opts.Cursor |= CursorType.RubberBand;
            m_Opts.BasePoint = support.Position;
            m_Opts.UseBasePoint = true;

            this.m_Opts.DefaultValue = this.m_DefaultAngle;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            PromptDoubleResult res = prompts.AcquireAngle(m_Opts);

            if (res.Status == PromptStatus.OK)
            {
                // An unchanged angle skips the transform and redraw.
                if (this.m_CurrentAngle == res.Value)
                    return SamplerStatus.NoChange;

                // The entity already sits at m_CurrentAngle, so only the difference is applied:
                // moving from 0.5 to 0.8 rotates by 0.3.
                m_Trans = Matrix3d.Rotation(res.Value - m_CurrentAngle, m_ZAxis, m_Position);
                m_CurrentAngle = res.Value;
            }
            else
            {
                // This undoes every rotation applied so far.
                m_Trans = Matrix3d.Rotation(m_DefaultAngle - m_CurrentAngle, m_ZAxis, m_Position);
                m_CurrentAngle = m_DefaultAngle;
            }
            //Now we can do the transformation just once at the end
            Entity.TransformBy(m_Trans);

            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            // There is no work here because Sampler has already moved the entity.
            return true;
        }
    }
}
