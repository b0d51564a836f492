/*
 * Shows assay filter conditions in a grid, one row per condition with a name, a minimum, a maximum
 * and a unit, and tells listeners when condition data changes. The constructor turns off record
 * filtering, column reordering and sorting. It also binds the Delete command to a handler that
 * blanks value cells, and hooks a cell check that rejects a minimum above a maximum. Attaching a
 * filter condition view model subscribes to its raw data notifications, which are passed on as
 * ConditionChanged, and rebuilds its table.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.ExternalAssaySupport {

    public class VALVARIAAssayFilterConditionGridControl : VALVARIACompositeEditorControl {

        public VALVARIAAssayFilterConditionGridControl()
        {
            MainGrid.AllowRecordFiltering = false;
            MainGrid.AllowColumnReorder = false;
            MainGrid.SortingMode = GridControls.SortingMode.None;
            // The binding sits on this control, so Delete routed from the grid reaches
            // ExecuteDeleteCommand, and CanExecuteDeleteCommand always enables it.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, ExecuteDeleteCommand, CanExecuteDeleteCommand));
            MainGrid.GridCellValidation += MainGrid_GridCellValidation;
        }

        public void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {

            // Cells 1 and 2 hold the minimum and maximum and cell 3 the unit; the edited cell's
            // incoming value then replaces its slot, so the check sees the row as the edit would
            // leave it.
            VALVARIADataRecord rowItem = (e.Cell.Row as BindingDataRow).DataItem as VALVARIADataRecord;
            var name = rowItem.DataColumns[0].ToString();
            // A value that is not a double becomes null through the cast, which skips the range
            // check below.
            double? minValue = rowItem.DataColumns[1] as double?;
            double? maxValue = rowItem.DataColumns[2] as double?;
            var unit = rowItem.DataColumns[3].ToString();

            // The column Tag picks which slot e.Value replaces; an edit in any other column, such
            // as the name, leaves all slots as read.
            if (e.Cell.Column.Tag.ToString().Equals("MinValue"))
            {
                minValue = e.Value as double?;
            }
            else if (e.Cell.Column.Tag.ToString().Equals("MaxValue"))
            {
                maxValue = e.Value as double?;
            }
            else if (e.Cell.Column.Tag.ToString().Equals("PropUnit"))
            {
                unit = e.Value.ToString();
            }

            // For example, minimum 5 and maximum 3 shows the message and sets e.Result to false;
            // minimum 3 and maximum 5, or either one empty, leaves e.Result untouched.
            if (minValue != null && maxValue != null)
            {
                if (minValue> maxValue)
                {
                    MessageBox.Show(
                        VALVARIABasicScreensResource.Msg_MinValueGreaterThanMaxValue,
                        VALVARIAShellResource.Shell_ProductName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    e.Result = false;
                    return;
                }
            }
        }

        public event EventHandler ConditionChanged;

        /// <summary>
        /// The new view model is hooked and rebuilt, and the old one is unhooked so it stops
        /// raising ConditionChanged here; view models of another type are ignored.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                VALVARIAAssayFilterConditionViewModel vm = newValue as VALVARIAAssayFilterConditionViewModel;
                if (vm != null)
                {
                    vm.RawData.PropertyChanged += RawData_PropertyChanged;
                    vm.BuildData();
                }
            }
            if (oldValue != null)
            {
                VALVARIAAssayFilterConditionViewModel vm = oldValue as VALVARIAAssayFilterConditionViewModel;
                if (vm != null)
                {
                    vm.RawData.PropertyChanged -= RawData_PropertyChanged;
                }
            }
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names that give a negative data index are ignored, so only data column
            // changes raise ConditionChanged.
            var dataIndex = e.PropertyName.GetDataIndexFromString();
            if (dataIndex < 0)
            {
                return;
            }
           
            if (ConditionChanged != null)
            {
                ConditionChanged(this, EventArgs.Empty);
            }
        }

        public void ClearConditions()
        {
            // Rebuilding the filter condition view model's table empties its minimum and maximum
            // cells; without such a view model there is nothing to clear.
            VALVARIAAssayFilterConditionViewModel vm = ViewModel as VALVARIAAssayFilterConditionViewModel;
            if (vm == null)
            {
                return;
            }
            vm.BuildData();
        }

        private void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {

                // Deletion runs three passes: selected cells, every row of selected columns, then
                // selected rows. Unit and property columns are recognized by their localized
                // header text and kept.
                foreach (DataCellInfo cell in MainGrid.SelectedCells)
                {
                    if(!cell.Column.Header.ToString().Equals(VALVARIABasicScreensResource.ColumnHeaderUnit)
                        && !cell.Column.Header.ToString().Equals(VALVARIABasicScreensResource.TextPropertyColumn) && cell.Data != null)
                    {
                        cell.Data.Value = null;
                    }
                }

                foreach (BelneLia.TorroRex.GridControls.DataColumn column in MainGrid.SelectedColumns)
                {
                if (!column.Header.ToString().Equals(VALVARIABasicScreensResource.ColumnHeaderUnit) 
                    && !column.Header.ToString().Equals(VALVARIABasicScreensResource.TextPropertyColumn))
                    {
                        foreach (DataRow row in MainGrid.DataSource.Rows)
                        {
                            if(row[column] != null)
                            {
                                row[column].Value = null;
                            }
                        }
                    }
                }
                // For a selected row only slots 1 and 2, the minimum and maximum, are cleared, so
                // the name and unit stay.
                foreach (DataRow row in MainGrid.SelectedRows)
                {
                row[1].Value = null;
                row[2].Value = null;                
                }
        }

        private void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }

}
