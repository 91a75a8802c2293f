/*
 * Tool pane view model for the instance editor, exported under IInstanceEditorModule and placed in
 * the right pane. It holds the currently selected instance and raises a change notification on
 * every assignment. Unlike the content editor, it builds no editor control itself.
 */
using Caliburn.Micro;
using System.ComponentModel.Composition;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.WPF.Gemini.Framework.Services;
using CYVIVEX.SmartModelling.UI.ViewModel;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.Interfaces;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor.ViewModels
{
    [Export(typeof(IInstanceEditorModule))]
    public class InstanceEditorViewModel : Tool, IInstanceEditorModule
    {
        #region Private Members

        private IInstanceViewModel _selectedObject;

        #endregion

        #region Public Properties

        [ImportingConstructor]
        public InstanceEditorViewModel()
        {

        }

        public override string DisplayName
        {
            get { return "Instance"; }
        }

        public override PaneLocation PreferredLocation
        {
            get { return PaneLocation.Right; }
        }

        /// <summary>
        /// Any IInstanceViewModel can be assigned here, including a MultiInstanceViewModel that
        /// merges several instances.
        /// </summary>
        public IInstanceViewModel SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                _selectedObject = value;
                NotifyOfPropertyChange(() => SelectedObject);
            }
        }

        #endregion
    }
}
