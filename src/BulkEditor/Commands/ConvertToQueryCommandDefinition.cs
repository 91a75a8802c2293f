/*
 * Command definition for turning a meta class into a query from the bulk editor, supplying its
 * name, text, tooltip and filter icon. Its exported shortcut binds no key.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using CYVIVEX.WPF.Gemini.Framework.Commands;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands
{
    [CommandDefinition]
    public class ConvertToQueryCommandDefinition : CommandDefinition
    {
        public const string CommandName = "BulkEditorEditor.ConvertToQuery";


        public override string Name
        {
            get { return CommandName; }
        }

        public override string Text
        {
            get { return "Convert to Query"; }
        }

        public override string ToolTip
        {
            get { return "Create Query from MetaClass"; }
        }

        public override Uri IconSource
        {
            // The pack URI resolves the image from the UI assembly's resources, and a new Uri is
            // created on each read.
            get { return new Uri("pack://application:,,,/CYVIVEX.SmartModelling.UI;component/Images/Filter.png"); }
        }

        /// <summary>
        /// Exported like the other shortcuts; null leaves the command without a key gesture.
        /// </summary>
        [Export]
        public static CommandKeyboardShortcut KeyGesture = new CommandKeyboardShortcut<ConvertToQueryCommandDefinition>(null, 5);
    }
}
