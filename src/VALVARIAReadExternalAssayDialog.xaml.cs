/*
 * Code-behind for the window in which the user picks an assay format, adds files and confirms
 * import. The list box selection is copied into the view model's selected collection, which drives
 * command state. A wrapper command enforces single selection when the options restrict it, closes
 * the dialog with a true result and then runs the view model's import. Changing the format clears
 * the added files after confirmation, and the file picker follows the current format and options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Microsoft.Practices.Composite.Presentation.Commands;

using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
	/// <summary>
	/// Interaction logic for VALVARIAReadExternalAssayDialog.xaml
	/// </summary>
	public partial class VALVARIAReadExternalAssayDialog : Window
	{
		/// <summary>
		/// Combo box index last accepted by the user, starting at 0. It lets a reverted or
		/// unchanged selection be ignored.
		/// </summary>
		private int prevSelectedIdx;
		public VALVARIAReadExternalAssayDialog()
		{
			InitializeComponent();
			prevSelectedIdx = 0;
			Loaded += VALVARIAReadExternalAssayDialog_Loaded;
		}

		void VALVARIAReadExternalAssayDialog_Loaded(object sender, RoutedEventArgs e)
		{
			this.Focus();
		}

		/// <summary>
		/// The wrapper command is created only here, so a window built with the parameterless
		/// constructor has no ImportAssayWrapperCommand.
		/// </summary>
		public VALVARIAReadExternalAssayDialog(VALVARIAReadExternalAssayViewModel vm)
			: this()
		{
			ViewModel = vm;
			DataContext = ViewModel;
            ImportAssayWrapperCommand = new DelegateCommand<object>(ExecuteImportAssayWrapperCommand, CanExecuteImportAssayWrapperCommand);
		}


        /// <summary>
        /// When only one assay may be imported and DoBelneliaSingleAssaySelection returns false,
        /// the dialog stays open and nothing is imported.
        /// </summary>
        public void ExecuteImportAssayWrapperCommand(object parameter)
        {
            if (ViewModel != null)
            {
                if (ViewModel.NewAssaysOptions != null && ViewModel.NewAssaysOptions.IsMultiAssaysRestricted)
                {
                    if (!ViewModel.DoBelneliaSingleAssaySelection())
                        return;
                }

                // Setting DialogResult is valid only for a window shown with ShowDialog, and the
                // window closes with that result. ExecuteImportExternalAssay then reads
                // ImportAssays from this view model.
                DialogResult = true;
                ViewModel.ImportAssayCommand.Execute(parameter);
            }
        }

        /// <summary>
        /// Availability mirrors the view model's import command and is refreshed by
        /// UpdateCommandsStatus.
        /// </summary>
        public bool CanExecuteImportAssayWrapperCommand(object parameter)
        {
            return ViewModel != null && ViewModel.ImportAssayCommand.CanExecute(parameter);
        }

        public  ICommand ImportAssayWrapperCommand { get; set; }
        
        private VALVARIAReadExternalAssayViewModel _ViewModel;
		public VALVARIAReadExternalAssayViewModel ViewModel
		{
			get
			{
				return _ViewModel;
			}
			set
			{
				_ViewModel = value;
			}
		}

		private void btn_Cancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void btn_Add_Click(object sender, RoutedEventArgs e)
		{
			if (ViewModel == null)
			{
				return;
			}

			var ofd = new OpenFileDialog();

            // The file filter follows the chosen format: CSV for TEXTAFAM, native files or
            // spreadsheets for VALVARIA, spreadsheets for everything else.
            if (ViewModel != null && ViewModel.CurrentSelectedAssayTemplate == VALVARIAAssayTemplate.TEXTAFAM)
            {
                ofd.Filter = "CSV Files(*.CSV; *.csv)|*.CSV;*.csv";
                ofd.DefaultExt = "csv";
            }
            else if (ViewModel != null && ViewModel.CurrentSelectedAssayTemplate == VALVARIAAssayTemplate.VALVARIA)
            {
                ofd.Filter = "Data File(*.VALVARIA; *.valvaria; *.xlsx; *.xls)|*.VALVARIA;*.valvaria;*.xlsx;*.xls";
                ofd.DefaultExt = "valvaria";
            }
            else
            {
                ofd.Filter = "Excel Files(*.xlsx; *.xls)|*.xlsx;*.xls";
                ofd.DefaultExt = "xlsx";
            }

			ofd.AddExtension = true;
            // With restricted options, both the list and the picker allow one item, and without
            // options both allow many.
            if (ViewModel.NewAssaysOptions != null)
            {
				ViewModel.SelectionMode = ViewModel.NewAssaysOptions.IsMultiAssaysRestricted ? SelectionMode.Single : SelectionMode.Extended;
                ofd.Multiselect = !ViewModel.NewAssaysOptions.IsMultiAssaysRestricted;
            }
            else
            {
                ViewModel.SelectionMode = SelectionMode.Extended;
			    ofd.Multiselect = true;
            }
			var result = ofd.ShowDialog();
			// ShowDialog returns a nullable bool, and only true goes on.
			if (result.Value)
			{
                List<AssayFile> assayfiles = new List<AssayFile>();
				foreach (string fn in ofd.FileNames)
				{
					if (System.IO.File.Exists(fn))
					{
						AssayFile af = AssayFile.CreateAssayFile(fn);
                        // A file whose Name already appears in the collection is skipped, so
                        // adding it twice has no effect and it is not reselected.
                        if (ViewModel.CurrentAssayCollection.Count(a => a.Name == af.Name) == 0)
                        {
                            ViewModel.CurrentAssayCollection.Add(af);
                            assayfiles.Add(af);
                        }
					}
				}
                // Only newly added files are selected. In single mode the first new one is chosen,
                // or null when none were added, which clears the selection.
                if (ViewModel.SelectionMode == SelectionMode.Single)
                    lb_Assays.SelectedItem = assayfiles.FirstOrDefault();
                else 
                    assayfiles.ForEach(a=> lb_Assays.SelectedItems.Add(a));

                // Focus passes through the list before landing on the import button.
                lb_Assays.Focus();
                btn_Import.Focus();
			}

		}

		/// <summary>
		/// The view model's selected collection is rebuilt from scratch on every change, so it
		/// always matches the list box.
		/// </summary>
		private void lb_Assays_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var selectedItems = lb_Assays.SelectedItems;

			if (ViewModel != null)
			{
				ViewModel.CurrentSelectedAssayCollection.Clear();
				if (selectedItems != null && selectedItems.Count > 0)
				{
					for (var index = 0; index < selectedItems.Count; index++)
					{
						ViewModel.CurrentSelectedAssayCollection.Add(selectedItems[index] as AssayFile);
					}
					btn_Remove.IsEnabled = true;
					btn_Remove.Background = Brushes.White;
				}
				else
				{
					btn_Remove.IsEnabled = false;
					btn_Remove.Background = Brushes.LightGray;
				}

				UpdateCommandsStatus();
			}

		}

		/// <summary>
		/// The fallback DelegateCommand stands in when the wrapper property is null or of another
		/// type, so raising the event never dereferences null.
		/// </summary>
		private void UpdateCommandsStatus()
		{
			if (ViewModel == null)
			{
				return;
			}

			ViewModel.UpdateCommandStatus();
            (ImportAssayWrapperCommand as DelegateCommand<object> ?? new DelegateCommand<object>(o => { })).RaiseCanExecuteChanged();

		}

		/// <summary>
		/// Removing an item from the bound collection also drops it from SelectedItems. Going from
		/// the last index down keeps the lower indices valid while the list shrinks.
		/// </summary>
		private void btn_Remove_Click(object sender, RoutedEventArgs e)
		{
			var selectedItems = lb_Assays.SelectedItems;

			if (ViewModel != null && selectedItems != null && selectedItems.Count > 0)
			{
				for (var index = selectedItems.Count - 1; index >= 0; index--)
				{
					ViewModel.CurrentAssayCollection.Remove(selectedItems[index] as AssayFile);
				}
			}

		}

		private void btn_Import_Click(object sender, RoutedEventArgs e)
		{
		}


		/// <summary>
		/// Setting SelectedIndex back on cancel raises this handler again. That index equals
		/// prevSelectedIdx, so the early return stops it. For example, prev is 0, the user picks 1
		/// and cancels, the index is set to 0, the handler returns, and no clear happens.
		/// </summary>
		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (assayComboBox.SelectedIndex == prevSelectedIdx)
				return;

			// With an empty list the new format is accepted without asking.
			if (lb_Assays.Items.Count > 0)
			{
				if (MessageBox.Show("Changing assay format type will clear the already selected assays. Do you want to continue?", VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
				{
					ViewModel.CurrentAssayCollection.Clear();
				}
				else
				{
					assayComboBox.SelectedIndex = prevSelectedIdx;
					return;
				}
			}
			prevSelectedIdx = assayComboBox.SelectedIndex;

		}
	}

}
