/*
 * Builds a named, nested section of a text-like byte format and serializes it recursively. A node
 * holds a name and a mutable list of IEngineValue children, which may be other nodes or texts.
 * ToArray writes an optional "/Name" line, then "<<", then each child's own bytes in list order,
 * then ">>", each marker followed by a newline. The indexer finds children by name, and the list
 * can be replaced or appended to at any point before serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MELVOLIN.Common.Photoshop.Undocumented
{
    /// <summary>
    /// 耳AB
    /// 不明な構造のためUndocumentedに格納
    /// </summary>
    public class EngineNode:IEngineValue
    {
        #region Field
        /// <summary>
        /// ASCII bytes of the two-character markers that open and close a serialized section.
        /// </summary>
        static readonly byte[] _bos = Encoding.ASCII.GetBytes("<<"); //Begin of section
        static readonly byte[] _eos = Encoding.ASCII.GetBytes(">>");//End of section
        #endregion
        #region Const
        /// <summary>
        /// Blank node initializer
        /// </summary>
        public EngineNode() : this(String.Empty) { }
        public EngineNode(IEngineValue value) : this(String.Empty, value) { }
        /// <summary>
        /// EngineText以外が想定される場合にはリスト化
        /// </summary>
        /// <param name="value"></param>
        public EngineNode(params IEngineValue[] value) : this(String.Empty, value) { }
        /// <summary>
        /// 空値
        /// </summary>
        /// <param name="name"></param>
        public EngineNode(string name)
        {
            this.Name = name;
            this.Value = new List<IEngineValue>();
        }

        /// <summary>
        /// The chained constructor has already created the empty list, so the value is appended to
        /// it.
        /// </summary>
        public EngineNode(string name, IEngineValue value) : this(name)
        {
            this.Name = name;
            this.Value.Add(value);
        }

        public EngineNode(string name, params IEngineValue[] value) : this(name)
        {
            this.Name = name;
            this.Value.AddRange(value.ToList()); 
        }
        /// <summary>
        /// Adopts the caller's list itself rather than copying it, so later Add calls change that
        /// list and the caller's own changes show up in ToArray; a null list makes ToArray return
        /// no bytes.
        /// </summary>
        public EngineNode(string name, List<IEngineValue> values) : this(name)
        {
            this.Name = name;
            this.Value = values;
        }

        #endregion
        #region Proerty
        public string Name { get; set; }
        public List<IEngineValue> Value { get; set; }
        /// <summary>
        /// A linear search returns the first child whose Name matches, or null when none does; with
        /// duplicate names only the first is reachable.
        /// </summary>
        public IEngineValue this[string key] => this.Value.FirstOrDefault(_ => _.Name == key);
        #endregion
        /// <summary>
        /// 指定されたEngineValue値を登録します
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(IEngineValue value)
        {
            // Replaces the list with a new one-element list, so any list previously passed in or
            // shared is left unchanged.
            this.Value = new List<IEngineValue>();
            this.Value.Add(value);
        }
        /// <summary>
        /// 指定されたEngineValue値を登録します
        /// </summary>
        /// <param name="values"></param>
        public void SetValue(List<IEngineValue> values)
        {
            this.Value = values;
        }
        /// <summary>
        /// 指定されたEngineValue値を登録します
        /// </summary>
        /// <param name="value"></param>
        public void Add(IEngineValue value)
        {
            this.Value.Add(value);
        }
        /// <summary>
        /// 連想配列が保持するデータをbyte配列化します
        /// </summary>
        /// <returns></returns>
        public byte[] ToArray()
        {
            // A null list produces an empty array, omitting even the name and the markers.
            if(this.Value == null)
            {
                return new byte[0];
            }
            using (var ms = new System.IO.MemoryStream())
            {
                
                var bw = new System.IO.BinaryWriter(ms);
                // Unnamed nodes skip the name line, and Encoding.ASCII turns any non-ASCII
                // character of the name into '?'. Example: a node named A with no children
                // serializes as '/A', newline, '<<', newline, '>>', newline.
                if (!string.IsNullOrEmpty(this.Name))
                {
                    bw.Write((byte)'/');
                    bw.Write(Encoding.ASCII.GetBytes(this.Name));
                    bw.Write((byte)0x0A);
                }
                //開始文字
                bw.Write(_bos);
                bw.Write((byte)0x0A);
                //内部要素格納
                foreach (var item in this.Value)
                {
                    // Each child serializes itself, so nested nodes recurse to any depth and the
                    // output follows list order.
                    bw.Write(item.ToArray());
                }
                //終了文字
                bw.Write(_eos);
                bw.Write((byte)0x0A);
                return ms.ToArray();
            }
        }
    }
}
