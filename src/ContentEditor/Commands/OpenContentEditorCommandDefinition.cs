/*
 * Gemini command definition, discovered through its attribute, that gives the identifier, menu
 * caption, tooltip and icon for opening the content editor tool.
 */
using System;
using CYVIVEX.WPF.Gemini.Framework.Commands;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.ContentEditor.Commands
{
    [CommandDefinition]
    public class OpenContentEditorCommandDefinition : CommandDefinition
	{
		/// <summary>
		/// The Name override returns this constant, so the two always match.
		/// </summary>
		public const string CommandName = "Tools.OpenContentEditor";

		public override string Name
		{
			get { return CommandName; }
		}

		public override string Text
		{
			get { return "Content"; }
		}

        public override string ToolTip
        {
            get { return "Edit Application Content"; }
        }

		public override Uri IconSource
		{
			// A new pack URI is built on every read and points at an image resource inside the UI
			// assembly.
			get { return new Uri("pack://application:,,,/CYVIVEX.SmartModelling.UI;component/Images/Types/Content.png"); }
		}
	}
}
