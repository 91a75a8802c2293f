/*
 * Tool pane view model that shows a property editor for the selected content item. Assigning
 * SelectedObject raises a change notification and then rebuilds PropertyEditor. To do that, a new
 * editor control is created, the item's smart model is resolved to a kernel object in the current
 * environment, and that object is handed to the editor. PropertyEditor raises its own notification
 * whenever it is replaced.
 */
using Caliburn.Micro;
using System.ComponentModel.Composition;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.ViewModels;
using CYVIVEX.SmartModelling.UI.Services;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.WPF.Gemini.Framework.Services;
using CYVIVEX.SmartModelling.UI.Interfaces;
using CYVIVEX.SmartModelling.UI.ViewModel;
using CYVIVEX.SmartModelling.Common.Provider;
using CYVIVEX.SmartModelling.Common.Models;
using System.Windows;
using CYVIVEX.WPF.Controls;
using CYVIVEX.Content;
using CYVIVEX.SmartModelling.UI.Content.ViewModel;


namespace CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor.ViewModels
{
    [Export(typeof(IContentEditor))]
    public class ContentEditorViewModel : Tool, CYVIVEX.SmartModelling.UI.Interfaces.IEnvironmentDependency, IContentEditor
    {
		#region Private Members

		private ContentViewModel _selectedObject;
        private UIElement _propertyEditor;

		#endregion

		#region Public Properties

		[ImportingConstructor]
		public ContentEditorViewModel()
		{
		}

		public override string DisplayName
		{
			get { return "Content"; }
		}

		public override PaneLocation PreferredLocation
		{
			get { return PaneLocation.Right; }
		}

		public ContentViewModel SelectedObject
		{
			get { return _selectedObject; }
			set
			{
				_selectedObject = value;
				NotifyOfPropertyChange(()=>SelectedObject);
                // The editor is rebuilt on every assignment, even when the same item is assigned
                // again. CreateEditor reads SelectedObject, so it must run after the field is set.
                CreateEditor();
			}
		}

        private void CreateEditor()
        {
            CmpPropertyValueEditor editor = new CmpPropertyValueEditor();
            // The lookup result is cast with as, so a result that is not a ContentClass leaves the
            // editor's object null.
            ContentClass cyvivex = new InstanceSmartModelProvider().FindCYVIVEXObject(SmartModelerObjectService.CYVIVEXEnvironment, SelectedObject.SmartModel) as ContentClass;
            editor.CYVIVEXObject = cyvivex as CYVIVEX.Kernel.BaseClass;
            PropertyEditor = editor;
        }

		public UIElement PropertyEditor
		{
			get { return _propertyEditor; }
			set
			{
				_propertyEditor = value;
				NotifyOfPropertyChange(()=>PropertyEditor);
			}
		}

		#endregion

		#region ITool Members

		public bool CloseWithoutAsking
		{
			get;
			set;
		}

        #endregion

    }
}
