/*
 * Runs external assay import either through a modal dialog or silently from a file path, building
 * a fresh read-assay view model on each call. The dialog path takes the IDs the view model
 * imported, checks them against the current case and recuts property tables. The silent path
 * copies the view model's IDs as they are. Assay names can also be read from a file without
 * importing.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.DataType;
using Microsoft.Practices.Composite.Events;
using Unity;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
	public class VALVARIAImportExternalAssay : IValvariaImportExternalAssay
	{
		private IUnityContainer _container;
		private IEventAggregator _eventAggregator;

		public VALVARIAImportExternalAssay(IUnityContainer container, IEventAggregator eventAggregator)
		{
			_container = container;
			_eventAggregator = eventAggregator;
		}

		/// <summary>
		/// Returns false when the dialog is cancelled, nothing was imported or the current case has
		/// no assays. Otherwise it returns true, even when an error was shown to the user.
		/// </summary>
		public bool ExecuteImportExternalAssay(ref List<Guid> assayIDLst, VALVARIANewAssaysOptions newAssayOption)
		{
			VALVARIAReadExternalAssayViewModel vm = new VALVARIAReadExternalAssayViewModel(_container, _eventAggregator, newAssayOption);
			// The options are passed to the constructor and then also assigned to
			// NewAssaysOptions, but only when they are not null.
			if (newAssayOption != null)
				vm.NewAssaysOptions = newAssayOption;

			VALVARIAReadExternalAssayDialog dlg = new VALVARIAReadExternalAssayDialog(vm) { Owner = Application.Current.MainWindow };

			var dr = dlg.ShowDialog();

			// ShowDialog yields null or false on cancel, and only an explicit true goes on.
			if (!dr.HasValue || !dr.Value) return false;

			if (vm.ImportAssays.Count == 0) return false;

			// The previous cursor is kept so that the finally block restores it on every exit from
			// the try, including the early return.
			var cur = Mouse.OverrideCursor;
			Mouse.OverrideCursor = Cursors.Wait;

			try
			{

				IValvariaCase acase = _container.Resolve<IValvariaDocument>().GetCurrentCase();

				if (acase.Assays.Count() == 0) return false;
				foreach (var guid in vm.ImportAssays)
				{
					IValvariaAssay a = acase.Assays.First(a0 => a0.uuid == guid);

					// An assay marked DoNotOverWrite is left out of the caller's list.
					if (a != null && a.OverWriteType != VALVARIAAssayOverWriteType.DoNotOverWrite)
					{
						// The property table is recut only if the assay has pure component
						// properties or at least one cut.
						if (a.PureRefsysCompProps.Count != 0 || (a.RefSYSPropertyTable.Cuts != null && a.RefSYSPropertyTable.Cuts.Length > 0))
						{
							a.ReCutRefSYSPropertyTable();
						}

						assayIDLst.Add(guid);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are shown to the user instead of being thrown, and IDs added before the
				// failure stay in the list.
				MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName);
			}
			finally
			{
				Mouse.OverrideCursor = cur;
			}

			return true;
		}

		/// <summary>
		/// No dialog is shown. A missing file returns at once and leaves the list untouched.
		/// </summary>
		public void ExecuteImportExternalAssaySilence(VALVARIAAssayTemplate importtype, string fullpath, List<string> assayname,List<Guid> assayIDLst)
		{
			if (!System.IO.File.Exists(fullpath))
				return;

			VALVARIAReadExternalAssayViewModel vm = new VALVARIAReadExternalAssayViewModel(_container, _eventAggregator, null);

			AssayFile af = AssayFile.CreateAssayFile(fullpath);
			vm.CurrentAssayCollection.Add(af);
			vm.CurrentSelectedAssayCollection.Add(af);
			vm.CurrentSelectedAssayTemplate = importtype;
			// The name list is passed as the import command's parameter, and the single file is
			// both in the collection and selected.
			vm.ImportAssayCommand.Execute(assayname);

			assayIDLst.AddRange(vm.ImportAssays);
		}

		public List<string> GetAssayNameFromFile(VALVARIAAssayTemplate importtype, string fullpath)
		{
			List<string> assaynames = new List<string>();

			// A missing file gives an empty list, never null.
			if (!System.IO.File.Exists(fullpath))
				return assaynames;

			// Only the VALVARIA template yields names; every other template returns an empty list.
			if (VALVARIAAssayTemplate.VALVARIA == importtype)
			{
				VALVARIAReadExternalAssayViewModel vm = new VALVARIAReadExternalAssayViewModel(_container, _eventAggregator, null);
				assaynames = vm.GetAssayNames(fullpath);
			}
			return assaynames;
		}

	}
}
