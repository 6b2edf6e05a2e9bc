/*
 * Gives a collection's default view, grouped by the property named in the parameter when one is
 * given; converting back returns the view's source collection.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace MELVOLIN.Common.Converter
{
    public class GroupCollectionViewConverter : ValueConverter<IEnumerable, ICollectionView>
    {
        protected override ICollectionView Convert(IEnumerable value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // The default view is shared by every binding to the same collection, so a group
            // description added here shows in all of them.
            var converted = CollectionViewSource.GetDefaultView(value);

            // Without a parameter, the view is returned with whatever grouping it already has.
            if (parameter == null)
            {
                return converted;
            }
            
            // The parameter names the property to group by; the view is grouped by it once, however
            // often it is converted.
            if (!converted.GroupDescriptions.OfType<PropertyGroupDescription>().Any(g => g.PropertyName == parameter.ToString()))
                converted.GroupDescriptions.Add(new PropertyGroupDescription(parameter.ToString()));

            return converted;
        }

        protected override IEnumerable ConvertBack(ICollectionView value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : value.SourceCollection;
        }
    }
}
