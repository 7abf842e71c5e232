/*
 * Two small holders. EntProperties is one name and value pair that raises PropertyChanged when
 * either one changes to a different string. ListedAcadEntityData groups AcadEntityData records
 * under one displayed name.
 */
using System.Collections.Generic;
using FenveLor.ViewModels;


namespace FenveLor.Models
{
    public class EntProperties : ViewModelBase
    {
        private string _Name = "";
        private string _Value = "";
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    RaisePropertyChanged(() => Value);
                }
            }
        }
    }

    public class ListedAcadEntityData
    {
        public string DisplayedName { get; set; } = "";
        /// <summary>
        /// A public field initialized to an empty list, so new groups never hold a null collection.
        /// </summary>
        public List<AcadEntityData> _AcadEntityDataCol = new List<AcadEntityData>();
    }
}
