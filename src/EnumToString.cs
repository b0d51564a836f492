/*
 * Turns a collection of assay template enum values into display labels for WPF data binding, and
 * turns a chosen label back into an enum value. EnumToString.Convert builds a new list of labels
 * in collection order, gives a few members custom labels and uses the member name for the rest;
 * its ConvertBack returns the value unchanged. StringToEnum.Convert passes a label through with
 * one spelling corrected, and its ConvertBack matches the label against a fixed set and returns
 * the matching member, or the input itself when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Collections.ObjectModel;
using BelneLia.TorroRex.UI.Infrastructure;
namespace BelneLia.TorroRex.ExternalAssaySupport
{
    /// <summary>
    /// Enum to string converter
    /// </summary>
    public class EnumToString : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// converts enum to string
        /// </summary>
        /// <param name="value">Enum collection</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be an ObservableCollection of VALVARIAAssayTemplate; any other type
            // throws InvalidCastException, and null throws NullReferenceException in the loop.
            ObservableCollection<VALVARIAAssayTemplate> _TemplateCollection = (ObservableCollection<VALVARIAAssayTemplate>)value;
            // A new list is built on every call, so later changes to the source collection reach
            // the target only when the binding calls Convert again.
            System.Collections.Generic.List<string> _StringCollection = new System.Collections.Generic.List<string>();
            
            // Each enum value adds exactly one label, so index n of the result belongs to index n
            // of the collection, and duplicate values give duplicate labels.
            foreach (VALVARIAAssayTemplate _EnumValue in _TemplateCollection)
            {
                if (_EnumValue == VALVARIAAssayTemplate.ExxonMobil)
                {
                    _StringCollection.Add("Exxon Mobil");
                }
                else if (_EnumValue == VALVARIAAssayTemplate.TOTAL)
                {
                    _StringCollection.Add("US DOE");
                }
                else if (_EnumValue == VALVARIAAssayTemplate.BelneLia)
                {
                    _StringCollection.Add("BelneLia");
                }
                else
                {
                    // Members without a custom label fall back to their enum name, so those labels
                    // match the member names that StringToEnum.ConvertBack looks for.
                    _StringCollection.Add(_EnumValue.ToString());
                }
            }
            return _StringCollection;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A target-to-source update gets back whatever the target holds, such as the list of
            // strings, with no conversion to enum values.
            return value;
        }
    }

    public class StringToEnum : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // Corrects the "Belnelia" spelling to "BelneLia". A null value throws here.
            if (value.ToString() == "Belnelia")
            {
                return "BelneLia";
            }
            else
            {
                return value.ToString();
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            // Matching is exact and case-sensitive, and both spellings lead to the same member.
            // Any other text falls to the default branch, which hands back the original object
            // rather than an enum, and a null value throws before the switch.
            switch (value.ToString())
            {
                case "Exxon Mobil":
                    return VALVARIAAssayTemplate.ExxonMobil;
                case "BelneLia":
                case "Belnelia":
                    return VALVARIAAssayTemplate.BelneLia;
                case "Statoil":
                    return VALVARIAAssayTemplate.Statoil;
                case "Equinor":
                    return VALVARIAAssayTemplate.Equinor;
                case "Total":
                    return VALVARIAAssayTemplate.Total;
                case "BP":
                    return VALVARIAAssayTemplate.BP;
                case "Chevron":
                    return VALVARIAAssayTemplate.Chevron;
                case "US DOE":
                    return VALVARIAAssayTemplate.TOTAL;
                default:
                    return value;
            }
        }
    }
}
