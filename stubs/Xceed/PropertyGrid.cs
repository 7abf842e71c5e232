// Stand-in for the Xceed WPF Toolkit PropertyGrid (only the members PLANTo3 calls); not the vendor's control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid.Attributes")]

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public delegate void PropertyValueChangedEventHandler(object sender, PropertyValueChangedEventArgs e);

    public class PropertyValueChangedEventArgs : RoutedEventArgs
    {
        public PropertyValueChangedEventArgs(RoutedEvent routedEvent, object source, object oldValue, object newValue)
            : base(routedEvent, source)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    /// <summary>Property editor: shows the public browsable properties of SelectedObject and reports each value change.</summary>
    public class PropertyGrid : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, OnSelectedObjectChanged));
        /// <summary>
        /// These three flags, like the one above, are only stored: the stub has no template, so
        /// unlike the Xceed control it shows no search box, sort options or title.
        /// </summary>
        public static readonly DependencyProperty ShowSearchBoxProperty = DependencyProperty.Register(
            nameof(ShowSearchBox), typeof(bool), typeof(PropertyGrid), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowSortOptionsProperty = DependencyProperty.Register(
            nameof(ShowSortOptions), typeof(bool), typeof(PropertyGrid), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowTitleProperty = DependencyProperty.Register(
            nameof(ShowTitle), typeof(bool), typeof(PropertyGrid), new PropertyMetadata(true));

        public static readonly RoutedEvent PropertyValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(PropertyValueChanged), RoutingStrategy.Bubble, typeof(PropertyValueChangedEventHandler), typeof(PropertyGrid));

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public PropertyGrid()
        {
            EditorDefinitions = new EditorDefinitionCollection();
        }

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }
        public bool ShowSearchBox
        {
            get { return (bool)GetValue(ShowSearchBoxProperty); }
            set { SetValue(ShowSearchBoxProperty, value); }
        }
        public bool ShowSortOptions
        {
            get { return (bool)GetValue(ShowSortOptionsProperty); }
            set { SetValue(ShowSortOptionsProperty, value); }
        }
        public bool ShowTitle
        {
            get { return (bool)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }
        /// <summary>
        /// The editor definitions are kept but never read, so unlike the Xceed control no template
        /// in them picks an editor for a property.
        /// </summary>
        public EditorDefinitionCollection EditorDefinitions { get; }

        public event PropertyValueChangedEventHandler PropertyValueChanged
        {
            add { AddHandler(PropertyValueChangedEvent, value); }
            remove { RemoveHandler(PropertyValueChangedEvent, value); }
        }

        private static void OnSelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGrid grid = (PropertyGrid)d;
            if (e.OldValue is INotifyPropertyChanged oldItem)
                oldItem.PropertyChanged -= grid.Item_PropertyChanged;
            grid._values.Clear();
            if (e.NewValue == null)
                return;
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(e.NewValue))
            {
                if (pd.IsBrowsable)
                    grid._values[pd.Name] = pd.GetValue(e.NewValue);
            }
            if (e.NewValue is INotifyPropertyChanged newItem)
                newItem.PropertyChanged += grid.Item_PropertyChanged;
        }

        /// <summary>
        /// Value changes are seen only through the object's PropertyChanged event; the stub draws
        /// no editors, so no edit made in the grid raises PropertyValueChanged, as it does in the
        /// Xceed control.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == null || !_values.TryGetValue(e.PropertyName, out object oldValue))
                return;
            object newValue = TypeDescriptor.GetProperties(sender)[e.PropertyName].GetValue(sender);
            _values[e.PropertyName] = newValue;
            RaiseEvent(new PropertyValueChangedEventArgs(PropertyValueChangedEvent, this, oldValue, newValue));
        }
    }

    public abstract class EditorDefinition : DependencyObject
    {
    }

    public class EditorDefinitionCollection : ObservableCollection<EditorDefinition>
    {
    }

    /// <summary>An editing template used for the properties named in TargetProperties.</summary>
    public class EditorTemplateDefinition : EditorDefinition
    {
        [TypeConverter(typeof(TargetPropertiesConverter))]
        public IList TargetProperties { get; set; } = new List<object>();
        public DataTemplate EditingTemplate { get; set; }
    }

    /// <summary>Reads "A, B" in markup as the list of property names A and B.</summary>
    public class TargetPropertiesConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string s)
            {
                List<object> names = new List<object>();
                foreach (string part in s.Split(','))
                {
                    if (part.Trim().Length > 0)
                        names.Add(part.Trim());
                }
                return names;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    public enum UsageContextEnum
    {
        Alphabetical,
        Categorized,
        Both
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order) : this(order, UsageContextEnum.Both)
        {
        }
        public PropertyOrderAttribute(int order, UsageContextEnum usageContext)
        {
            Order = order;
            UsageContext = usageContext;
        }
        public int Order { get; }
        public UsageContextEnum UsageContext { get; }
    }
}
