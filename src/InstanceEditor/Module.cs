/*
 * Exports an IModule whose PostInitialize override is empty and does not call the base
 * implementation.
 */
using System.ComponentModel.Composition;
using CYVIVEX.WPF.Gemini.Framework;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor
{
	[Export(typeof(IModule))]
	public class Module : ModuleBase
	{
		public override void PostInitialize()
		{
		}
	}
}
