/*
 * Command definition for opening the bulk editor, supplying its name, text, tooltip and icon.
 * Unlike the other bulk editor commands here, its exported shortcut binds a real key gesture.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using CYVIVEX.WPF.Gemini.Framework.Commands;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands
{
    [CommandDefinition]
    public class OpenBulkEditorCommandDefinition : CommandDefinition
    {
        public const string CommandName = "Content.OpenBulkEditor";

        public override string Name
        {
            get { return CommandName; }
        }

        public override string Text
        {
            get { return "Bulk Editor"; }
        }

        public override string ToolTip
        {
            get { return "Edit instances in table style"; }
        }

        public override Uri IconSource
        {
            get { return new Uri("pack://application:,,,/CYVIVEX.SmartModelling.UI;component/Images/Types/ContentBulk.png"); }
        }

        /// <summary>
        /// Exported so Ctrl+B triggers this command.
        /// </summary>
        [Export]
        public static CommandKeyboardShortcut KeyGesture = new CommandKeyboardShortcut<OpenBulkEditorCommandDefinition>(new KeyGesture(Key.B, ModifierKeys.Control), 5);
    }
}
