// Stand-in for Syncfusion.Windows.Tools.Controls.DropDownMenuGroup: the list of menu items shown in a
// DropDownButtonAdv popup.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// A vertical list of <see cref="DropDownMenuItem"/> children, drawn like a menu.
    /// </summary>
    public class DropDownMenuGroup : ItemsControl
    {
        public DropDownMenuGroup()
        {
            Background = SystemColors.MenuBrush;
            BorderBrush = SystemColors.ActiveBorderBrush;
            BorderThickness = new Thickness(1);
            Padding = new Thickness(2);
            Focusable = false;
            KeyboardNavigation.SetDirectionalNavigation(this, KeyboardNavigationMode.Cycle);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Elements written in XAML (menu items, separators) are shown as they are; plain data items
            // get a DropDownMenuItem with the item as Header.
            return item is UIElement;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DropDownMenuItem();
        }
    }
}
