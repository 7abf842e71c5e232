/*
 * Describes a boundary's editable settings for a property grid. Name, a textual dimension offset
 * and a list of line weights appear in PropertyOrder 1, 3 and 6, while the numeric DimensionOffset
 * is hidden with Browsable(false). Defaults are scaled through GeneralUtils when the instance is
 * created, and each setter raises a change notification only when the value actually differs.
 */
using FenveLor.HelperClasses;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace FenveLor.Models
{
    public class BoundaryModel : ViewModelBase
    {
        private string _Name = "";
        /// <summary>
        /// The numeric default scales 10, while the string default below formats a scaled 120. No
        /// setter keeps the two in step, so they begin and stay independent.
        /// </summary>
        private double _DimensionOffset = GeneralUtils.GetScaledNumber(10);
        private string _DimensionOffsetS = GeneralUtils.GetLengthS(GeneralUtils.GetScaledNumber(120));
        private ObservableCollection<int> _LineWeights;

        /// <summary>
        /// The constructor assigns the same fixed Guid literal to every instance, so this value
        /// does not tell one boundary from another.
        /// </summary>
        private Guid B_GUID { get; set; }
        public BoundaryModel()
        {
           B_GUID = Guid.Parse("ef5c3f62-3fa8-45fe-84ab-40d898e072c3");
        }
        /// <summary>
        /// The Localized attributes pass their text through unchanged, so the grid shows these
        /// literals exactly as written.
        /// </summary>
        [LocalizedDisplayNameAttribute("Name")]
        [LocalizedDescriptionNameAttribute("Specify name of boundary")]
        [PropertyOrder(1)]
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
        [Browsable(false)]
        public double DimensionOffset
        {
            get
            {
                return _DimensionOffset;
            }
            set
            {
                if (_DimensionOffset != value)
                {
                    _DimensionOffset = value;
                    RaisePropertyChanged(() => DimensionOffset);
                }
            }
        }
        [LocalizedDisplayNameAttribute("Dimension Offset")]
        [LocalizedDescriptionNameAttribute("Specify boundary Dimension Offset")]
        [PropertyOrder(3)]
        public string DimensionOffsetS
        {
            get
            {
                return _DimensionOffsetS;
            }
            set
            {
                if (_DimensionOffsetS != value)
                {
                    _DimensionOffsetS = value;
                    RaisePropertyChanged(() => DimensionOffsetS);
                }
            }
        }
        /// <summary>
        /// Only replacing the collection raises PropertyChanged here; adding or removing items
        /// notifies through the ObservableCollection itself.
        /// </summary>
        [LocalizedDisplayNameAttribute("Line Weight")]
        [LocalizedDescriptionNameAttribute("Specify boundary line weight")]
        [PropertyOrder(6, UsageContextEnum.Categorized)]
        public ObservableCollection<int> LineWeights
        {
            get
            {
                return _LineWeights;
            }
            set
            {
                if (_LineWeights != value)
                {
                    _LineWeights = value;
                    RaisePropertyChanged(() => LineWeights);
                }
            }
        }

    }
}
