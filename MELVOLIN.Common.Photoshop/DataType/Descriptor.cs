/*
 * Reads and writes a binary descriptor: a name, a class ID and a list of keyed, typed items, with
 * every integer and double passed through EndianConverter.ConvertEndian. Create walks the bytes
 * item by item and picks a decoding from each item's four-character type code. It calls itself for
 * nested "Objc" descriptors on the same reader. ToArray writes the header and then asks each
 * DescriptorItem to write itself. For class IDs, keys and enum parts, a zero length prefix means
 * exactly four bytes follow. Several types keep their payload as raw bytes so ToArray can emit
 * them again without decoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using MELVOLIN.Common.Photoshop.Extension;


namespace MELVOLIN.Common.Photoshop.DataType
{
    /// <summary>
    /// One descriptor; NumOfItems is computed from Items, so the count ToArray writes always
    /// matches the list as it stands.
    /// </summary>
    public class Descriptor
    {
        public Descriptor()
            : this("Dscr")
        { }

        /// <summary>
        /// ClassID starts as the four-character "null", which ToArray writes with a zero length
        /// prefix.
        /// </summary>
        public Descriptor(string name)
        {
            Items = new List<DescriptorItem>();

            Name = name;
            ClassID = "null";
        }

        public string Name { get; set; }

        public string ClassID { get; set; }

        public int NumOfItems { get { return Items.Count; } }

        public List<DescriptorItem> Items { get; set; }

        /// <summary>
        /// Example: name "Dscr", ClassID "null" and no items give 4 + 8 + 4 + 4 + 4 = 24 bytes:
        /// name count, UTF-16 name, zero class length, class ID, item count.
        /// </summary>
        public byte[] ToArray()
        {
            using (var ms = new MemoryStream())
            {
                var writer = new BinaryWriter(ms);
                // The prefix is the character count, not the byte count; Create doubles it when
                // reading.
                writer.Write(EndianConverter.ConvertEndian(Name.Length));
                writer.Write(Encoding.BigEndianUnicode.GetBytes(Name));
                // A four-character ID is marked with length 0, which Create reads back as four
                // bytes; any other length is written as is, e.g. 7 for a seven-character ID.
                writer.Write(EndianConverter.ConvertEndian(ClassID.Length == 4 ? 0 : ClassID.Length));
                writer.Write(Encoding.ASCII.GetBytes(ClassID));
                writer.Write(EndianConverter.ConvertEndian(NumOfItems));

                foreach (DescriptorItem item in Items)
                {
                    writer.Write(item.ToArray());
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Parsing starts at offset 0; any bytes after the descriptor are ignored.
        /// </summary>
        public static Descriptor Create(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                var reader = new BinaryReader(ms);
                return Descriptor.Create(reader);
            }
        }

        /// <summary>
        /// Clamps count to the bytes left in a seekable stream, so a large length prefix does not
        /// allocate a huge buffer. Example: length 100, position 90, count 50 reads 10 bytes. A
        /// negative count skips the clamp and is passed to ReadBytes.
        /// </summary>
        private static byte[] ReadBlock(BinaryReader reader, int count)
        {
            var stream = reader.BaseStream;
            if (count > 0 && stream.CanSeek)
            {
                long remaining = Math.Max(0L, stream.Length - stream.Position);
                if (count > remaining)
                    count = (int)remaining;
            }
            return reader.ReadBytes(count);
        }

        /// <summary>
        /// Reads from the reader's current position and leaves it just past this descriptor, which
        /// lets nested "Objc" items continue on the same stream.
        /// </summary>
        public static Descriptor Create(BinaryReader reader)
        {
            // Nested "Objc" items recurse here, so deeply nested input throws
            // InsufficientExecutionStackException instead of overflowing the stack.
            RuntimeHelpers.EnsureSufficientExecutionStack();

            Descriptor desc = new Descriptor();
            var nameLen = EndianConverter.ConvertEndian(reader.ReadInt32());
            // nameLen counts UTF-16 characters, so 4 characters take 8 bytes.
            desc.Name = Encoding.BigEndianUnicode.GetString(ReadBlock(reader, nameLen * 2));

            var classIDLen = EndianConverter.ConvertEndian(reader.ReadInt32());
            desc.ClassID =  Encoding.ASCII.GetString(ReadBlock(reader, classIDLen > 0 ? classIDLen : 4));

            var numItem = EndianConverter.ConvertEndian(reader.ReadInt32());
            var items = new List<DescriptorItem>();

            for (int i = 0; i < numItem; i++)
            {
                DescriptorItem item = new DescriptorItem();

                var keyLen = EndianConverter.ConvertEndian(reader.ReadInt32());
                item.Key = Encoding.ASCII.GetString(ReadBlock(reader, keyLen == 0 ? 4 : keyLen));

                // The type code is always four bytes with no length prefix.
                item.Type = Encoding.ASCII.GetString(reader.ReadBytes(4));

                if (item.Type == "bool") // boolen
                {
                    // 1 byte
                    item.Data = reader.ReadByte() != 0;
                }
                else if (item.Type == "long") // int			
                {
                    //  4 byte					
                    item.Data = EndianConverter.ConvertEndian(BitConverter.ToInt32(reader.ReadBytes(4), 0));
                }
                else if (item.Type == "doub") // double
                {
                    // 8 byte
                    item.Data = EndianConverter.ConvertEndian(BitConverter.ToDouble(reader.ReadBytes(8), 0));
                }
                else if (item.Type == "UntF") // unit float
                {
                    // 12 byte
                    item.Data = reader.ReadBytes(12);
                }
                else if (item.Type == "TEXT") // string
                {
                    // 4 byte
                    var len = EndianConverter.ConvertEndian(reader.ReadInt32()) * 2;
                    // Length counts characters, so bytes are twice the count; an empty string
                    // has no bytes.
                    item.Data = Encoding.BigEndianUnicode.GetString(ReadBlock(reader, len));
                }
                else if (item.Type == "enum") // enum((ansistring, ansistring)
                {
                    //  4 byte size and bytes
                    var typeIDLen = EndianConverter.ConvertEndian(reader.ReadInt32());
                    // Both enum parts follow the zero-means-four rule and are kept as raw ASCII
                    // bytes.
                    var typeID = ReadBlock(reader, typeIDLen == 0 ? 4 : typeIDLen);

                    //  4 byte size and bytes
                    var dataLen = EndianConverter.ConvertEndian(reader.ReadInt32());
                    var enumData = ReadBlock(reader, dataLen == 0 ? 4 : dataLen);
                    item.Data = new EnumData(typeID, enumData);
                }
                else if (item.Type == "GlbO" || item.Type == "obj " || item.Type == "ObAr")
                {
                    throw new NotImplementedException("Type is not supported or wrong type." + item.Type);
                }
                else if (item.Type == "type" || item.Type == "GlbC")
                {
                    // The unit name (a count of UTF-16 characters, then the characters) and class ID
                    // are kept as stored, length prefixes included, so they can be written back.
                    using (BinaryWriter writer = new BinaryWriter(new MemoryStream()))
                    {
                        // uni is a character count, so the name takes uni * 2 bytes. Converting it
                        // back before writing stores the prefix in its original byte order.
                        // Example: uni 3 with a zero-length class ID stores 4 + 6 + 4 + 4 = 18
                        // bytes.
                        var uni = EndianConverter.ConvertEndian(reader.ReadInt32());
                        writer.Write(EndianConverter.ConvertEndian(uni));
                        writer.Write(ReadBlock(reader, uni * 2));

                        int len = EndianConverter.ConvertEndian(reader.ReadInt32());
                        writer.Write(EndianConverter.ConvertEndian(len));
                        writer.Write(ReadBlock(reader, len == 0 ? 4 : len));

                        // The writer has left the stream at its end, so Position is reset before
                        // copying the whole buffer into Data.
                        item.Data = new byte[writer.BaseStream.Length];
                        writer.BaseStream.Position = 0;
                        writer.BaseStream.Read((item.Data as byte[]), 0, (item.Data as byte[]).Length);
                    }
                }
                else if (item.Type == "VlLs") // list
                {
                    // Only the payload is kept; ToArray rebuilds the length prefix from the array
                    // length.
                    var len = EndianConverter.ConvertEndian(reader.ReadInt32());
                    item.Data = ReadBlock(reader, len);
                }
                else if (item.Type == "alis")
                {
                    var len = EndianConverter.ConvertEndian(reader.ReadInt32());
                    item.Data = ReadBlock(reader, len);
                }
                else if (item.Type == "Objc") // descriptor
                {
                    // The nested descriptor consumes its own bytes, so the loop resumes at the
                    // next item.
                    Descriptor d = Create(reader);
                    item.Data = d;
                }
                else
                    throw new ArgumentException("Type is not supported or wrong type.");

                // Any unrecognised type throws before this point, so one bad item fails the whole
                // parse.
                items.Add(item);
            }

            desc.Items = items;
            return desc;
        }
    }

    /// <summary>
    /// A single keyed value; the payload layout is chosen by Type in both Create and ToArray.
    /// </summary>
    public class DescriptorItem
    {
        /// <summary>
        /// The typed overloads exist so that Data holds the runtime type ToArray casts to for that
        /// Type.
        /// </summary>
        public DescriptorItem(string key, string type, string data)
        {
            this.Key = key;
            this.Type = type;
            this.Data = data;
        }

        public DescriptorItem(string key, string type, byte[] data)
        {
            this.Key = key;
            this.Type = type;
            this.Data = data;
        }

        public DescriptorItem(string key, string type, EnumData data)
        {
            this.Key = key;
            this.Type = type;
            this.Data = data;
        }

        public DescriptorItem(string key, string type, double data)
        {
            this.Key = key;
            this.Type = type;
            this.Data = data;
        }

        public DescriptorItem(string key, string type, int data)
        {
            this.Key = key;
            this.Type = type;
            this.Data = data;
        }

        public DescriptorItem(string key, string type, Descriptor item)
        {
            this.Key = key;
            this.Type = type;
            this.Data = item;
        }

        public string Key { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// The type must match Type: bool for "bool", int for "long", double for "doub", string for
        /// "TEXT", EnumData for "enum", Descriptor for "Objc" and "GlbO", byte[] for the raw types.
        /// Otherwise ToArray throws on the cast.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Writes the key length and key, the four-byte type, then the payload for that type.
        /// </summary>
        public byte[] ToArray()
        {
            using (var ms = new MemoryStream())
            {
                var writer = new BinaryWriter(ms);
                writer.Write(EndianConverter.ConvertEndian(Key.Length == 4 ? 0 : Key.Length));

                // For an empty key the length is 0, and seeking ahead leaves four zero bytes in
                // the MemoryStream. This matches Create, which reads four bytes for a zero length.
                if (string.IsNullOrEmpty(Key))
                    writer.Seek(4, SeekOrigin.Current);
                else
                    writer.Write(Encoding.ASCII.GetBytes(Key));

                writer.Write(Encoding.ASCII.GetBytes(Type));

                switch (Type)
                {
                    case "bool": // boolean
                        // BinaryWriter writes a bool as one byte, matching the single byte Create
                        // reads.
                        writer.Write((bool)Data);
                        break;
                    case "Objc": // descriptor
                        writer.Write((Data as Descriptor).ToArray());
                        break;
                    case "GlbO":
                        writer.Write((Data as Descriptor).ToArray());
                        break;
                    case "tdta": // raw data
                        // Raw data is written without a length prefix.
                        writer.Write((byte[])Data);
                        break;
                    case "long": // int
                        writer.Write(EndianConverter.ConvertEndian((int)Data));
                        break;
                    case "UntF": // unit float
                        writer.Write((byte[])Data);
                        break;
                    case "doub": // double
                        writer.Write(EndianConverter.ConvertEndian((double)Data));
                        break;
                    case "TEXT": // string
                        var str = (Data as string);
                        // The length is in characters; the UTF-16 big-endian bytes that follow are
                        // twice as many.
                        writer.Write(EndianConverter.ConvertEndian(str.Length));
                        writer.Write(Encoding.BigEndianUnicode.GetBytes(str));
                        break;
                    case "enum":
                        var enumData = (EnumData)Data;
                        writer.Write(EndianConverter.ConvertEndian(enumData.TypeID.Length));
                        writer.Write(enumData.TypeID);

                        writer.Write(EndianConverter.ConvertEndian(enumData.Data.Length));
                        writer.Write(enumData.Data);
                        break;
                    case "VlLs": // list
                        var listData = (byte[])Data;
                        writer.Write(EndianConverter.ConvertEndian(listData.Length));
                        writer.Write(listData);
                        break;
                    case "ObAr":
                        throw new NotImplementedException("Type is not supported or wrong type." + Type);
                    case "type":
                        throw new NotImplementedException("Type is not supported or wrong type." + Type);
                    case "GlbC": // class, as read
                        // Create stored these bytes with their length prefixes included, so they
                        // are written verbatim.
                        writer.Write((byte[])Data);
                        break;
                    case "alis":
                        var byteData = Data as byte[];
                        writer.Write(EndianConverter.ConvertEndian(byteData.Length));
                        writer.Write(byteData);
                        break;
                    // Any other type writes only the key and type, with no payload.
                    default:
                        break;
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Used by Create, which fills the properties one by one.
        /// </summary>
        internal DescriptorItem() { }
            
    }

    /// <summary>
    /// Holds the two parts of an "enum" item as raw bytes.
    /// </summary>
    public struct EnumData
    {
        public byte[] TypeID;
        public byte[] Data;

        public EnumData(byte[] id, byte[] data)
        {
            this.TypeID = id;
            this.Data = data;
        }

        /// <summary>
        /// ASCII-encodes both strings; a four-character string gives the four-byte form.
        /// </summary>
        public EnumData(string id, string data)
        {
            TypeID = Encoding.ASCII.GetBytes(id);
            Data = Encoding.ASCII.GetBytes(data);
        }
    }
}
