/*
 * Supports MEFEnvironment's catalog queries. Exports are ranked by their ImportOrder metadata, and
 * for each part of a catalog that gives a T export, its type is paired with a typed metadata view.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.Collections.Generic;

namespace MELVOLIN.Common.Framework
{
    public static partial class MEFEnvironment
    {
        /// <summary>
        /// The export's ImportOrder metadata; exports without it come last.
        /// </summary>
        static int OrderOfExport(Tuple<ComposablePartDefinition, ExportDefinition> export)
        {
            object order;
            // Only a boxed int counts; an order stored as any other numeric type, such as long, is
            // ignored, and that export sorts last.
            if (export.Item2.Metadata.TryGetValue(ImportOrder, out order) && order is int)
            {
                return (int)order;
            }

            return int.MaxValue;
        }

        static IEnumerable<Tuple<Type, TMetadata>> PartsForType<T, TMetadata>(this ComposablePartCatalog catalog)
        {
            // Parts for which TryPart gives null are dropped. The query is deferred, so it runs
            // again each time the result is enumerated.
            return catalog.Parts
                          .Select(_ => _.TryPart<T>())
                          .Where(_ => _ != null)
                          .Select(_ => Tuple.Create(_.Item1, AttributedModelServices.GetMetadataView<TMetadata>(_.Item2)));
        }
    }
}
