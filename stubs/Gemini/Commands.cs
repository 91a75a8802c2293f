// Stand-in for the host's command and menu framework: definitions, handlers and menu items that MEF exports.
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace CYVIVEX.WPF.Gemini.Framework.Commands
{
    public abstract class CommandDefinitionBase
    {
        public abstract string Name { get; }

        public abstract string Text { get; }

        public abstract string ToolTip { get; }

        public abstract Uri IconSource { get; }
    }

    public abstract class CommandDefinition : CommandDefinitionBase
    {
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class CommandDefinitionAttribute : ExportAttribute
    {
        public CommandDefinitionAttribute()
            : base(typeof(CommandDefinitionBase))
        {
        }
    }

    public class Command
    {
        public Command(CommandDefinitionBase commandDefinition)
        {
            CommandDefinition = commandDefinition;
        }

        public CommandDefinitionBase CommandDefinition { get; private set; }

        public bool Enabled { get; set; }
    }

    public interface ICommandHandler
    {
    }

    public interface ICommandHandler<TCommandDefinition> : ICommandHandler
        where TCommandDefinition : CommandDefinition
    {
        void Update(Command command);

        Task Run(Command command);
    }

    public abstract class CommandHandlerBase<TCommandDefinition> : ICommandHandler<TCommandDefinition>
        where TCommandDefinition : CommandDefinition
    {
        public virtual void Update(Command command)
        {
        }

        public abstract Task Run(Command command);
    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class CommandHandlerAttribute : ExportAttribute
    {
        public CommandHandlerAttribute()
            : base(typeof(ICommandHandler))
        {
        }
    }

    public class CommandKeyboardShortcut
    {
        /// <summary>
        /// The sortOrder argument is dropped here, while Gemini's CommandKeyboardShortcut keeps it
        /// to order shortcuts.
        /// </summary>
        public CommandKeyboardShortcut(object keyGesture, int sortOrder)
        {
            KeyGesture = keyGesture;
        }

        public object KeyGesture { get; private set; }
    }

    public class CommandKeyboardShortcut<TCommandDefinition> : CommandKeyboardShortcut
        where TCommandDefinition : CommandDefinition
    {
        public CommandKeyboardShortcut(object keyGesture, int sortOrder)
            : base(keyGesture, sortOrder)
        {
        }
    }
}

namespace CYVIVEX.WPF.Gemini.Framework.Menus
{
    public abstract class MenuDefinitionBase
    {
        protected MenuDefinitionBase(int sortOrder)
        {
            SortOrder = sortOrder;
        }

        public int SortOrder { get; private set; }
    }

    public class MenuDefinition : MenuDefinitionBase
    {
        /// <summary>
        /// Takes no menu bar, unlike Gemini's MenuDefinition, which is built with the
        /// MenuBarDefinition it belongs to.
        /// </summary>
        public MenuDefinition(string text, int sortOrder)
            : base(sortOrder)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public class MenuItemGroupDefinition : MenuDefinitionBase
    {
        public MenuItemGroupDefinition(MenuDefinitionBase parent, int sortOrder)
            : base(sortOrder)
        {
            Parent = parent;
        }

        public MenuDefinitionBase Parent { get; private set; }
    }

    public abstract class MenuItemDefinition : MenuDefinitionBase
    {
        protected MenuItemDefinition(MenuItemGroupDefinition group, int sortOrder)
            : base(sortOrder)
        {
            Group = group;
        }

        public MenuItemGroupDefinition Group { get; private set; }
    }

    public class CommandMenuItemDefinition<TCommandDefinition> : MenuItemDefinition
        where TCommandDefinition : Commands.CommandDefinition
    {
        public CommandMenuItemDefinition(MenuItemGroupDefinition group, int sortOrder)
            : base(group, sortOrder)
        {
        }
    }
}
