/*
 * Forwards tree selection changes and double-clicks on the possible children list to the
 * ApplicationBrowserViewModel found in the DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.ViewModels;
using CYVIVEX.SmartModelling.UI.Content.ViewModel;
using CYVIVEX.SmartModelling.UI.Modules.Pickers;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.Views
{
    public partial class ApplicationBrowserView : UserControl
    {
        /// <summary>
        /// The view holds the tree and the selected node's possible children; its bindings and
        /// handlers reach ApplicationBrowserViewModel through the DataContext.
        /// </summary>
        public ApplicationBrowserView()
        {
            InitializeComponent();
        }

        private void TvContent_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A selected item that is not a ContentViewModel arrives as null, which
            // SetSelectedItem ignores.
            ViewModel.SetSelectedItem(e.NewValue as ContentViewModel);
        }

        private void PossibleChildren_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking a possible child adds it under the content editor's selected object.
            // A non-picker selection arrives as null and is ignored.
            ViewModel.AddChild(lbPossibleChildren.SelectedItem as PickerItemViewModel);
        }

        private ApplicationBrowserViewModel ViewModel
        {
            // This is a direct cast, so a DataContext of another type throws here instead of
            // yielding null.
            get { return (ApplicationBrowserViewModel)DataContext; }
        }
    }
}
