/*
 * Shows the bulk editor's fixed-column setting in the settings dialog as one editable text and
 * saves it when changes are applied. Each import gets its own instance. The text is built from,
 * and written back to, the stored string collection, and nothing is persisted until ApplyChanges
 * runs.
 */
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using CYVIVEX.SmartModelling.UI.Content.Properties;
using CYVIVEX.SmartModelling.UI.ViewModel;
using CYVIVEX.WPF.Gemini.Modules.Settings;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.ViewModels
{
   [Export(typeof(ISettingsEditor))]
   [PartCreationPolicy(CreationPolicy.NonShared)]
   public class BulkEditorSettingsViewModel : ViewModelBase, ISettingsEditor
   {
      /// <summary>
      /// The fixed columns as comma-separated names; setting it replaces the whole collection.
      /// </summary>
      public string FixedColumns
      {
         get { return string.Join(", ", Properties.BulkEditor.Default.FixedColumns.Cast<string>()); }
         set
         {
            var columns = new StringCollection();
            // Blank entries are dropped, so "Name, , Id," stores Name and Id and the getter then
            // returns "Name, Id".
            columns.AddRange(value.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray());
            Properties.BulkEditor.Default.FixedColumns = columns;
         }
      }

      public void ApplyChanges()
      {
         // The setter only changes the settings in memory, so this call is what persists them.
         Properties.BulkEditor.Default.Save();
      }

      public string SettingsPageName
      {
         get { return "Appearance"; }
      }

      public string SettingsPagePath
      {
         get { return "Bulk Editing"; }
      }
   }
}
