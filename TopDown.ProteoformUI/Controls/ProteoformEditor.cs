/*
 * Hosts the proteoform editor as a templated WPF control. Its dependency properties let a theme
 * template and callers supply the view model, extra content around the fragment map and
 * modification pane, and styles for the modification list. Once the template is applied, the
 * control keeps the template's fragment map part. SaveScreenShotPng uses that part's width to size
 * a fresh off-screen fragment map, bound to the same sequence and row length, and writes it to a
 * PNG file the user picks.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Win32;
using TopDown.Biochemistry;
using TopDown.FragmentMap.Controls;
using TopDown.FragmentMap.ViewModels;
using TopDown.ProteoformUI.ViewModels;
using TopDown.Windows;
using Application = System.Windows.Application;

namespace TopDown.ProteoformUI.Controls
{
    public class ProteoformEditor : Control
    {
        /// <summary>
        /// Registers each dependency property once per type, before any instance exists; the
        /// readonly fields below are assigned only here. Overriding the default style key makes WPF
        /// find this control's default style, and so its template, by the ProteoformEditor type.
        /// </summary>
        static ProteoformEditor()
        {
            ProteoformEditorViewModelProperty = DependencyProperty.Register
                ("ProteoformEditorViewModel", typeof(ProteoformEditorViewModel), typeof(ProteoformEditor));

            AboveFragmentMapProperty = DependencyProperty.Register
                ("AboveFragmentMap", typeof(FrameworkElement), typeof(ProteoformEditor));

            BelowFragmentMapProperty = DependencyProperty.Register
                ("BelowFragmentMap", typeof(FrameworkElement), typeof(ProteoformEditor));

            AboveModificationPaneProperty = DependencyProperty.Register
                ("AboveModificationPane", typeof(FrameworkElement), typeof(ProteoformEditor));

            ModificationPaneBorderThicknessProperty = DependencyProperty.Register
                ("ModificationPaneBorderThickness", typeof(Thickness), typeof(ProteoformEditor));

            ModificationsListViewStyleProperty = DependencyProperty.Register
                ("ModificationsListViewStyle", typeof(Style), typeof(ProteoformEditor));

            ModificationsHeaderStyleProperty = DependencyProperty.Register
                ("ModificationsHeaderStyle", typeof(Style), typeof(ProteoformEditor));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProteoformEditor), new FrameworkPropertyMetadata(typeof(ProteoformEditor)));
        }

        #region Private members
        private FragmentMapDisplay _fragmentMap;
        #endregion Private members

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template part must be named fragmentMap and be a FragmentMapDisplay, or the cast
            // leaves the field null; SaveScreenShotPng reads its width.
            _fragmentMap = GetTemplateChild("fragmentMap") as FragmentMapDisplay;
        }

        #region Dependency properties

        public static readonly DependencyProperty ProteoformEditorViewModelProperty;

        public ProteoformEditorViewModel ProteoformEditorViewModel
        {
            get { return (ProteoformEditorViewModel)GetValue(ProteoformEditorViewModelProperty); }
            set { SetValue(ProteoformEditorViewModelProperty, value); }
        }

        public static readonly DependencyProperty AboveFragmentMapProperty;

        public FrameworkElement AboveFragmentMap
        {
            get { return (FrameworkElement)GetValue(AboveFragmentMapProperty); }
            
            set { SetValue(AboveFragmentMapProperty, value); }
        }
        public static readonly DependencyProperty BelowFragmentMapProperty;

        public FrameworkElement BelowFragmentMap
        {
            get { return (FrameworkElement)GetValue(BelowFragmentMapProperty); }

            set { SetValue(BelowFragmentMapProperty, value); }
        }
        public static readonly DependencyProperty AboveModificationPaneProperty;

        public FrameworkElement AboveModificationPane
        {
            get { return (FrameworkElement)GetValue(AboveModificationPaneProperty); }
            set { SetValue(AboveModificationPaneProperty, value); }
        }
        public static readonly DependencyProperty ModificationPaneBorderThicknessProperty;

        public Thickness ModificationPaneBorderThickness
        {
            get { return (Thickness)GetValue(ModificationPaneBorderThicknessProperty); }
            set { SetValue(ModificationPaneBorderThicknessProperty, value); }
        }
        public static readonly DependencyProperty ModificationsListViewStyleProperty;

        public Style ModificationsListViewStyle
        {
            get { return (Style)GetValue(ModificationsListViewStyleProperty); }
            set { SetValue(ModificationsListViewStyleProperty, value); }
        }

        public static readonly DependencyProperty ModificationsHeaderStyleProperty;

        public Style ModificationsHeaderStyle
        {
            get { return (Style)GetValue(ModificationsHeaderStyleProperty); }
            set { SetValue(ModificationsHeaderStyleProperty, value); }
        }
        #endregion Dependency properties

        public void SaveScreenShotPng()
        {
            var sfd = new SaveFileDialog
            {
                Filter = "Portable Network Graphic|*.png"
            };

            var dialogResult = sfd.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true, meaning the user
            // confirmed a file name, goes on to export.
            if (dialogResult == true)
            {
                // Invoking an empty delegate synchronously at Render priority lets queued
                // dispatcher work at that priority or higher finish first, so the live editor's
                // pending layout is done before its width is read.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new ThreadStart(() => { }));
                var proteoformGraph = new FragmentMapDisplay
                {
                    Background = new SolidColorBrush(Colors.Transparent), //hack to fix the bleed
                    VerticalAlignment = VerticalAlignment.Top,
                    FixedModificationBrush = new SolidColorBrush(Colors.Blue),
                    AutoColorModifiedResidues = true
                };

                var sequenceDisplayInfo = ProteoformEditorViewModel.SequenceDisplayInfo;
                // A binding with a source and no path binds the property to the
                // SequenceDisplayInfo object itself. The row length is bound by name to the view
                // model, so the copy wraps rows like the on-screen map.
                proteoformGraph.SetBinding(FragmentMapDisplay.SequenceDisplayInfoProperty, new Binding { Source = sequenceDisplayInfo });
                proteoformGraph.SetBinding(FragmentMapDisplay.ItemsPerRowProperty, new Binding(ProteoformEditorViewModel.ItemsPerRowPropertyName) { Source = ProteoformEditorViewModel });


                // The copy is never added to a visual tree, so it gets no automatic layout. The
                // grid takes the live map's width, is measured with unlimited height to learn how
                // tall its rows need to be, then is arranged at that size. For example, a width of
                // 800 with rows needing 1200 gives an 800 by 1200 layout.
                var grid = new Grid { Width = _fragmentMap.ActualWidth };
                grid.Children.Add(proteoformGraph);
                grid.Measure(new Size(grid.Width, double.PositiveInfinity));
                grid.Arrange(new Rect(new Size(grid.Width, grid.DesiredSize.Height)));
                // A second flush at Render priority lets work queued by the manual layout run
                // before the grid is captured.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new ThreadStart(() => { }));
                grid.SaveScreenShot(ImageFormat.Png, sfd.FileName, 4.0);
            }
        }
    }
}
