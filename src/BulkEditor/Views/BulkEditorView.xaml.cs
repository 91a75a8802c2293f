/*
 * Connects the bulk editor's grid and list controls to the BulkEditorViewModel held in
 * DataContext. On Loaded it subscribes to the view model's column events, which let the view model
 * replace or clear the grid's columns, and it installs the custom row drag controller. When the
 * selection changes, the view sets IsSelected on the affected rows and passes the selected
 * instances to the view model. Cell edits, new rows, sub-root and query-item actions are forwarded
 * to view-model calls. Search text goes to the grid's SearchHelper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Syncfusion.UI.Xaml.Grid;
using CYVIVEX.SmartModelling.UI.Common.DragDrop;
using CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.ViewModels;
using CYVIVEX.SmartModelling.UI.Interfaces;
using CYVIVEX.SmartModelling.UI.Modules.ApplicationGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.Modules.InheritanceGraph.ViewModels.Elements;
using CYVIVEX.SmartModelling.UI.ViewModel;
using static CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.ViewModels.BulkEditorViewModel;

namespace CYVIVEX.SmartModelling.UI.Content.Modules.BulkEditor.Views
{
   /// <summary>
   /// Interaction logic for BulkEditorView.xaml
   /// </summary>
   public partial class BulkEditorView : UserControl
   {
      public BulkEditorView()
      {
         InitializeComponent();
      }

      private void BulkEditorView_Loaded(object sender, RoutedEventArgs e)
      {
         // DataContext must already be a BulkEditorViewModel when Loaded fires. The ViewModel
         // property casts it directly, so another type throws and a missing one fails here.
         // Loaded fires again each time the view is shown, so the handlers are removed before
         // they are added.
         ViewModel.ColumnsLoaded -= ViewModel_ColumnsLoaded;
         ViewModel.ColumnsLoaded += ViewModel_ColumnsLoaded;
         ViewModel.ColumnsCleared -= ViewModel_ColumnsCleared;
         ViewModel.ColumnsCleared += ViewModel_ColumnsCleared;

         // Each Loaded replaces the drag controller with a new instance.
         dataGrid.RowDragDropController = new GridRowDragDropControllerExt();
      }

      private void ViewModel_ColumnsCleared(object sender)
      {
         dataGrid.Columns.Clear();
      }

      private void ViewModel_ColumnsLoaded(object sender)
      {
         // The grid uses the view model's column collection itself, and the first FixedColumnCount
         // columns stay in place when the grid scrolls sideways.
         dataGrid.Columns = ViewModel.SfDataGridColumns;
         dataGrid.FrozenColumnCount = ViewModel.FixedColumnCount;
      }

      BulkEditorViewModel ViewModel
      {
         get { return (BulkEditorViewModel)DataContext; }
      }

      private Point _startPos;

      private void dg_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
      {
         _startPos = e.GetPosition(null);
      }

      private void DataGrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
      {
         // Collects the instances that are still selected after the change. The list is used to
         // mark rows and to decide which removed rows keep their selection.
         var itemList = new List<IInstanceViewModel>();

         // 1) harvest input from SfDataGrid -> viewModel
         foreach (var item in dataGrid.SelectedItems)
         {
            var i = item as IInstanceViewModel;
            if (i != null)
            {
               itemList.Add(i);
               ((InstanceViewModel)i).IsSelected = true;
            }
         }

         // Removed entries are cell infos or row infos depending on the selection unit, so both
         // are unwrapped to their row data.
         if (e.RemovedItems != null)
         {
            foreach (var item in e.RemovedItems)
            {
               InstanceViewModel instanceVM = null;

               if (item is GridCellInfo)
               {
                  instanceVM = (item as GridCellInfo).RowData as InstanceViewModel;
               }
               else if (item is GridRowInfo)
               {
                  instanceVM = (item as GridRowInfo).RowData as InstanceViewModel;
               }

               // A row that still has selected cells stays selected.
               if (instanceVM != null && !itemList.Contains(instanceVM))
                  instanceVM.IsSelected = false;
            }
         }

         // 2) forward input from SfDataGrid to all ViewModels
         ViewModel.SelectionChanged(itemList);
      }

      private void DataGrid_CurrentCellEndEdit(object sender, CurrentCellEndEditEventArgs e)
      {
         // Any finished cell edit marks the document dirty; this handler does not check whether
         // the value changed.
         ViewModel.SetDirty();
      }

      private void DataGrid_AddNewRowInitiating(object sender, AddNewRowInitiatingEventArgs e)
      {
         // The view model creates the object behind the add-new row, so the grid builds no item of
         // its own.
         e.NewObject = ViewModel.AddNewInstance();
      }

      #region SubRoots and QueryItems

      private void SubRoot_Click(object sender, RoutedEventArgs e)
      {
         ViewModel.UpdateSubContent();
      }

      private void SubRoots_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         // Passes null when nothing is selected or the item is not an IInstancesViewModel.
         ViewModel.RootSelectionChanged(subRoots.SelectedItem as IInstancesViewModel);
      }

      private void SubRoots_MouseDoubleClick(object sender, MouseButtonEventArgs e)
      {
         // Only MetaClassViewModel items can become the root; double-clicking any other item does
         // nothing.
         var sub = subRoots.SelectedItem as MetaClassViewModel;
         if (sub != null)
         {
            ViewModel.MakeSubToRoot(sub);
         }
      }

      private void QueryItems_KeyDown(object sender, KeyEventArgs e)
      {
         var item = queryItems.SelectedItem as QueryItemViewModel;
         // Delete is ignored when no query item is selected.
         if (e.Key == Key.Delete && item != null)
         {
            ViewModel.RemoveQueryItem(item);
         }
      }

      #endregion

      #region ColumnSearch

      private void GroupAndSearch_FilterChanged(string filterText)
      {
         // Filtering is turned on so the search hides rows that do not match.
         dataGrid.SearchHelper.AllowFiltering = true;
         dataGrid.SearchHelper.Search(filterText);
      }

      private void GroupAndSearch_FilterCommitted(string filterText)
      {
         // Committing the same text moves to the next match.
         dataGrid.SearchHelper.FindNext(filterText);
      }

      #endregion

      #region Deleting

      private void DataGrid_RecordDeleting(object sender, RecordDeletingEventArgs e)
      {
      }
      #endregion

      #region Inserting
      private void DataGrid_RowValidating(object sender, RowValidatingEventArgs e)
      {
         // Only the add-new row is committed here; validation of existing rows goes on without a
         // call to the view model.
         if (GridIndexResolver.IsAddNewIndex(dataGrid, e.RowIndex))
         {
            ViewModel.CommitNewInstance(e.RowData as InstanceViewModel);
         }
      }
      #endregion
   }
}
