/*
 * Pairs a category name with its candidate family types and the candidate picked as the default.
 */
using System.Collections.Generic;

namespace FenveLor.HelperClasses
{
    public class DefaultFamilyTypeCandidate
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public int CateogryId { get; set; }
        /// <summary>
        /// Returns Name, so list controls that call ToString show the candidate by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    public class FamilyTypeRecord
    {
        public string CategoryName { get; set; }
        public List<DefaultFamilyTypeCandidate> DefaultFamilyTypeCandidates { get; set; }
        public DefaultFamilyTypeCandidate DefaultFamilyType { get; set; }
    }
}
