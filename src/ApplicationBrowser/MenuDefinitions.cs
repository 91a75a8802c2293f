/*
 * Exports, through MEF attributes, a menu group that sits at order 0 under the shared debug menu
 * definition.
 */
using System.ComponentModel.Composition;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.Commands;
using CYVIVEX.SmartModelling.UI.Modules;
using CYVIVEX.WPF.Gemini.Framework.Menus;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser
{
    public static class MenuDefinitions
    {
        [Export]
        public static MenuItemGroupDefinition SMMenuDebugAppGroup = new MenuItemGroupDefinition(CYVIVEX.SmartModelling.UI.Modules.MenuDefinitions.DebugMenuDefinition, 0);
        /// <summary>
        /// The application browser command item takes order 0 within that group, so it is the
        /// group's first entry.
        /// </summary>
        [Export]
        public static MenuItemDefinition OpenApplicationBrowserMenuItem = new CommandMenuItemDefinition<OpenApplicationBrowserCommandDefinition>(SMMenuDebugAppGroup, 0);
    }
}
