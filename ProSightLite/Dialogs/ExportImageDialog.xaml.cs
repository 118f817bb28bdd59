/*
 * Holds a hit's proteoform, matched fragments and a source element for image export. The
 * CreateWithHit factory copies these from the hit, and Export sets DialogResult to true, which
 * closes a dialog opened with ShowDialog.
 */
using System.Collections.Generic;
using System.Windows;
using TopDown.Results;
using TopDown.Search;
using TopDown.Windows;

namespace ProSightLite.Dialogs
{
    /// <summary>
    /// Interaction logic for ExportImageDialog.xaml
    /// </summary>
    public partial class ExportImageDialog : Window
    {
        private ICandidateProteoform _proteoform;
        private IEnumerable<IMatchedTheoreticalFragment> _matches;
        private UIElement _source;

        public ExportImageDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The hit's properties are read at once, so a null hit throws; a static member may set the
        /// private fields through this object initializer.
        /// </summary>
        public static ExportImageDialog CreateWithHit(IHit hit, UIElement source)
        {
            return new ExportImageDialog
            {
                _matches = hit.MatchedTheoreticalFragments,
                _source = source,
                _proteoform = hit.Proteoform
            };
        }

        private void BtnExportClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
