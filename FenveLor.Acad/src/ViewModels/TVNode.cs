using System.Collections.ObjectModel;
using System;
using FenveLor.Models;
  
 
namespace FenveLor.ViewModels
{  
    /// <summary>
    /// Tree view node named by family and part. Nodes holds its children and stays null until set.
    /// </summary>
    public class TVNode : ViewModelBase, IComparable 
    {
        public string FamilyName { get; set; } = "";
        public string PartName { get; set; } = "";
     
        public TVNode()
        { 
        }
  
        public bool IsRoot { get; set; }
   
        public ObservableCollection<TVNode> Nodes { get; set; } 

        /// <summary>
        /// Orders by family name, then part name; returns 0 when both match. The cast throws for
        /// any object that is not a TVNode.
        /// </summary>
        public int CompareTo(object obj)
        {
            TVNode node = (TVNode)obj;
            int c = string.CompareOrdinal(FamilyName, node.FamilyName);
            if (c == 0) c = string.CompareOrdinal(PartName, node.PartName);
            return c;
        }
    }
}
