/*
 * Command definition for clearing the bulk editor's pending changes, supplying the command's fixed
 * name, menu text, tooltip and trash icon. Its exported shortcut binds no key.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using CYVIVEX.WPF.Gemini.Framework.Commands;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands
{
    [CommandDefinition]
    public class ClearBulkChangesCommandDefinition : CommandDefinition
    {
        /// <summary>
        /// Name returns this constant, so any lookup by command name must use this exact string.
        /// </summary>
        public const string CommandName = "BulkEditorEditor.ClearChanges";


        public override string Name
        {
            get { return CommandName; }
        }

        public override string Text
        {
            get { return "Clear Changes"; }
        }

        public override string ToolTip
        {
            get { return "Clear Changes"; }
        }

        public override Uri IconSource
        {
            get { return new Uri("pack://application:,,,/CYVIVEX.SmartModelling.UI;component/Images/Trash.png"); }
        }

        /// <summary>
        /// Exported so the command framework collects it; the null argument means no key gesture is
        /// bound.
        /// </summary>
        [Export]
        public static CommandKeyboardShortcut KeyGesture = new CommandKeyboardShortcut<ClearBulkChangesCommandDefinition>(null, 5);
    }
}
