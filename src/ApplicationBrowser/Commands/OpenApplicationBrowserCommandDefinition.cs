/*
 * Describes the command that opens the application browser by returning a fixed identifier, label,
 * tooltip and icon through overridden properties. The handler in the other file is bound to this
 * definition by its generic type argument.
 */
using System;
using CYVIVEX.WPF.Gemini.Framework;
using CYVIVEX.WPF.Gemini.Framework.Commands;
using CYVIVEX.WPF.Gemini.Framework.Services;
using CYVIVEX.WPF.Gemini.Framework.Threading;
using CYVIVEX.Kernel;
using System.ComponentModel.Composition;
using CYVIVEX.SmartModelling.UI.Services;
using Caliburn.Micro;
using CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.ViewModels;
namespace CYVIVEX.SmartModelling.UI.Content.Modules.ApplicationBrowser.Commands
{
    [CommandDefinition]
   public class  OpenApplicationBrowserCommandDefinition : CommandDefinition
    {
        /// <summary>
        /// Name returns this constant, so other code can refer to the command by this string
        /// without an instance.
        /// </summary>
        public const string CommandName = "Content.OpenApplicationBrowser";

        public override string Name
        {
            get
            {
                return CommandName;
            }
        }

        public override string Text
        {
            get
            {
                return "Application Browser";
            }
        }

        public override string ToolTip
        {
            get
            {
                return "Edit content hierarchically";
            }
        }

        public override Uri IconSource
        {
            get
            {
                // The pack URI points to an image resource in the CYVIVEX.SmartModelling.UI
                // assembly, and a new Uri is built on each read.
                return new Uri("pack://application:,,,/CYVIVEX.SmartModelling.UI;component/Images/Types/Content.png");

            }
        }
    }
}
