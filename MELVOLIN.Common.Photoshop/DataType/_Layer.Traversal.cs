/*
 * Gives _Layer a lazy pre-order walk over its descendants, returned as _ILayer. YieldAllLayers
 * hands each child to YieldLayers, which yields that layer and then recurses into its ChildLayers,
 * so the calling layer itself is never included.
 */
using System;
using System.Collections.Generic;
using MELVOLIN.Common.Photoshop.DataType;

namespace MELVOLIN.Common.Photoshop.DataType
{
	 partial class _Layer : IComparable<_Layer>, _ILayer, IDisposable
    {
        public IEnumerable<_ILayer> YieldAllLayers()
        {
            if (this.ChildLayers.Count > 0)
            {
                foreach (var item in this.ChildLayers)
                {
                    foreach (var descendant in this.YieldLayers(item))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        IEnumerable<_Layer> YieldLayers(_Layer layer)
        {
            yield return layer;
            foreach (var item in layer.ChildLayers)
            {
                foreach (var descendant in this.YieldLayers(item))
                {
                    yield return descendant;
                }
            }
        }
    }
}
