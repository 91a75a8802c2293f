/*
 * Exports an empty IModule subclass of ModuleBase, so this module is found by type through MEF; it
 * adds no behaviour of its own.
 */
using System.ComponentModel.Composition;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.Commands;
using CYVIVEX.WPF.Gemini.Framework.Menus;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser
{
    [Export(typeof(IModule))]
    public class Module : ModuleBase
    {
    }
}
