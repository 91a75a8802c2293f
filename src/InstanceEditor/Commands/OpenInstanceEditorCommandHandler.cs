/*
 * Runs the open-instance-editor command by asking the shell to show the tool exported as
 * IInstanceEditorModule. There is no Update override here, so enabling is left to the base class.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using CYVIVEX.WPF.Gemini.Framework.Services;
using CYVIVEX.WPF.Gemini.Framework.Threading;
using CYVIVEX.SmartModelling.UI.Modules;
using CYVIVEX.SmartModelling.UI.Interfaces;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor.Commands
{
	[CommandHandler]
    public class OpenInstanceEditorCommandHandler : CommandHandlerBase<OpenInstanceEditorCommandDefinition>
	{
		private readonly IShell _shell;

		[ImportingConstructor]
		public OpenInstanceEditorCommandHandler(IShell shell)
		{
			_shell = shell;
		}

		public override Task Run(Command command)
		{
			_shell.ShowTool<IInstanceEditorModule>();
			
			// The work is synchronous, so a completed task is returned.
			return TaskUtility.Completed;
		}

	}
}
