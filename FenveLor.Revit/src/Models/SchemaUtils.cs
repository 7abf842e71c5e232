using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FenveLor.HelperClasses;

namespace FenveLor.Models
{
    /// <summary>
    /// Extensible-storage schemas that tag the elements made from an export file. Each schema is
    /// registered the first time an entity of it is written.
    /// </summary>
    public static class SchemaUtils
    {
        /// <summary>
        /// GUID and TIME of the exported object the element was made from.
        /// </summary>
        public const string m_csBasicGUID = "25CC2241-2584-4C63-8611-7053406D51DC";
        /// <summary>
        /// Plant 3D part data: GUID, LineNumberTag, ShortDescription, ElementType, PartSizeLongDesc,
        /// NominalSize and COLOR ("r,g,b").
        /// </summary>
        public const string m_csAutoCADPlant3DGUID = "6EFBCB2C-7FE3-4265-8D2A-B00D8B81E589";
        /// <summary>
        /// ROTATION and CARDINAL of an imported instance (the schema is built by its writer).
        /// </summary>
        public const string m_csImportElementGUID = "C2CC3AC8-25C1-42CD-A0CC-61B70717639A";
        /// <summary>
        /// ConnectorDATA: the export's port indices, comma-joined in connector order.
        /// </summary>
        public const string m_csPlantnstannceConnectorDataGUID = "B504D501-759C-4D28-92A6-450027622D15";
        /// <summary>
        /// ELMARKER: the marked point as "x,y,z".
        /// </summary>
        public const string m_csElementMarkerGUID = "C84C5228-8F34-499F-AE93-4A6591622ED7";

        private static Schema GetSchema(string guid, string name, params string[] fields)
        {
            Schema schema = Schema.Lookup(new Guid(guid));
            if (schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(new Guid(guid));
                schemaBuilder.SetSchemaName(name);
                foreach (string field in fields)
                {
                    schemaBuilder.AddSimpleField(field, typeof(string));
                }
                schema = schemaBuilder.Finish();
            }

            return schema;
        }

        /// <summary>
        /// Writes the UID and time onto the element; needs an open transaction.
        /// </summary>
        public static void SetBasicGuid(Element ele, string csUID, string csTime)
        {
            Schema schema = GetSchema(m_csBasicGUID, "BasicGUID", "GUID", "TIME");
            Entity entity = new Entity(schema);
            entity.Set<string>("GUID", csUID);
            entity.Set<string>("TIME", csTime);
            ele.SetEntity(entity);
        }

        /// <summary>
        /// Builds the Plant 3D entity into entity; the caller sets it on the element.
        /// </summary>
        public static void SetPlantGuid(ref Entity entity, string csUID, string sLineNumber, string sDisplayName,
            string sElementType, string sDescription, int Red, int Green, int Blue)
        {
            Schema schema = GetSchema(m_csAutoCADPlant3DGUID, "AutoCADPlant3DGUID", "GUID", "LineNumberTag",
                "ShortDescription", "ElementType", "PartSizeLongDesc", "NominalSize", "COLOR");
            entity = new Entity(schema);
            entity.Set<string>("GUID", csUID);
            entity.Set<string>("LineNumberTag", sLineNumber);
            entity.Set<string>("ShortDescription", sDisplayName);
            entity.Set<string>("ElementType", sElementType);
            entity.Set<string>("PartSizeLongDesc", sDescription);
            entity.Set<string>("COLOR", Red + "," + Green + "," + Blue);
        }

        /// <summary>
        /// Builds the connector-data entity into entity; the caller sets it on the element.
        /// </summary>
        public static void SetPlantnstannceConnectorData(ref Entity entity, string sData)
        {
            Schema schema = GetSchema(m_csPlantnstannceConnectorDataGUID, "PlantnstannceConnectorData", "ConnectorDATA");
            entity = new Entity(schema);
            entity.Set<string>("ConnectorDATA", sData);
        }

        /// <summary>
        /// Records the UID and id of every element of the active document that carries the basic
        /// or the Plant 3D entity, keeping PASSEDUIDS and PASSEDUIDS_ElementIds the same length.
        /// </summary>
        public static void SetAllUID()
        {
            SetAllUID(m_csBasicGUID);
            SetAllUID(m_csAutoCADPlant3DGUID);
        }

        private static void SetAllUID(string csSchemaGUID)
        {
            Schema schema = Schema.Lookup(new Guid(csSchemaGUID));
            if (schema == null || LINKo7GV.Doc == null || LINKo7CurrentGlobalVars._savedState == null)
            {
                return;
            }

            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc).WhereElementIsNotElementType();
            foreach (Element elem in collector)
            {
                if (!elem.IsValidObject)
                {
                    continue;
                }

                Entity entity = elem.GetEntity(schema);
                if (entity != null && entity.IsValid())
                {
                    string csUID = entity.Get<string>("GUID");
                    if (!string.IsNullOrEmpty(csUID) && LINKo7CurrentGlobalVars._savedState.PASSEDUIDS.Add(csUID))
                    {
                        LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Add(elem.Id);
                    }
                }
            }
        }
    }
}
