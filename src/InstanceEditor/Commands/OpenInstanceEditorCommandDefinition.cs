/*
 * Gemini command definition that gives the identifier, caption, tooltip and icon for opening the
 * instance editor. It also exports a keyboard shortcut entry for the command.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using CYVIVEX.WPF.Gemini.Framework.Menus;
using CYVIVEX.SmartModelling.UI.Modules;
using CYVIVEX.SmartModelling.UI.Interfaces;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.InstanceEditor.Commands
{
	[CommandDefinition]
    public class OpenInstanceEditorCommandDefinition : CommandDefinition
	{
		public const string CommandName = "Tools.OpenInstanceEditor";

		public override string Name
		{
			get { return CommandName; }
		}

		public override string Text
		{
			get { return "Edit Instances"; }
		}

        public override string ToolTip
        {
            get { return "Instances"; }
        }

		public override Uri IconSource
		{
			// Uses the same image resource as the content editor command's icon.
			get { return new Uri("pack://application:,,,/CYVIVEX.SmartModelling.UI;component/Images/Types/Content.png"); }
		}

		/// <summary>
		/// Exported as a static field so that MEF discovers the shortcut entry alongside the
		/// command definition.
		/// </summary>
		[Export]
		public static CommandKeyboardShortcut KeyGesture = new CommandKeyboardShortcut<OpenInstanceEditorCommandDefinition>(null, 5);
	}
}
