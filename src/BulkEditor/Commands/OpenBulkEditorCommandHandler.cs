/*
 * Handles the open-bulk-editor command. It is enabled whenever a project is open, and running it
 * resolves the bulk editor module from the IoC container and opens it as a document in the
 * injected shell. It completes synchronously.
 */
using Caliburn.Micro;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using CYVIVEX.SmartModelling.UI.Interfaces;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using CYVIVEX.WPF.Gemini.Framework.Services;
using CYVIVEX.WPF.Gemini.Framework.Threading;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands
{
    [CommandHandler]
    public class OpenBulkEditorCommandHandler : CommandHandlerBase<OpenBulkEditorCommandDefinition>
    {
        private readonly IShell _shell;

        [ImportingConstructor]
        public OpenBulkEditorCommandHandler(IShell shell)
        {
            _shell = shell;

        }

        public override void Update(Command command)
        {
            // The enabled state depends only on the current project, not on any selection.
            command.Enabled = (Services.SmartModelerObjectService.CurrentProject != null);
        }

        public override Task Run(Command command)
        {
            // Resolves the module by type with a null key; whether this yields a new or a shared
            // editor depends on how the module is registered.
            var editor = IoC.Get<IBulkEditorModule>(null);

            _shell.OpenDocument(editor);

            // Return the completed task.
            return TaskUtility.Completed;
        }
    }
}
