// Stand-in for the host's editor control (VALVARIA.UI.Infrastructure): a WPF control with a grid
// that shows its view model's Table, and the grid resources the host's editors offer.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// An editor over a view model: its grid shows the view model's Table.
    /// </summary>
    public class VALVARIACompositeEditorControl : UserControl
    {
        /// <summary>
        /// The view model edited.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(VALVARIACompositeEditorControl),
            new PropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// Initializes a new instance of the VALVARIACompositeEditorControl class.
        /// </summary>
        public VALVARIACompositeEditorControl()
        {
            Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("/VALVARIA.UI.Infrastructure;component/UI/GridControlResources.xaml", UriKind.Relative)
            });
            MainGrid = new DataGridControl();
            MainGrid.SetBinding(DataGridControl.DataSourceProperty, new Binding("Table"));
            Content = MainGrid;
        }

        /// <summary>
        /// Gets the grid.
        /// </summary>
        public DataGridControl MainGrid { get; }

        /// <summary>
        /// Gets or sets the view model edited.
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Called when the view model is replaced.
        /// </summary>
        /// <param name="oldValue">The view model before.</param>
        /// <param name="newValue">The view model now.</param>
        public virtual void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (VALVARIACompositeEditorControl)d;
            control.MainGrid.DataContext = e.NewValue;
            control.OnViewModelChanged((IValvariaViewModel)e.OldValue, (IValvariaViewModel)e.NewValue);
        }
    }
}
