// Stand-in for Syncfusion.Windows.Tools.Controls.DropDownButtonAdv: a toggle button showing Label that
// opens its content (a DropDownMenuGroup) in a popup below it.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// A button that shows <see cref="Label"/> and, when clicked, opens <see cref="DropDownContent"/>
    /// (the element written inside it in XAML) in a popup below it.
    /// </summary>
    [ContentProperty(nameof(DropDownContent))]
    public class DropDownButtonAdv : ToggleButton
    {
        /// <summary>
        /// Identifies the <see cref="Label"/> property.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register
            (
                nameof(Label),
                typeof(string),
                typeof(DropDownButtonAdv),
                new PropertyMetadata(string.Empty)
            );

        /// <summary>
        /// Identifies the <see cref="DropDownContent"/> property.
        /// </summary>
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register
            (
                nameof(DropDownContent),
                typeof(object),
                typeof(DropDownButtonAdv),
                new PropertyMetadata(null, OnDropDownContentChanged)
            );

        private readonly Popup _popup;

        public DropDownButtonAdv()
        {
            var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(Label)) { Source = this });
            var arrow = new TextBlock { Text = "\u25BE", Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(text);
            panel.Children.Add(arrow);
            Content = panel;

            _popup = new Popup
            {
                PlacementTarget = this,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                AllowsTransparency = false
            };
            _popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(IsChecked)) { Source = this, Mode = BindingMode.TwoWay });
            _popup.KeyDown += Popup_KeyDown;

            // Keeps the popup in the logical tree so its content inherits DataContext and resources.
            AddLogicalChild(_popup);

            // While the menu is open, a click on the button only closes it (the popup takes that
            // click) instead of closing and opening it again.
            SetBinding(IsHitTestVisibleProperty, new Binding(nameof(IsChecked)) { Source = this, Converter = new NotOpenConverter() });
        }

        /// <summary>
        /// The text shown on the button.
        /// </summary>
        public string Label
        {
            get
            {
                return (string)GetValue(LabelProperty);
            }
            set
            {
                SetValue(LabelProperty, value);
            }
        }

        /// <summary>
        /// What the popup shows, usually a <see cref="DropDownMenuGroup"/>.
        /// </summary>
        public object DropDownContent
        {
            get
            {
                return GetValue(DropDownContentProperty);
            }
            set
            {
                SetValue(DropDownContentProperty, value);
            }
        }

        /// <summary>
        /// Whether the popup is open; the same as IsChecked.
        /// </summary>
        public bool IsDropDownOpen
        {
            get
            {
                return IsChecked == true;
            }
            set
            {
                SetCurrentValue(IsCheckedProperty, value);
            }
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var children = new List<object>();
                var baseChildren = base.LogicalChildren;
                while (baseChildren != null && baseChildren.MoveNext())
                {
                    children.Add(baseChildren.Current);
                }

                children.Add(_popup);
                return children.GetEnumerator();
            }
        }

        /// <summary>
        /// Finds the drop-down button that hosts the element, walking up the logical tree and then
        /// the visual tree; null if there is none.
        /// </summary>
        internal static DropDownButtonAdv FindOwner(DependencyObject element)
        {
            var current = element;
            while (current != null)
            {
                if (current is DropDownButtonAdv owner)
                {
                    return owner;
                }

                current = LogicalTreeHelper.GetParent(current)
                    ?? (current is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(current) : null);
            }

            return null;
        }

        private static void OnDropDownContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownButtonAdv)d;
            if (e.NewValue == null)
            {
                button._popup.Child = null;
            }
            else if (e.NewValue is UIElement element)
            {
                button._popup.Child = element;
            }
            else
            {
                button._popup.Child = new ContentControl { Content = e.NewValue, Background = SystemColors.MenuBrush };
            }
        }

        private void Popup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                IsDropDownOpen = false;
                Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Maps IsChecked to IsHitTestVisible: hit-testable only while closed.
        /// </summary>
        private sealed class NotOpenConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return !(value is bool b && b);
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }
    }
}
