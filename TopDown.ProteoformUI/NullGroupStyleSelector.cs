/*
 * Chooses a container style for grouped collection views. A group whose key is null or
 * DependencyProperty.UnsetValue gets NullGroupStyle. Everything else gets DefaultStyle, including
 * items that are not groups and containers that are not FrameworkElements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TopDown.ProteoformUI
{
    public class NullGroupStyleSelector : StyleSelector
    {
        public Style NullGroupStyle { get; set; }
        public Style DefaultStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var containerAsFrameworkElement = container as FrameworkElement;
            var itemAsCollectionViewGroup = item as CollectionViewGroup;
            if (containerAsFrameworkElement != null && itemAsCollectionViewGroup != null)
            {
                if (itemAsCollectionViewGroup.Name == null || itemAsCollectionViewGroup.Name == DependencyProperty.UnsetValue)
                {
                    return NullGroupStyle;
                }
            }

            return DefaultStyle;
        }
    }
}
