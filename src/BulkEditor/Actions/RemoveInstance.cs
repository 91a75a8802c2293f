/*
 * Two undoable actions for an instance row in the bulk editor. Each holds only the editor and the
 * element and hands the work to a matching pair of editor methods: RemoveElement and
 * UnRemoveElement for RemoveInstance, DeleteElement and UnDeleteElement for DeleteInstance. Undo
 * restores the row through the same editor that performed the action.
 */
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;
using CYVIVEX.WPF.Gemini.Modules.UndoRedo;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Actions
{
    public class RemoveInstance : IUndoableAction
    {
        private ViewModels.BulkEditorViewModel _editor;
        private InstanceViewModel _element;

        public RemoveInstance(ViewModels.BulkEditorViewModel editor, InstanceViewModel element)
        {
            _editor = editor;
            _element = element;
        }

        /// <summary>
        /// The name is rebuilt on each read from the element's current Name.
        /// </summary>
        public string Name => "Remove Instance " + _element.Name;

        public void Execute()
        {
            _editor.RemoveElement(_element);
        }
        public void Undo()
        {
            _editor.UnRemoveElement(_element);
        }
    }
    /// <summary>
    /// Same shape as RemoveInstance, but it routes to the editor's delete and undelete methods.
    /// </summary>
    public class DeleteInstance : IUndoableAction
    {
        private ViewModels.BulkEditorViewModel _editor;
        private InstanceViewModel _element;

        public DeleteInstance(ViewModels.BulkEditorViewModel editor, InstanceViewModel element)
        {
            _editor = editor;
            _element = element;
        }

        public string Name => "Delete Instance " + _element.Name;

        public void Execute()
        {
            _editor.DeleteElement(_element);
        }
        public void Undo()
        {
            _editor.UnDeleteElement(_element);
        }
    }
}
