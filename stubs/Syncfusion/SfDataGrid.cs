// Stand-in for Syncfusion's WPF data grid, its licensing and data namespaces (a paid package, not served).
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.ScrollAxis;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Grid")]

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>
        /// Ignores the key; Syncfusion's provider registers it so its controls don't show the
        /// license warning.
        /// </summary>
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}

namespace Syncfusion.Data
{
    public enum DataReflectionMode
    {
        Default,
        Value,
        Display
    }
}

namespace Syncfusion.UI.Xaml.ScrollAxis
{
    public struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }
    }
}

namespace Syncfusion.UI.Xaml.Grid
{
    public enum ColumnFilter
    {
        Value,
        DisplayText
    }

    public enum GridSelectionMode
    {
        None,
        Single,
        Multiple,
        Extended
    }

    public enum AddNewRowPosition
    {
        None,
        Top,
        Bottom
    }

    public class GridColumn
    {
        public string MappingName { get; set; }

        public string HeaderText { get; set; }

        public DataTemplate HeaderTemplate { get; set; }

        public DataReflectionMode SortMode { get; set; }

        public DataReflectionMode GroupMode { get; set; }

        public bool IsReadOnly { get; set; }

        public bool AllowEditing { get; set; }

        public bool AllowFiltering { get; set; }

        public ColumnFilter ColumnFilter { get; set; }
    }

    public class GridTemplateColumn : GridColumn
    {
        public DataTemplate CellTemplate { get; set; }

        public DataTemplate EditTemplate { get; set; }

        public bool SetCellBoundValue { get; set; }

        public bool UseBindingValue { get; set; }
    }

    public class Columns : ObservableCollection<GridColumn>
    {
    }

    public class GridCellInfo
    {
        public GridCellInfo(object rowData)
        {
            RowData = rowData;
        }

        public object RowData { get; private set; }
    }

    public class GridRowInfo
    {
        public GridRowInfo(object rowData)
        {
            RowData = rowData;
        }

        public object RowData { get; private set; }
    }

    public class GridSelectionChangedEventArgs : EventArgs
    {
        public IList RemovedItems { get; set; }
    }

    public class AddNewRowInitiatingEventArgs : EventArgs
    {
        public object NewObject { get; set; }
    }

    public class RowValidatingEventArgs : EventArgs
    {
        public int RowIndex { get; set; }

        public object RowData { get; set; }
    }

    public class RecordDeletingEventArgs : EventArgs
    {
    }

    public class CurrentCellEndEditEventArgs : EventArgs
    {
    }

    public class SearchHelper
    {
        public bool AllowFiltering { get; set; }

        public string SearchText { get; private set; }

        /// <summary>
        /// Only stores the text; Syncfusion's SearchHelper also highlights matches and filters rows
        /// when AllowFiltering is set.
        /// </summary>
        public void Search(string text)
        {
            SearchText = text;
        }

        public void FindNext(string text)
        {
            SearchText = text;
        }
    }

    public class GridRowDragDropController
    {
        public SfDataGrid DataGrid { get; set; }

        /// <summary>
        /// Empty here, so no row drag starts; Syncfusion's controller begins the drag from this
        /// method.
        /// </summary>
        protected virtual void ProcessOnDragStarting(MouseEventArgs args, RowColumnIndex rowColumnIndex)
        {
        }
    }

    public static class GridIndexResolver
    {
        public static bool IsAddNewIndex(SfDataGrid dataGrid, int rowIndex)
        {
            return dataGrid.AddNewRowPosition != AddNewRowPosition.None && rowIndex == (dataGrid.AddNewRowPosition == AddNewRowPosition.Top ? 1 : dataGrid.View.Count + 1);
        }
    }

    public class SfDataGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(SfDataGrid));

        private Columns _columns = new Columns();
        private GridRowDragDropController _rowDragDropController;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Returns a fresh list copy of ItemsSource on each call, empty unless ItemsSource is an
        /// ICollection; Syncfusion's View is a live ICollectionViewAdv over the records.
        /// </summary>
        public IList View
        {
            get { return new ArrayList(ItemsSource as ICollection ?? new object[0]); }
        }

        public Columns Columns
        {
            get { return _columns; }
            set { _columns = value ?? new Columns(); }
        }

        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public SearchHelper SearchHelper { get; } = new SearchHelper();

        public GridRowDragDropController RowDragDropController
        {
            get { return _rowDragDropController; }
            set
            {
                _rowDragDropController = value;
                _rowDragDropController.DataGrid = this;
            }
        }

        public bool AutoGenerateColumns { get; set; }

        public GridSelectionMode SelectionMode { get; set; }

        public AddNewRowPosition AddNewRowPosition { get; set; }

        public bool AllowDeleting { get; set; }

        public bool AllowDraggingRows { get; set; }

        public int FrozenColumnCount { get; set; }

        /// <summary>
        /// This stub never raises these events, while SfDataGrid raises them on user selection, row
        /// adding, validation, deletion and cell edits.
        /// </summary>
        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<AddNewRowInitiatingEventArgs> AddNewRowInitiating;
        public event EventHandler<RowValidatingEventArgs> RowValidating;
        public event EventHandler<RecordDeletingEventArgs> RecordDeleting;
        public event EventHandler<CurrentCellEndEditEventArgs> CurrentCellEndEdit;
    }
}

namespace Syncfusion.UI.Xaml.Grid.Helpers
{
    public static class SelectionHelper
    {
        public static GridCellInfo GetGridCellInfo(SfDataGrid dataGrid, RowColumnIndex rowColumnIndex)
        {
            return new GridCellInfo(dataGrid.View[rowColumnIndex.RowIndex - 1]);
        }
    }
}
