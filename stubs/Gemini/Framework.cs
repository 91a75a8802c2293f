// Stand-in for the host's docking-shell framework: documents, tools, modules and the shell, on Caliburn.Micro.Core.
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using CYVIVEX.WPF.Gemini.Framework.Services;
using CYVIVEX.WPF.Gemini.Modules.UndoRedo;

namespace CYVIVEX.WPF.Gemini.Framework
{
    public interface IModule
    {
        void PostInitialize();
    }

    public abstract class ModuleBase : IModule
    {
        public virtual void PostInitialize()
        {
        }
    }

    public abstract class LayoutItemBase : Screen
    {
        public virtual bool ShouldReopenOnStart
        {
            get { return false; }
        }

        public virtual void LoadState(BinaryReader reader)
        {
        }

        public virtual void SaveState(BinaryWriter writer)
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        public virtual void TryClose(bool? dialogResult = null)
        {
            TryCloseAsync(dialogResult);
        }

        protected override Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            OnActivate();
            return base.OnActivatedAsync(cancellationToken);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            OnDeactivate(close);
            return base.OnDeactivateAsync(close, cancellationToken);
        }
    }

    public interface IDocument
    {
        IUndoRedoManager UndoRedoManager { get; }
    }

    public abstract class Document : LayoutItemBase, IDocument
    {
        private readonly IUndoRedoManager _undoRedoManager = new UndoRedoManager();

        public IUndoRedoManager UndoRedoManager
        {
            get { return _undoRedoManager; }
        }
    }

    public interface ITool
    {
        PaneLocation PreferredLocation { get; }

        bool IsVisible { get; set; }
    }

    public abstract class Tool : LayoutItemBase, ITool
    {
        public abstract PaneLocation PreferredLocation { get; }

        /// <summary>
        /// A plain auto-property here, so setting it raises no change notification; Gemini's Tool
        /// notifies IsVisible changes.
        /// </summary>
        public bool IsVisible { get; set; }
    }
}

namespace CYVIVEX.WPF.Gemini.Framework.Services
{
    public enum PaneLocation
    {
        Left,
        Right,
        Bottom
    }

    public interface IShell
    {
        IDocument ActiveItem { get; }

        IList<IDocument> Documents { get; }

        void OpenDocument(IDocument document);

        void ShowTool<TTool>() where TTool : ITool;
    }
}

namespace CYVIVEX.WPF.Gemini.Framework.Threading
{
    public static class TaskUtility
    {
        public static readonly Task Completed = Task.FromResult(true);
    }
}

namespace CYVIVEX.WPF.Gemini.Modules.UndoRedo
{
    public interface IUndoableAction
    {
        string Name { get; }

        void Execute();

        void Undo();
    }

    public interface IUndoRedoManager
    {
        void ExecuteAction(IUndoableAction action);

        void Undo();
    }

    public class UndoRedoManager : IUndoRedoManager
    {
        /// <summary>
        /// Only an undo stack is kept, so undone actions can't be redone, whereas Gemini's undo
        /// manager also supports Redo.
        /// </summary>
        private readonly Stack<IUndoableAction> _undoStack = new Stack<IUndoableAction>();

        public void ExecuteAction(IUndoableAction action)
        {
            action.Execute();
            _undoStack.Push(action);
        }

        public void Undo()
        {
            _undoStack.Pop().Undo();
        }
    }
}

namespace CYVIVEX.WPF.Gemini.Modules.Settings
{
    public interface ISettingsEditor
    {
        string SettingsPageName { get; }

        string SettingsPagePath { get; }

        void ApplyChanges();
    }
}
