using System;
using System.Windows;
using System.Windows.Data;

namespace JallaLin.Helpers
{
    /// <summary>
    /// Sets the visibility depending on if the AsyncCommand is being executed.
    /// </summary>
    public class IsExecutingConverter : IMultiValueConverter
    {
        /// <summary>
        /// Sets the visibility depending on if the AsyncCommand is being executed.
        /// </summary>
        /// <param name="values">Collection of all the AsyncCommands.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">Additonal parameter.</param>
        /// <param name="culture">Information of the culture.</param>
        /// <returns>Visibility Value that will be used inside the step.</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Each element is cast to bool. A non-bool value, such as an unresolved binding,
                // throws and is handled below as Collapsed, unless an earlier value was already
                // true.
                foreach (bool value in values)
                {
                    if (value)
                    {
                        return Visibility.Visible;
                    }
                }
                // Reached for an empty array or when every value is false.
                return Visibility.Collapsed;
            }
            catch (Exception)
            {
                // Also covers a null values array.
                return Visibility.Collapsed;
            }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Supports one-way bindings only.
            throw new NotImplementedException();
        }
    }
}
