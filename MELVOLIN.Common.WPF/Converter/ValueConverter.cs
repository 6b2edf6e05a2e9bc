using System;
using System.Globalization;
using System.Windows.Data;

namespace MELVOLIN.Common.Converter
{
    /// <summary>
    /// Typed base for converters. It casts the bound value and routes any exception from the cast
    /// or from the subclass to an overridable fallback, which gives default(TOut) or default(TIn)
    /// unless overridden.
    /// </summary>
    public abstract class ValueConverter<TIn, TOut> : IValueConverter
    {
        #region Methods

        #region Abstract and Public Methods

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return Convert((TIn)value, targetType, parameter, culture);
            }
            catch (Exception)
            {
                // Reached for failures in the cast and in the subclass Convert alike; a value that
                // is no TIn reaches the fallback as default(TIn).
                return GetConverterFallback(value is TIn ? (TIn)value : default(TIn));
            }
        }
        
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return ConvertBack((TOut) value, targetType, parameter, culture);
            }
            catch (Exception)
            {
                // Reached for failures in the cast and in the subclass ConvertBack alike; a value that
                // is no TOut reaches the fallback as default(TOut).
                return GetConverterBackFallback(value is TOut ? (TOut)value : default(TOut));
            }
        }

        #endregion

        #region Methods

        protected abstract TOut Convert(TIn value, Type targetType, object parameter, CultureInfo culture);

        protected abstract TIn ConvertBack(TOut value, Type targetType, object parameter, CultureInfo culture);

        #endregion

        #region Methods

        /// <summary>
        /// Allows the converter to return a default value if the Convert method fails
        /// </summary>
        /// <param name="value">The failed to convert value</param>
        /// <returns>A <typeparamref name="TOut"/></returns>
        protected virtual TOut GetConverterFallback(TIn value)
        {
            return default(TOut);
        }

        /// <summary>
        /// Allows the converter to return a default value if the ConvertBack method fails
        /// </summary>
        /// <param name="value">The failed to convert value</param>
        /// <returns>A <typeparamref name="TIn"/></returns>
        protected virtual TIn GetConverterBackFallback(TOut value)
        {
            return default(TIn);
        }

        #endregion

        #endregion
    }
}
