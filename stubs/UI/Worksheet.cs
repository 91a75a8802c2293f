// Stand-in for the host application's worksheet documents: busy tokens, cancellation, situations and change queues.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CYVIVEX.SmartModelling.Common;
using CYVIVEX.SmartModelling.Common.Models;
using CYVIVEX.SmartModelling.Common.SmartModels;
using CYVIVEX.SmartModelling.Common.SmartModels.Delta;
using CYVIVEX.SmartModelling.UI.Interfaces;
using CYVIVEX.SmartModelling.UI.ViewModel;
using CYVIVEX.WPF.Gemini.Framework;

namespace CYVIVEX.SmartModelling.UI.Modules.Worksheet
{
    public class Situation
    {
        public SMCollection<SMObject> AllModels { get; } = new SMCollection<SMObject>();
    }
}

namespace CYVIVEX.SmartModelling.UI.Modules.Worksheet.ViewModels
{
    public class GroupablePropertyViewModel : ViewModelBase
    {
        public string Property { get; set; }
    }

    public abstract class WorksheetViewModel : Document
    {
        private readonly HashSet<Guid> _busyTokens = new HashSet<Guid>();
        private CancellationTokenSource _cancellation = new CancellationTokenSource();
        private bool _isDirty;

        protected WorksheetViewModel(Worksheet.Situation situation, ISmartModelCommand<SMInstance>[] externalCommands)
        {
            Situation = situation ?? new Worksheet.Situation();
        }

        protected abstract string DefaultName { get; }

        protected abstract string Extension { get; }

        public abstract Uri IconSource { get; }

        public string WorksheetName
        {
            get { return DisplayName; }
            set { DisplayName = value ?? DefaultName; }
        }

        public Worksheet.Situation Situation { get; protected set; }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                NotifyOfPropertyChange(() => IsDirty);
            }
        }

        public bool IsBusy
        {
            get
            {
                lock (_busyTokens)
                    return _busyTokens.Count > 0;
            }
        }

        protected Guid AddBusyToken(string reason)
        {
            var token = Guid.NewGuid();
            lock (_busyTokens)
                _busyTokens.Add(token);
            NotifyOfPropertyChange(() => IsBusy);
            return token;
        }

        protected void RemoveBusyToken(Guid token)
        {
            lock (_busyTokens)
                _busyTokens.Remove(token);
            NotifyOfPropertyChange(() => IsBusy);
        }

        public CancellationToken? FetchCancellationToken()
        {
            return _cancellation.Token;
        }

        protected void CancelCurrentTasks()
        {
            _cancellation.Cancel();
            _cancellation = new CancellationTokenSource();
        }

        protected void RequestRefresh()
        {
            OnSituationUpdate(this, Situation, FetchCancellationToken());
        }

        public void OnSmartModelChanged(SMObject model, SmartModelDelta delta)
        {
            IsDirty = true;
            var changes = CreateChangeQueue();
            changes.Add(model);
            QueueChanges(changes, useDispatcher: false, queueIfBusy: true);
        }

        protected void QueueChanges(SmartModelChangeLog changes, bool useDispatcher, bool queueIfBusy)
        {
            MergeChanges(changes);
            OnSituationUpdate(this, Situation, FetchCancellationToken());
        }

        protected abstract SmartModelChangeLog CreateChangeQueue();

        protected abstract void MergeChanges(SmartModelChangeLog changed);

        public abstract Task OnSituationUpdate(Document sender, Worksheet.Situation s, CancellationToken? cancelToken);

        public abstract Task ShowSituation(Worksheet.Situation situation, Source primarySource, CancellationToken? token, string worksheetInfo = null);

        public abstract Task SetElements(ICollection<ViewModelBase> value);

        public abstract List<ViewModelBase> GetElements();

        public abstract Predicate<SMObject> GetFilterPredicate();

        protected abstract WorksheetViewModel GetNewWorksheetInstance(string title);

        public virtual void OnConfirmed()
        {
            IsDirty = false;
        }

        protected virtual void PrepareReleaseResult(WorksheetViewModel newViewModel, Worksheet.Situation result, Source primarySource, CancellationToken? token)
        {
            newViewModel.Situation = result;
        }

        protected virtual void OnSettingsRequested()
        {
        }
    }
}
