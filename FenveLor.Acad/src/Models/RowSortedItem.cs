/*
 * One sorted row: column topics, cell strings and a sort value. Columns starts null.
 */
using System.Collections.Generic;
using FenveLor.HelperClasses;

namespace FenveLor.Models
{  
    class RowSortedItem
    {
        public List<Topic> Columns { get; set; }
        public List<string> RowItems { get; set; } = new List<string>();
        public string SortedItem { get; set; } = "";
    }

}
