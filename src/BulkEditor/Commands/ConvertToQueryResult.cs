/*
 * Caliburn.Micro coroutine step that asks the user, in a Yes/No message box, whether to create a
 * query for the given meta class. It then completes synchronously and marks itself cancelled
 * unless the answer was Yes.
 */
using Caliburn.Micro;
using System;
using System.Windows;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands
{
    public class ConvertToQueryResult : IResult
    {
        private MetaClassViewModel _metaClass;

        public ConvertToQueryResult(MetaClassViewModel metaClass)
        {
            _metaClass = metaClass;
        }

        public event EventHandler<ResultCompletionEventArgs> Completed;

        public void Execute(CoroutineExecutionContext context)
        {
            MessageBoxResult result = MessageBox.Show($"Do you want to create a query for {_metaClass.DisplayText}?", "Confirm",
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            // Completed is invoked directly, so a handler must be attached before Execute runs, as
            // the coroutine runner does. Any answer other than Yes sets WasCancelled to true.
            Completed(this, new ResultCompletionEventArgs { WasCancelled = (result != MessageBoxResult.Yes) });
        }
    }
}
