/*
 * Reads and writes AutoCAD extended data under three registered application names: user properties
 * joined with "!`!", BOM values joined with '|', and a fixed "PL3" marker. Each writer first calls
 * AddRegAppTableRecord and then assigns a new ResultBuffer to the object's XData. Each reader
 * walks the TypedValue list, tracks which application's section it is in, and parses only the
 * ASCII strings that follow its own name. Every method swallows exceptions, so a failure leaves
 * the drawing unchanged and readers return their defaults.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using FenveLor.Models;
using System;
namespace FenveLor.HelperClasses
{
    public static class XData
    {
        /// <summary>
        /// Joins the nine UserProp fields in the same order that GetUserXData reads them back. It
        /// works on the active document, so id must belong to that drawing, and the document is not
        /// locked here.
        /// </summary>
        public static void SetUserXData(ObjectId id, UserProp prop)
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (Transaction acTrans = doc.TransactionManager.StartTransaction())
                {
                    DBObject obj = acTrans.GetObject(id, OpenMode.ForWrite);
                    // AutoCAD rejects XData whose application name is not in the RegAppTable, so
                    // registration must come before the assignment below.
                    AddRegAppTableRecord("LINKo7PLANTUserXData", doc);
                    using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName,
                                                                           "LINKo7PLANTUserXData"),
                                                               new TypedValue((int)DxfCode.ExtendedDataAsciiString,
                                                                             prop.LongDescription+"!`!"+prop.Material + "!`!" + prop.NominalDiameter + "!`!" + prop.PressureClass + "!`!" + prop.Schedule + "!`!" + prop.ShortDescription + "!`!" + prop.Specification + "!`!" + prop.Standard+"!`!"+prop.Weight)))
                    {
                        obj.XData = rb;
                        // If any earlier step throws, the transaction is disposed without a commit
                        // and the write is rolled back.
                        acTrans.Commit();
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Fills prop from the "!`!"-joined string and returns whether this add-in's own
        /// application-name entry was found. prop is changed only when the split gives exactly
        /// nine parts, so a value that holds "!`!" itself adds a part and the record is skipped.
        /// </summary>
        public static bool GetUserXData(DBObject obj, ref UserProp prop)
        {
            try
            {
                bool found = false;
                // inApp is reset at every application-name entry, so strings that belong to a
                // later application are not parsed as this add-in's data.
                bool inApp = false;
                ResultBuffer rb = obj.XData;
                if (rb != null)
                {
                    foreach (TypedValue tv in rb)
                    {
                        try
                        {
                            // Only the ASCII string that follows this add-in's own application
                            // name is parsed here; data of other applications is skipped.
                            if (tv.TypeCode.Equals((short)DxfCode.ExtendedDataRegAppName))
                            {
                                inApp = "LINKo7PLANTUserXData".Equals(tv.Value);
                                if (inApp)
                                {
                                    found = true;
                                }
                            }
                            if (tv.TypeCode.Equals((short)DxfCode.ExtendedDataAsciiString) && inApp)
                            {
                                // StringSplitOptions.None keeps empty parts, so blank fields still
                                // count toward the nine. For example, "a!`!!`!c!`!!`!!`!!`!!`!!`!"
                                // splits into nine parts.
                                var dataStrings = ((string)tv.Value).Split(new string[] { "!`!" }, StringSplitOptions.None);
                                if (dataStrings.Length == 9)
                                {
                                   prop.LongDescription=dataStrings[0];
                                   prop.Material = dataStrings[1];
                                   prop.NominalDiameter = dataStrings[2];
                                   prop.PressureClass = dataStrings[3];
                                   prop.Schedule = dataStrings[4];
                                   prop.ShortDescription = dataStrings[5];
                                   prop.Specification = dataStrings[6];
                                   prop.Standard = dataStrings[7];
                                   prop.Weight = dataStrings[8];
                                }
                            }
                        }
                        catch { }
                    }
                    // The buffer is disposed only after every value has been read.
                    rb.Dispose();
                }
                return found;
            }
            catch
            {
                // A failure outside the per-value try reports the data as not found.
                return false;
            }
        }
        /// <summary>
        /// Returns the first '|' part and writes the third part into cost. SetXDataBOM stores price
        /// + "||" + UnitCost, so "12.5||kg" splits into ["12.5", "", "kg"]: the method returns
        /// "12.5" and sets cost to "kg".
        /// </summary>
        public static string GetXDataBOM(Entity obj, ref string cost, Document doc)
        {
            try
            {
                string strUom = "";
                bool found = false;
                ResultBuffer rb = obj.XData;
                if (rb != null)
                {
                    foreach (TypedValue tv in rb)
                    {
                        try
                        {
                            if (tv.TypeCode.Equals((short)DxfCode.ExtendedDataRegAppName))
                            {
                                // found switches at each application name, so only strings inside
                                // the "LINKo7PLANTXDataBOM" section are parsed.
                                found = "LINKo7PLANTXDataBOM".Equals(tv.Value);
                            }
                            if (tv.TypeCode.Equals((short)DxfCode.ExtendedDataAsciiString) && found)
                            {
                                var dataStrings = ((string)tv.Value).Split(new char[] { '|' });
                                // If either stored value contains '|', the part count is not
                                // three, nothing is taken, and cost keeps the caller's value.
                                if (dataStrings.Length == 3)
                                {
                                    strUom = dataStrings[0];
                                    cost = dataStrings[2];
                                }
                            }
                        }
                        catch { }
                    }
                    rb.Dispose();
                }
                // Stays empty when no matching three-part string was found.
                return strUom;
            }
            catch
            {
                return "";
            }
        }
        public static void SetXDataBOM(ObjectId id, string price, string UnitCost, Document doc)
        {
            try
            {
                // The lock allows the write from contexts, such as modeless windows, where AutoCAD
                // requires an explicit document lock.
                using (doc.LockDocument())
                {
                    using (Transaction acTrans = doc.TransactionManager.StartTransaction())
                    {
                        DBObject obj = acTrans.GetObject(id, OpenMode.ForWrite);
                        AddRegAppTableRecord("LINKo7PLANTXDataBOM", doc);
                        using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName,
                                                                               "LINKo7PLANTXDataBOM"),
                                                                   new TypedValue((int)DxfCode.ExtendedDataAsciiString,
                                                                                 price + "||" + UnitCost)))
                        {
                            obj.XData = rb;
                            acTrans.Commit();
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Has no transaction of its own: the caller must pass obj already open for write inside a
        /// transaction it later commits. Otherwise the assignment throws and the exception is
        /// swallowed.
        /// </summary>
        public static void SetXDataPipiLine(DBObject obj, Document doc)
        {
            try
            {
                AddRegAppTableRecord("PL3_PipingLineXdata", doc);
                using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName,
                                                                           "PL3_PipingLineXdata"),
                                                               new TypedValue((int)DxfCode.ExtendedDataAsciiString,
                                                                             "PL3")))
                {
                    obj.XData = rb;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Adds regAppName only when it is missing, so repeated calls with the same name are
        /// harmless.
        /// </summary>
        public static void AddRegAppTableRecord(string regAppName, Document doc)
        {
            try
            {
                Editor ed = doc.Editor;
                Database db = doc.Database;
                using (Transaction acTrans = doc.TransactionManager.StartTransaction())
                {
                    // The table is opened for read, and UpgradeOpen is called only when a record
                    // must be added, so no write open happens when the name already exists.
                    RegAppTable rat = (RegAppTable)acTrans.GetObject(db.RegAppTableId, OpenMode.ForRead, false);
                    if (!rat.Has(regAppName))
                    {
                        rat.UpgradeOpen();
                        RegAppTableRecord ratr = new RegAppTableRecord();
                        ratr.Name = regAppName;

                        rat.Add(ratr);
                        // Registering the new record with the transaction lets the commit keep it
                        // and an abort discard it.
                        acTrans.AddNewlyCreatedDBObject(ratr, true);
                    }
                    // The commit runs in both branches; when the name already existed, nothing has
                    // changed.
                    acTrans.Commit();
                }
            }
            catch { }

        }
    }
}
