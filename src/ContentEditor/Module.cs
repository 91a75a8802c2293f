/*
 * Exports an IModule with no behaviour beyond what ModuleBase provides.
 */
using System.ComponentModel.Composition;
using CYVIVEX.WPF.Gemini.Framework;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor
{
	[Export(typeof(IModule))]
	public class Module : ModuleBase
	{
		public Module()
		{
		}
	}
}
