/*
 * Runs the application browser command for the shell that MEF injects through the importing
 * constructor. Update enables the command only while an environment is loaded, and Run resolves
 * the browser view model and opens it as a shell document.
 */
using CYVIVEX.WPF.Gemini.Framework.Commands;
using CYVIVEX.WPF.Gemini.Framework.Services;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using CYVIVEX.WPF.Gemini.Framework.Threading;
using CYVIVEX.SmartModelling.UI.Services;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.ViewModels;
using Caliburn.Micro;
namespace CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.Commands
{
    [CommandHandler]

   public  class OpenApplicationBrowserCommandHandler : CommandHandlerBase<OpenApplicationBrowserCommandDefinition>
    {
        private readonly IShell _shell;

        [ImportingConstructor]
        public OpenApplicationBrowserCommandHandler(IShell shell)
        {
            _shell = shell;
        }

        public override void Update(Command command)
        {
            // The object cast makes this a reference null check, bypassing any == overload on the
            // environment's type.
            command.Enabled = (object)SmartModelerObjectService.CYVIVEXEnvironment != null;
        }

        public override Task Run(Command command)
        {
            var vm= IoC.Get<ApplicationBrowserViewModel>();
            this._shell.OpenDocument(vm);

            // The document opens synchronously, so an already completed task is returned.
            return TaskUtility.Completed;
        }

    }
}
