/*
 * Exports a menu item that places the open-content-editor command at position 3 in a menu group
 * defined by the application browser module.
 */
using System.ComponentModel.Composition;
using CYVIVEX.WPF.Gemini.Framework.Menus;
using CYVIVEX.SmartModelling.UI.Modules;
using CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor.Commands;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor
{
	public static class MenuDefinitions
	{
        [Export]
        public static MenuItemDefinition OpenContentEditorMenuItem = new CommandMenuItemDefinition<OpenContentEditorCommandDefinition>(ApplicationBrowser.MenuDefinitions.SMMenuDebugAppGroup , 3);

	}
}
