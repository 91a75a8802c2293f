/*
 * Handles the edit-in-bulk-editor command. The command is enabled only when a project is open and
 * the selected object is a SmartModelViewModel wrapping an SMMetaClass. Running it opens a bulk
 * editor document named after the selection and sets its root to a new MetaClassViewModel built
 * from a clone of that meta class. Run finishes synchronously and returns an already completed
 * task.
 */
using Caliburn.Micro;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.UI.Interfaces;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.ViewModel;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using CYVIVEX.WPF.Gemini.Framework.Services;
using CYVIVEX.WPF.Gemini.Framework.Threading;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands
{
    [CommandHandler]
    public class EditMetaClassCommandHandler : CommandHandlerBase<EditMetaClassCommandDefinition>
    {
        private readonly IShell _shell;

        [ImportingConstructor]
        public EditMetaClassCommandHandler(IShell shell)
        {
            _shell = shell;

        }

        public override void Update(Command command)
        {
            // The null-conditional access turns a missing selection, or one that is not a
            // SmartModelViewModel, into false instead of an exception.
            command.Enabled = ((Services.SmartModelerObjectService.CurrentProject != null) && (Services.SmartModelerUIService.SelectedObject as SmartModelViewModel)?.SmartModel is SMMetaClass );
        }

        public override Task Run(Command command)
        {
            var smViewModel = Services.SmartModelerUIService.SelectedObject as SmartModelViewModel;

            // Run checks the selection again rather than relying on Update; if it is not a meta
            // class, nothing is opened.
            if (smViewModel != null && smViewModel.SmartModel is SMMetaClass sMClass)
            {
                // The resolved module is cast to the concrete view model, and the following lines
                // assume the cast succeeds.
                var editor = IoC.Get<IBulkEditorModule>() as ViewModels.BulkEditorViewModel;
                editor.WorksheetName = smViewModel.Name;
                // The document is opened through the shell resolved from IoC, not the injected
                // _shell field, and RootObject is assigned only after opening.
                IoC.Get<IShell>().OpenDocument(editor);
                // Besides the clone, the constructor receives the selection's Source and the
                // editor itself.
                editor.RootObject = new MetaClassViewModel(smViewModel.Source,
                                                                                          smViewModel.SmartModel.Clone() as SMMetaClass,
                                                                                          editor); // copy 
            }

            // Return the completed task.
            return TaskUtility.Completed;
        }
    }
}
