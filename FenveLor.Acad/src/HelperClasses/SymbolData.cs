/*
 * Plain record holding a spec type, EID, name, full path, family name and BuiltInCategory for one
 * symbol.
 */
namespace FenveLor.HelperClasses
{
    public class SymbolData
    {
        public int SpecType { get; set; }
        public int EID { get; set; }
        public string Name { get; set; }
        public string FullPath { get; set; }
        public string FamilyName { get; set; }
        public BuiltInCategory Category { get; set; }

    }
}
