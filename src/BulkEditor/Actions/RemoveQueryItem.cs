/*
 * Undoable action that takes a query item's model out of its query's smart model and tells the
 * bulk editor a dependency was removed. Undo adds the same item model back and reports a
 * dependency added.
 */
using System.Collections.Generic;
using CYVIVEX.SmartModelling.UI.Modules.ApplicationGraph.ViewModels.Elements;
using CYVIVEX.WPF.Gemini.Modules.UndoRedo;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Actions
{
    public class RemoveQueryItem : IUndoableAction
    {
        private ViewModels.BulkEditorViewModel _editor;
        private QueryViewModel _query;
        private QueryItemViewModel _item;

        public RemoveQueryItem(ViewModels.BulkEditorViewModel editor, QueryViewModel query, QueryItemViewModel item)
        {
            _editor = editor;
            _query = query;
            _item = item;
        }

        public string Name => "Remove Query Item " + _item.Name;

        public void Execute()
        {
            _query.SmartModel.QueryItems.Remove(_item.SmartModel);
            _editor.OnSmartModelChanged(_query.SmartModel, CYVIVEX.SmartModelling.Common.SmartModels.Delta.DependencyRemoved.Instance);
        }
        public void Undo()
        {
            // Re-adds the exact model that Execute removed. As AddQueryItem does after adding, it
            // marks the model's direct dependencies as specified before notifying the editor.
            _query.SmartModel.QueryItems.Add(_item.SmartModel);
            _item.SmartModel.AreDirectDependenciesSpecified = true;
            _editor.OnSmartModelChanged(_query.SmartModel, CYVIVEX.SmartModelling.Common.SmartModels.Delta.DependencyAdded.Instance);
        }
    }
}
