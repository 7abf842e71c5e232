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
        /// Returns 1 when both family and part names match, otherwise 0. The cast throws for any
        /// object that is not a TVNode.
        /// </summary>
        public int CompareTo(object obj)
        {
            TVNode node = (TVNode)obj;
            if(node.FamilyName.Equals(this.FamilyName) && node.PartName.Equals(this.PartName))
            {
                return 1;
            }
            return 0;
        }
    }
}
