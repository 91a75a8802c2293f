/*
 * Exports an empty ModuleBase subclass as an IModule, so this module is found by type through MEF.
 */
using System.ComponentModel.Composition;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.WPF.Gemini.Framework.Menus;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands;

namespace CYVIVEX.SmartModelling.UI.Modules.BulkEditor
{
    [Export(typeof(IModule))]
    public class Module : ModuleBase
    {
    }
}
