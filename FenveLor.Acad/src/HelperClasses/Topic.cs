/*
 * Checkable, bindable topic with a name, standard name, text value and mesh flag; each property
 * setter raises a change notification only when the value differs. RED, BLUE and GREEN are plain
 * public fields, so writing them notifies nothing. A second constructor copies an existing topic.
 */
using System.Linq.Expressions;

namespace FenveLor.HelperClasses
{
    public partial class Topic : ViewModelBase
    {
        private string _Name;
        private string _StandardName;
        private bool _IsChecked;
        private string _Value = "";
        private bool _IsMesh;

        public int RED;
        public int BLUE;
        public int GREEN;

        /// <summary>
        /// All strings start empty so bindings begin with empty text; the color fields start at 0.
        /// </summary>
        public Topic()
        {
            _Name = "";
            _IsChecked = false;
            _IsMesh = false;
            _Value = "";
            _StandardName = "";
        }

        /// <summary>
        /// Copies Name, IsChecked, IsMesh and Value only; StandardName stays null and RED, BLUE and
        /// GREEN stay 0. Fields are set directly, so no notifications fire, and a null tp throws.
        /// </summary>
        public Topic(Topic tp)
        {
            _Name = tp.Name;
            _IsChecked = tp.IsChecked;
            _IsMesh = tp.IsMesh;
            _Value = tp._Value;
        }

        public bool IsMesh
        {
            get
            {
                return _IsMesh;
            }
            set
            {
                if (_IsMesh != value)
                {
                    _IsMesh = value;
                    RaisePropertyChanged(() => IsMesh);
                }
            }
        }


        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // String != compares contents, so assigning equal text raises no event.
                if (_Name != value)
                {
                    _Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public string StandardName
        {
            get
            {
                return _StandardName;
            }
            set
            {
                if (_StandardName != value)
                {
                    _StandardName = value;
                    RaisePropertyChanged(() => StandardName);
                }
            }
        }

        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                if (_IsChecked != value)
                {
                    _IsChecked = value;
                    RaisePropertyChanged(() => IsChecked);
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

}
