/*
 * Serializes a named entry whose values are strings into a text-like byte format. ToArray writes
 * '/Name ', then each string in parentheses as UTF-16 big-endian bytes behind a FE FF byte-order
 * mark, with backslash escaping. When there are two or more strings the group is wrapped in square
 * brackets, and the output always ends with a single newline.
 */
using System.Linq;
using System.Text;

namespace MELVOLIN.Common.Photoshop.Undocumented
{
    /// <summary>
    /// 耳AB
    /// 不明な構造のためUndocumentedに格納
    /// </summary>
    public class EngineText : IEngineValue
    {
        #region Field
        static readonly byte[] _bos = Encoding.ASCII.GetBytes("["); //Begin of section
        static readonly byte[] _eos = Encoding.ASCII.GetBytes("]");//End of section
        static readonly byte[] _bot = Encoding.ASCII.GetBytes("(");//Begin of text
        static readonly byte[] _eot = Encoding.ASCII.GetBytes(")");//End of text
        #endregion


        #region Property
        public string Name { get; set; }
        public string[] Value { get; set; }
        #endregion

        #region Const
        /// <summary>
        /// params lets a caller pass zero, one or many strings; with zero, ToArray writes only
        /// '/Name ' and the newline.
        /// </summary>
        public EngineText(string name, params string[] value)
        {
            this.Name = name;
            this.Value = value;
        }
        #endregion
        /// <summary>
        /// 連想配列が保持するデータをbyte配列化します
        /// </summary>
        /// <returns></returns>
        public byte[] ToArray()
        {
            using (var ms = new System.IO.MemoryStream())
            {

                var bw = new System.IO.BinaryWriter(ms);
                bw.Write((byte)'/');
                bw.Write(Encoding.ASCII.GetBytes(this.Name));
                bw.Write((byte)' ');
                // Brackets appear only for two or more strings, so a single value is written bare
                // after the name, and several values follow one another with no separator.
                if (this.Value.Length > 1)
                {
                    //開始文字
                    bw.Write(_bos);
                    bw.Write((byte)0x0A);
                }
                //内部要素格納
                foreach (var item in this.Value)
                {
                    //(を出力
                    bw.Write(_bot);
                    //unicode指示のByte出力
                    bw.Write(new byte[] { 0xFE, 0xFF });
                    //文字列出力
                    // A byte that reads as '(', ')' or '\' is escaped with a backslash.
                    foreach (var b in System.Text.Encoding.BigEndianUnicode.GetBytes(item))
                    {
                        // Escaping works per byte, not per character, so any UTF-16 unit whose
                        // high or low byte matches is escaped too: 'A' (00 41) passes unchanged,
                        // while U+2800 becomes 5C 28 00.
                        if (b == (byte)'(' || b == (byte)')' || b == (byte)'\\')
                            bw.Write((byte)'\\');
                        bw.Write(b);
                    }
                    //)を出力
                    bw.Write(_eot);
                }
                if (this.Value.Length > 1)
                {
                    //終了文字
                    bw.Write(_eos);
                }
                bw.Write((byte)0x0A);
                return ms.ToArray();
            }
        }
    }
}
