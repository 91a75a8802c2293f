/*
 * Handler for the open-content-editor command. Update enables the command only while an
 * environment is loaded and an application browser document is open. Run asks the shell to show
 * the tool exported as IContentEditor.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using CYVIVEX.WPF.Gemini.Framework.Services;
using CYVIVEX.WPF.Gemini.Framework.Threading;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.ViewModels;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.ViewModels;
using CYVIVEX.SmartModelling.UI.Interfaces;
using CYVIVEX.SmartModelling.UI.Services;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor.Commands
{
	[CommandHandler]
    public class OpenContentEditorCommandHandler : CommandHandlerBase<OpenContentEditorCommandDefinition>
	{
		/// <summary>
		/// Shell injected by MEF. It is used both to inspect the open documents and to show the
		/// tool.
		/// </summary>
		private readonly IShell _shell;

		[ImportingConstructor]
		public OpenContentEditorCommandHandler(IShell shell)
		{
			_shell = shell;
		}

		public override void Update(Command command)
		{
            // Both conditions must hold. The shell's open documents are scanned again on every
            // Update call.
            command.Enabled = SmartModelerObjectService.CYVIVEXEnvironment!=null && _shell.Documents.OfType<ApplicationBrowserViewModel>().FirstOrDefault()!=null;
		}
		public override Task Run(Command command)
		{
			_shell.ShowTool<IContentEditor>();
			
			// Showing the tool is synchronous, so an already completed task is returned.
			return TaskUtility.Completed;
		}
	}
}
