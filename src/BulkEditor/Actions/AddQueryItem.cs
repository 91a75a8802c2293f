/*
 * Undoable action that creates a query item from a meta property, adds it to a query's item list
 * and tells the bulk editor a dependency was added. Undo removes that item again and reports a
 * dependency removal. The created item is kept in a field so that Undo removes the same instance
 * the last Execute made.
 */
using System;
using System.Collections.Generic;
using CYVIVEX.SmartModelling.Common.CommonAccess;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.Common.SmartModels;
using CYVIVEX.SmartModelling.UI.Services;
using CYVIVEX.WPF.Gemini.Modules.UndoRedo;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Actions
{
    public class AddQueryItem : IUndoableAction
    {
        private ViewModels.BulkEditorViewModel _editor;
        private SMQuery _query;
        private SMQueryItem _queryItem;
        private SMMetaProperty _metaProperty;

        public AddQueryItem(ViewModels.BulkEditorViewModel editor, SMQuery query, SMMetaProperty metaProperty)
        {
            _editor = editor;
            _query = query;
            _metaProperty = metaProperty;
        }

        public string Name => "Add Query Item " + _metaProperty.Name;

        public void Execute()
        {
            // Each call to Execute builds a new item with a new Guid. Its namespace comes from the
            // object service's setting for new SMQueryItem objects, and "=" and true are passed as
            // fixed values. The query itself is passed as the last argument.
            _queryItem = SmartModelFactory.CreateQueryItemSmartModel(Guid.NewGuid(), 
                                                                     SmartModelerObjectService.GetSettingForNewObject(typeof(SMQueryItem)).NamespaceResult,
                                                                     _metaProperty.Name, _metaProperty.Description, "=",
                                                                     true, null, null, _query);

            _query.QueryItems.Add(_queryItem);
            _queryItem.AreDirectDependenciesSpecified = true;

            _editor.OnSmartModelChanged(_query, CYVIVEX.SmartModelling.Common.SmartModels.Delta.DependencyAdded.Instance);
        }

        /// <summary>
        /// Relies on Execute having run first, since _queryItem is only set there.
        /// </summary>
        public void Undo()
        {
            _query.QueryItems.Remove(_queryItem);
            _editor.OnSmartModelChanged(_query, CYVIVEX.SmartModelling.Common.SmartModels.Delta.DependencyRemoved.Instance);
        }
    }
}
