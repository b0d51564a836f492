/*
 * Grid column bound by key that holds a nullable IsChecked flag as a WPF dependency property,
 * defaulting to false, and raises the column's own property-changed notification whenever the flag
 * changes.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using System.Windows;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class CheckBoxColumn : BindingDataColumn
    {
        public CheckBoxColumn(string bindingkey) : base(bindingkey)
        {
        }

        public bool? IsChecked
        {
            get
            {
                return (bool?)GetValue(IsCheckedProperty);
            }
            set
            {
                this.SetValue(CheckBoxColumn.IsCheckedProperty, value);
            }
        }

        /// <summary>
        /// The metadata callback fires on every value change, including changes made by bindings or
        /// styles rather than through the wrapper.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(CheckBoxColumn),
            new UIPropertyMetadata(false, OnIsCheckPropertyChanged));

        /// <summary>
        /// Forwards the change through the base OnPropertyChanged so that listeners to the column's
        /// notification also see it.
        /// </summary>
        private static void OnIsCheckPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as CheckBoxColumn).OnPropertyChanged("IsChecked");
        }

    }
}
