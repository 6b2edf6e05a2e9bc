using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace MELVOLIN.Common.Photoshop.Script
{
    /// <summary>
    /// ScriptResult.
    /// </summary>
    [DataContract]
    public class ScriptResult
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="success">The result of running script</param>
        /// <param name="result">The result value of running script</param>
        /// <param name="exception">The exception value when this script caused any error</param>
        public ScriptResult(bool success, string result, string exception)
        {
            // Used for failures raised on this side, before any script output exists.
            this.Success = success;
            this.Result = result;
            this.Exception = exception;
        }

        #region Public Properties

        /// <summary>
        /// The result of running script
        /// </summary>
        [DataMember]
        public bool Success { get; set; }

        /// <summary>
        /// The exception value when this script caused any error
        /// </summary>
        [DataMember]
        public string Exception { get; set; }

        /// <summary>
        /// The result value of running script
        /// </summary>
        [DataMember]
        public string Result { get; set; }

        #endregion

        #region Public Method

        /// <summary>
        /// Try Parse Json text
        /// </summary>
        /// <param name="jsonText">A json text</param>
        /// <returns>the ScriptResult object</returns>
        public static ScriptResult Parse(string jsonText)
        {
            // Expects JSON with the Success, Exception and Result members. Malformed text throws
            // from ReadObject.
            var jsonSerializer = new DataContractJsonSerializer(typeof(ScriptResult));

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonText)))
            {
                var result = jsonSerializer.ReadObject(stream) as ScriptResult;

                return result;
            }
        }

        #endregion
    }
}
