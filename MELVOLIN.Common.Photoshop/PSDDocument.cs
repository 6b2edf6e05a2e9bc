/*
 * Flattens the document's layer tree into one lazy pre-order sequence: each top-level layer in
 * Layers is yielded, followed by all of its descendants through the recursive YieldLayers, before
 * the next top-level layer.
 */
using System;
using System.Collections.Generic;
using MELVOLIN.Common.Photoshop.Additional;
using MELVOLIN.Common.Photoshop.DataType;
using MELVOLIN.Common.Photoshop.DataType.Util;

namespace MELVOLIN.Common.Photoshop
{
    public partial class PSDDocument : IDisposable,IPSDDocument
    {
        /// <summary>
        /// An empty Layers list yields nothing; Layers must be non-null when enumeration begins.
        /// </summary>
        public IEnumerable<Layer> YieldAllLayers()
        {
            if (this.Layers.Count > 0)
            {
                foreach(var item in this.Layers)
                {
                    foreach(var child in this.YieldLayers(item))
                    {
                        yield return child;
                    }
                }
            }
        }

        IEnumerable<Layer> YieldLayers(Layer layer)
        {
            yield return layer;
            foreach(var item in layer.ChildLayers)
            {
                foreach(var child in this.YieldLayers(item))
                {
                    yield return child;
                }
            }
        }
    }
}
