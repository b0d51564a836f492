/*
 * A grid control shows assay filter results: it hides record filtering, caps its own height to a
 * whole number of rows, and gives boolean columns a checkbox header template. The template is
 * reapplied whenever a non-null view model arrives and after each filter run. Rows are selected by
 * assay name only when the view model is the assay library basic type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls.Bindings;
using System.Windows.Media.Animation;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class VALVARIAAssayFilterResultGridControl : VALVARIACompositeEditorControl
    {
        #region Constructors
        public VALVARIAAssayFilterResultGridControl()
        {
            // Record filtering is turned off and the filter header hidden at construction.
            MainGrid.AllowRecordFiltering = false;
            MainGrid.FilterHeaderVisibility = Visibility.Hidden;
            Loaded += new RoutedEventHandler(VALVARIAAssayFilterResultGridControl_Loaded);
            SizeChanged += new SizeChangedEventHandler(VALVARIAAssayFilterResultGridControl_SizeChanged);
        }

        void VALVARIAAssayFilterResultGridControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double headerHeight = MainGrid.GetColumnHeaderHeight();
            double rowHeight = MainGrid.GetRowHeight();
            // Counts the whole rows that fit below the header. For example, height 300, header 30
            // and row 22 give 270 / 22 = 12.27, truncated to 12.
            int rowcount = (int)((e.NewSize.Height - headerHeight) / rowHeight);
            if (rowcount>=1){
                // With 12 rows this sets 30 + 12 * 22 = 294, so no partial row shows. When not
                // even one row fits, MaxHeight keeps its previous value.
                MainGrid.MaxHeight = headerHeight + rowHeight * (int)((e.NewSize.Height - headerHeight) / rowHeight);
            }
        }

        void VALVARIAAssayFilterResultGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            MainGrid.SyncColumnsFilterVisibility();
        }
        #endregion

        #region Methods
        
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A null new view model leaves the column templates as they are.
            if (newValue != null) {
                SetColumnsTemplate();
            }
        }

        public void SetColumnsTemplate()
        {
            var theViewModel = ViewModel as VALVARIAAssayFilterResultViewModel;
            if ((theViewModel != null) && (theViewModel.Table != null))
            {
                foreach (GridControls.DataColumn col in theViewModel.Table.Columns)
                {
                    // Only columns whose default type is boolean get the checkbox header. Other
                    // columns keep their current template.
                    if(col.DefaultDataType == GridControls.DataRow.BooleanType)
                    {
                        col.HeaderContentTemplate = FindResource("CheckBoxColumnHeaderTemplate") as DataTemplate;
                    }
                }
            }
        }

        public void SelectAssays(List<string> assaynames)
        {
            if(!(ViewModel is VALVARIAAssayLibraryBasicViewModel))
            {
                return;
            }
            var tb = MainGrid.DataSource as BindingDataTable;
            if (tb != null)
            {
               foreach(GridControls.DataRow row in tb.Rows)
                {
                    // Matches on the first cell's text. List.Contains compares strings exactly and
                    // is case-sensitive.
                    string name = row[0].ValueAsString;
                    if(assaynames.Contains(name))
                    {
                        MainGrid.SelectRow(row);
                    }
                }
            }
        }

        public void ApplyFilter()
        {
            (ViewModel as VALVARIAAssayFilterResultViewModel).ApplyFilter();
            // Reapplies the header templates to the view model's table columns once the filter has
            // run.
            SetColumnsTemplate();
        }
        #endregion
    }
}
