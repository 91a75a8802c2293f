/*
 * Starts a drag of a row's data when the drag begins in the first column; drags that begin in
 * other columns start nothing. The row object is stored under its own type and under IDragable, so
 * a drop target can retrieve it by either.
 */
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;
using Syncfusion.UI.Xaml.ScrollAxis;
using System.Windows;
using System.Windows.Input;
using CYVIVEX.SmartModelling.UI.Common.DragDrop;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Views
{
   public class GridRowDragDropControllerExt : GridRowDragDropController
   {
      protected override void ProcessOnDragStarting(MouseEventArgs args, RowColumnIndex rowColumnIndex)
      {
         if (rowColumnIndex.ColumnIndex == 0)
         {
            var cellInfo = SelectionHelper.GetGridCellInfo(DataGrid, rowColumnIndex);
            var dataRow = cellInfo.RowData;

            DataObject data = new DataObject();
            data.SetData(dataRow.GetType(), dataRow);
            data.SetData(typeof(IDragable), dataRow);

            // Blocks until the drop ends, and offers only a move.
            System.Windows.DragDrop.DoDragDrop(DataGrid, data, DragDropEffects.Move);
         }
      }
   }
}
