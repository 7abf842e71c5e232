/*
 * A toggle button that opens its ContextMenu just below itself when clicked. Its checked state
 * follows the menu's IsOpen state. It also keeps the menu's DataContext equal to its own, both
 * when the menu is assigned and when its own DataContext changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;


namespace FenveLor.Models
{
    public class DropDownButton : ToggleButton
    {
        public DropDownButton()
        {
            // IsChecked binds to this button's own Menu.IsOpen, so the button shows as pressed
            // exactly while the menu is open.
            Binding b = new Binding("Menu.IsOpen");
            b.Source = this;
            SetBinding(IsCheckedProperty, b);
            // A ContextMenu held in a property does not inherit the button's DataContext, so it is
            // copied over here. OnMenuChanged does the same when a new menu is assigned.
            DataContextChanged += (sender, args) =>
            {
                if (Menu != null)
                {
                    Menu.DataContext = DataContext;
                }
            };
        }

        public ContextMenu Menu
        {
            get { return (ContextMenu)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        public static readonly DependencyProperty MenuProperty
            = DependencyProperty.Register("Menu", typeof(ContextMenu), typeof(DropDownButton),
              new UIPropertyMetadata(null, OnMenuChanged));
        
        private static void OnMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownButton)d;
            var menu = (ContextMenu)e.NewValue;
            if (menu != null)
            {
                menu.DataContext = button.DataContext;
            }
        }

        /// <summary>
        /// base.OnClick is not called, so clicking neither toggles the button nor raises Click.
        /// IsChecked changes only through the binding to Menu.IsOpen. With no menu, a click does
        /// nothing.
        /// </summary>
        protected override void OnClick()
        {
            if (Menu != null)
            {
                Menu.PlacementTarget = this;
                Menu.Placement = PlacementMode.Bottom;
                Menu.IsOpen = true;
            }
        }
    }
}
