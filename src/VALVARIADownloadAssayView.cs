using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// The WPF view of the download screen: the source, region and country choices, the filter
    /// condition grid, the filter result grid, the download buttons and the download progress.
    /// </summary>
    public class VALVARIADownloadAssayView : UserControl
    {
        private VALVARIADownloadAssayViewModel _viewModel;
        private VALVARIAAssayFilterResultGridControl _resultGrid;
        private DownloadProgressControl _progressControl;

        /// <summary>
        /// Initializes a new instance of the VALVARIADownloadAssayView class over its view model,
        /// whose children it builds.
        /// </summary>
        /// <param name="viewModel">The download view model.</param>
        public VALVARIADownloadAssayView(VALVARIADownloadAssayViewModel viewModel)
        {
            _viewModel = viewModel;
            _viewModel.BuildData();
            DataContext = _viewModel;

            StackPanel choices = new StackPanel() { Orientation = Orientation.Horizontal };
            choices.Children.Add(CreateChoice("SourceNameList", "AssayFilterItem"));
            choices.Children.Add(CreateChoice("RegionList", "RegionFilterItem"));
            choices.Children.Add(CreateChoice("CountryNameList", "CountryFilterItem"));

            var conditionGrid = new VALVARIAAssayFilterConditionGridControl() { ViewModel = _viewModel.ConditionViewModel };
            conditionGrid.ConditionChanged += (sender, e) => _viewModel.ApplyConditions();

            _resultGrid = new VALVARIAAssayFilterResultGridControl() { ViewModel = _viewModel.ResultViewModel };
            // Each rebuilt table needs the check box header again.
            ((INotifyPropertyChanged)_viewModel.ResultViewModel).PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Table")
                    _resultGrid.SetColumnsTemplate();
            };

            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal };
            buttons.Children.Add(CreateDownloadButton("Download", false));
            buttons.Children.Add(CreateDownloadButton("Download to a new case", true));

            _progressControl = new DownloadProgressControl();
            _viewModel.DownloadProgressChanged += ViewModel_DownloadProgressChanged;

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(choices, Dock.Top);
            DockPanel.SetDock(conditionGrid, Dock.Top);
            DockPanel.SetDock(_progressControl, Dock.Bottom);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(choices);
            panel.Children.Add(conditionGrid);
            panel.Children.Add(_progressControl);
            panel.Children.Add(buttons);
            panel.Children.Add(_resultGrid);
            Content = panel;
        }

        private ComboBox CreateChoice(string listPath, string itemPath)
        {
            ComboBox comboBox = new ComboBox() { MinWidth = 150 };
            comboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(listPath));
            comboBox.SetBinding(ComboBox.SelectedItemProperty, new Binding(itemPath) { Mode = BindingMode.TwoWay });
            return comboBox;
        }

        /// <summary>
        /// The download runs on a worker thread, so the screen stays live and shows its progress.
        /// </summary>
        private Button CreateDownloadButton(string text, bool bulk)
        {
            Button button = new Button() { Content = text };
            button.Click += (sender, e) =>
            {
                button.IsEnabled = false;
                Task.Run(() => _viewModel.DownloadSelectedAssays(bulk))
                    .ContinueWith(t => button.IsEnabled = true, TaskScheduler.FromCurrentSynchronizationContext());
            };
            return button;
        }

        private void ViewModel_DownloadProgressChanged(object sender, VALVARIAAssayDownloadProgressEventArgs e)
        {
            string fileName = Path.GetFileName(e.FileName);
            // Decided on the progress as the event carries it: the download thread moves it on
            // before the screen's thread runs. The add queues its row on the control's dispatcher,
            // ahead of the updates queued here.
            if (e.Assay.DownLoadProgress == 0d)
                _progressControl.AddDownLoadInfo(e.Assay, fileName);
            else
                Dispatcher.BeginInvoke(new Action(() => _progressControl.UpdateDownLoadInfo(e.Assay, fileName)));
        }
    }
}
