/*
 * Base for typed image resources. A subclass lists the resource IDs it accepts with
 * ImageResourceData attributes, and the base constructor rejects any block whose ID is not among
 * them before the subclass constructor body runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using MELVOLIN.Common.Photoshop.DataType;

namespace MELVOLIN.Common.Photoshop.ImageResource
{
    public abstract class ImageResource
    {
        #region Fields
        private ImageResourceBlock _resourceBlock;
        #endregion

        #region Properties
        protected ImageResourceBlock ResourceBlock
        {
            get { return _resourceBlock; }
            set { _resourceBlock = value; }
        }
        #endregion

        #region Constructor
        public ImageResource(ImageResourceBlock block)
        {
            ResourceBlock = block;

            if (!IsValidResource(block))
            {
                throw new ArgumentException("Invalidate resource block type.");
            }
        }
        #endregion

        #region Private Methods
        protected bool IsValidResource(ImageResourceBlock block)
        {
            // Matches the block's ID against every ImageResourceData attribute on the runtime
            // type; a class with no such attribute accepts no block.
            return (GetInfoAttributes().Count(n => n.ResourceID == block.ID) > 0);
        }

        protected IEnumerable<ImageResourceData> GetInfoAttributes()
        {
            return Attribute.GetCustomAttributes(this.GetType(), typeof(ImageResourceData)).OfType<ImageResourceData>();
        }
        #endregion
    }

    /// <summary>
    /// AllowMultiple lets one class accept several IDs. Because Inherited is false, a class derived
    /// from a resource class must repeat the attributes itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed class ImageResourceData : System.Attribute
    {
        #region Properties
        public ResourceID ResourceID
        {
            get;
            set;
        }
        #endregion

        #region Constructor
        public ImageResourceData(ResourceID resourceID) { ResourceID = resourceID; }
        #endregion
    }
}
