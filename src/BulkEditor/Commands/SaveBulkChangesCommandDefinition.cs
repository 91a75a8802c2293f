/*
 * Command definition for saving the bulk editor's pending changes, supplying its name, text,
 * tooltip and save icon. Its exported shortcut binds no key.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using CYVIVEX.WPF.Gemini.Framework.Commands;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands
{
    [CommandDefinition]
    public class SaveBulkChangesCommandDefinition : CommandDefinition
    {
        /// <summary>
        /// The prefix here is "BulkEditor.", while the clear and convert commands use
        /// "BulkEditorEditor.", so anything matching names must use these exact strings.
        /// </summary>
        public const string CommandName = "BulkEditor.SaveChanges";

        public override string Name
        {
            get { return CommandName; }
        }

        public override string Text
        {
            get { return "Save Changes"; }
        }

        public override string ToolTip
        {
            get { return "Save Changes"; }
        }

        public override Uri IconSource
        {
            get { return new Uri("pack://application:,,,/CYVIVEX.SmartModelling.UI;component/Images/Save1.png"); }
        }

        [Export]
        public static CommandKeyboardShortcut KeyGesture = new CommandKeyboardShortcut<SaveBulkChangesCommandDefinition>(null, 5);
    }
}
