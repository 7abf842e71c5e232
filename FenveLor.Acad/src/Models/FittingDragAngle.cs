/*
 * Lets the user drag a rotation angle for a PipeInlineAsset as an EntityJig, turning the fitting
 * about its own Z axis through its position. Sampler reads an angle, transforms the entity by the
 * difference from the last applied angle and records the new angle. m_CurrentAngle must therefore
 * always match the entity's actual rotation, and Update has nothing left to do.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dObjects;

namespace FenveLor.Models
{
    public class FittingDragAngle : EntityJig
    {
        private double m_CurrentAngle;
        private double m_DefaultAngle;
        private Point3d m_Position;
        private Vector3d m_ZAxis;
        private Matrix3d m_Trans;
        private JigPromptAngleOptions m_Opts;

        /// <summary>
        /// The starting angle is the fitting's X axis measured from world X around the fitting's Z
        /// axis. It serves both as the current angle and as the default restored on a non-OK
        /// result.
        /// </summary>
        public FittingDragAngle(PipeInlineAsset fitting)
            : base(fitting)
        {
            // Initialize our jig parameters  
            m_CurrentAngle = m_DefaultAngle =
                                Vector3d.XAxis
                                        .GetAngleTo(fitting.XAxis, fitting.ZAxis);
            m_Position = fitting.Position;
            m_ZAxis = fitting.ZAxis;
            m_Trans = Matrix3d.Identity;

            m_Opts =
                new JigPromptAngleOptions("\nSelect rotation angle:")
                {
                    UserInputControls = UserInputControls.NullResponseAccepted
                };
            m_Opts.Cursor |= CursorType.RectangularCursor;

            m_Opts.BasePoint = fitting.Position;
            m_Opts.UseBasePoint = true;

            m_Opts.DefaultValue = m_DefaultAngle;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            PromptDoubleResult res = prompts.AcquireAngle(m_Opts);
            // On OK, an angle equal to the last applied one returns NoChange, so nothing is
            // transformed or redrawn.
            if (res.Status == PromptStatus.OK)
            {
                // Check if the point has actually changed
                if (m_CurrentAngle == res.Value)
                    return SamplerStatus.NoChange;

                // Rotations are incremental. Going from 0.5 to 1.5 radians applies a rotation of
                // 1.0, because the entity already carries the earlier 0.5.
                m_Trans = Matrix3d.Rotation(
                  res.Value - m_CurrentAngle,
                  m_ZAxis,
                  m_Position
                );
                m_CurrentAngle = res.Value;
            }
            else
            {
                // Any non-OK result, such as the null response the options accept, rotates the
                // fitting back to its starting angle.
                m_Trans = Matrix3d.Rotation(
                  m_DefaultAngle - m_CurrentAngle,
                  m_ZAxis,
                  m_Position
                );
                m_CurrentAngle = m_DefaultAngle;
            }

            // Update the dragged objects accordingly

            Entity.TransformBy(m_Trans);
            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            return true;
        }
    }
}
