/*
 * Command definition that offers opening the selected meta class in a bulk editor to edit its
 * instances, providing the name, text, tooltip and icon. It is exported as a smart-model command
 * for SMMetaClass and marked as a selected-object command. EditMetaClassCommandHandler decides
 * when it is enabled and what it does.
 */
using System;
using System.ComponentModel.Composition;
using CYVIVEX.SmartModelling.UI.Commands;
using CYVIVEX.SmartModelling.UI.Interfaces;
using CYVIVEX.WPF.Gemini.Framework.Commands;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Commands
{
    /// <summary>
    /// Exporting under the generic interface lets code that gathers commands for SMMetaClass
    /// objects find this definition.
    /// </summary>
    [Export(typeof(ISmartModelCommand<CYVIVEX.SmartModelling.Common.Models.SMMetaClass>))]
    [SelectedObjectCommandDefinition]
    public class EditMetaClassCommandDefinition : CommandDefinition, ISmartModelCommand<CYVIVEX.SmartModelling.Common.Models.SMMetaClass>
    {
        public const string CommandName = "Edit.MetaClass.BulkEditor";


        public EditMetaClassCommandDefinition()
        {
        }

        public override string Name
        {
            get { return CommandName; }
        }

        public override string Text
        {
            get { return "Edit in BulkEditor"; }
        }

        public override string ToolTip
        {
            get { return "Opens the MetaClass for editing its instances in a BulkEditor"; }
        }

        public override Uri IconSource
        {
            get { return new Uri("pack://application:,,,/CYVIVEX.SmartModelling.UI;component/Images/Types/ContentBulk.png"); }
        }
    }
}
