using MELVOLIN.Common.Photoshop;

namespace MELVOLIN.Common.Photoshop.DataType
{
    /// <summary>
    /// Image resource block see introduction
    /// </summary>
    public class ImageResourceBlock
    {
        /// <summary>
        /// Initializes a new instance the ImageResourceBlock class
        /// </summary>
        /// <param name="id">Resource ID.</param>
        /// <param name="name">Name.</param>
        /// <param name="data">Actual of length is odd, a null byte is appended to the data, but the size is not adjusted.</param>
        public ImageResourceBlock(ResourceID id, string name, byte[] data)
        {
            ID = id;
            Name = name;
            Data = data;
        }

        /// <summary>
        /// Gets or sets the Resource ID.
        /// </summary>
        public ResourceID ID { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// <remarks>Actual of length is odd, a null byte is appended to the data, but the size is not adjusted.</remarks>.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Returns a string that represents the resource as displayed in intellisense.
        /// </summary>
        /// <returns>A string that represents the resource.</returns>
        public override string ToString()
        {
            // The name is left out, so resources that share an ID display alike.
            return this.ID.ToString();
        }
    }
}
