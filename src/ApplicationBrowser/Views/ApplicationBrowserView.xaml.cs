using System.ComponentModel.Composition;
using System.Windows.Controls;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.ViewModels;
using CYVIVEX.SmartModelling.UI.Content.ViewModel;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.Views
{
    public partial class ApplicationBrowserView : UserControl
    {
        /// <summary>
        /// The view only holds the tree; Caliburn.Micro binds it to ApplicationBrowserViewModel by
        /// naming convention.
        /// </summary>
        public ApplicationBrowserView()
        {
            InitializeComponent();
        }
    }
}
