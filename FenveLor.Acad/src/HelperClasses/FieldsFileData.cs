/*
 * Serializable holder pairing a file string with a list of Topic entries, both starting non-null.
 */
using System;
using System.Collections.Generic;

namespace FenveLor.HelperClasses
{
    [Serializable]
    public class FieldsFileData
    {
        public string sFile { get; set; } = "";
        public List<Topic> AllFields { get; set; } = new List<Topic>();

        public FieldsFileData() { }
    }
}
