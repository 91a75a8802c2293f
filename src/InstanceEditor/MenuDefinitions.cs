/*
 * Exports a menu item that places the open-instance-editor command at position 3 in the shared
 * non-picker group of the SmartModelling UI menu definitions.
 */
using System.ComponentModel.Composition;
using CYVIVEX.WPF.Gemini.Framework.Menus;
using CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor.Commands;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor
{
	public static class MenuDefinitions
	{
        [Export]
        public static MenuItemDefinition OpenInstanceEditorMenuItem = new CommandMenuItemDefinition<OpenInstanceEditorCommandDefinition>(CYVIVEX.SmartModelling.UI.Modules.MenuDefinitions.SMNonPickerGroup, 3);

	}
}
