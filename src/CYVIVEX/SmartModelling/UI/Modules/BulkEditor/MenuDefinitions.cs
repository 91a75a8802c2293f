/*
 * Exports a menu group at order 10 under the project menu definition, with two command items:
 * opening the bulk editor and converting to a query.
 */
using System.ComponentModel.Composition;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands;
using CYVIVEX.SmartModelling.UI.Modules;
using CYVIVEX.WPF.Gemini.Framework.Menus;

namespace CYVIVEX.SmartModelling.UI.Modules.BulkEditor
{
    public static class MenuDefinitions
    {
        [Export]
        public static MenuItemGroupDefinition SMMenuProjectContentGroup = new MenuItemGroupDefinition(CYVIVEX.SmartModelling.UI.Modules.MenuDefinitions.SMMenuProjectDefinition, 10);
        /// <summary>
        /// Orders 1 and 2 place opening the bulk editor above converting to a query within the
        /// group.
        /// </summary>
        [Export]
        public static MenuItemDefinition OpenBulkEditorMenuItem = new CommandMenuItemDefinition<OpenBulkEditorCommandDefinition>(SMMenuProjectContentGroup, 1);
        [Export]
        public static MenuItemDefinition ConvertToQueryMenuItem = new CommandMenuItemDefinition<ConvertToQueryCommandDefinition>(SMMenuProjectContentGroup, 2);
    }
}
