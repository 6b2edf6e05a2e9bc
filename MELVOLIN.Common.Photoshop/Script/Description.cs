/*
 * Holds what a script reports about the selected layers and reads it from JSON with
 * DataContractJsonSerializer, which matches each DataMember property by its name. Parse is the
 * only method, and it turns every failure into null.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace MELVOLIN.Common.Photoshop.Script
{
    /// <summary>
    /// The description of the selected layers that the Description script returns as its result.
    /// </summary>
    [DataContract]
    public class Description
    {
        [DataMember]
        public int SelectedLayerCount { get; set; }

        [DataMember]
        public double X { get; set; }

        [DataMember]
        public double Y { get; set; }

        [DataMember]
        public double Width { get; set; }

        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public string FontName { get; set; }

        [DataMember]
        public string FontSize { get; set; }

        [DataMember]
        public string LineHeight { get; set; }

        [DataMember]
        public string FontColor { get; set; }

        [DataMember]
        public string Effect { get; set; }

        /// <summary>
        /// Reads the JSON text; text that is no description gives null.
        /// </summary>
        public static Description Parse(string jsonText)
        {
            // A null jsonText also ends in the catch, because GetBytes throws on null. Members
            // missing from the JSON keep their defaults, 0 or null.
            try
            {
                var jsonSerializer = new DataContractJsonSerializer(typeof(Description));
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonText)))
                {
                    // The as cast gives null when the JSON root is the literal null.
                    return jsonSerializer.ReadObject(stream) as Description;
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
