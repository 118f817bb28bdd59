// Stand-in for Syncfusion.Windows.Tools.Controls.DropDownMenuItem: a menu item (Header, Click, Command,
// IsEnabled) that closes its DropDownButtonAdv when clicked.
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// One entry of a <see cref="DropDownMenuGroup"/>. Behaves as a <see cref="MenuItem"/>: clicking it
    /// raises Click and runs Command; it also closes the drop-down that holds it.
    /// </summary>
    public class DropDownMenuItem : MenuItem
    {
        protected override void OnClick()
        {
            // Closes the menu first, so a dialog opened by the handler is not covered by the popup.
            var owner = DropDownButtonAdv.FindOwner(this);
            if (owner != null)
            {
                owner.IsDropDownOpen = false;
            }

            base.OnClick();
        }
    }
}
