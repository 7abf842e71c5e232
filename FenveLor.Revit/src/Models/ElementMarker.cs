/*
 * Builds a sphere-shaped DirectShape marker of a given radius, tags it with the marked point and
 * moves it there. The sphere is made at the origin by revolving a half-disc profile a full turn.
 * It becomes a Generic Model DirectShape inside its own transaction, gets an extensible-storage
 * entity holding the point as text, and is then translated by the point's offset from the origin.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using System;
using System.Collections.Generic;

namespace FenveLor.Models
{
    static public class ElementMarker
    {
        // create a sphere Form Free Form Element:
        private static void CreateSphereDirectShape(Document doc, double radius, XYZ pt)
        {
            // The profile is a closed half-disc in the XY plane: a straight diameter along Y plus
            // a semicircle through (radius, 0, 0).
            List<Curve> curves = new List<Curve>();

            XYZ center = XYZ.Zero;

            XYZ pt1 = center + new XYZ(0, radius, 0);
            XYZ pt2 = center - new XYZ(0, radius, 0);


            curves.Add(Line.CreateBound(pt1, pt2));

            // Create an arc that will form a circle with the line we just created.
            curves.Add(Arc.Create(pt2, pt1, center + new XYZ(radius, 0, 0)));


            CurveLoop curveLoop = CurveLoop.Create(curves);

            SolidOptions solidOptions = new SolidOptions(ElementId.InvalidElementId,
              ElementId.InvalidElementId);

            // The frame's third axis is BasisY, which runs along the diameter line, and the
            // profile is revolved about that axis, so a full 2π turn sweeps the half-disc into a
            // sphere.
            Frame frame =
              new Frame(center, XYZ.BasisX, -XYZ.BasisZ, XYZ.BasisY);

            if (Frame.CanDefineRevitGeometry(frame))
            {
                // Create revolved geometry.
                Solid solid = GeometryCreationUtilities.CreateRevolvedGeometry(
                    frame, new CurveLoop[] { curveLoop }, 0, 2 * Math.PI, solidOptions);


                // The method opens its own transaction, so it must be called while no other
                // transaction is open on the document.
                using (
                  Transaction tx
                    = new Transaction(doc, "Create sphere direct shape"))
                {
                    tx.Start();

                    DirectShape ds = DirectShape.CreateElement(doc,
                      new ElementId(BuiltInCategory.OST_GenericModel));

                    ds.ApplicationId = "Application id";
                    ds.ApplicationDataId = "Geometry object id";

                    ds.SetShape(new GeometryObject[] { solid });

                    // The marked point is stored as comma-joined X,Y,Z text, for example
                    // "1.5,0,-2", in the invariant culture's number format.
                    Entity currentEntity = new Entity(new System.Guid(SchemaUtils.m_csElementMarkerGUID));
                    currentEntity.Set<string>("ELMARKER", pt.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + pt.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + pt.Z.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    ds.SetEntity(currentEntity);
                    XYZ moveTR = pt - XYZ.Zero;
                    Autodesk.Revit.DB.ElementTransformUtils.MoveElement(HelperClasses.LINKo7GV.Doc, ds.Id, moveTR);

                    tx.Commit();
                }
            }
        }


    }
}
