// Stand-in for the tabtoy table tool's binary reader (tabtoy.DataReader). The file holds the
// header (the text "TABTOY" and a version number), then fields, each an int tag and its value;
// a struct value is its length in bytes and its own fields. Strings are UTF-8 with an int length.
using System;
using System.IO;
using System.Text;

namespace tabtoy
{
    public class DataReader
    {
        private readonly BinaryReader reader;
        private readonly long end;

        public DataReader(Stream stream) : this(stream, stream.Length)
        {
        }

        private DataReader(Stream stream, long end)
        {
            reader = new BinaryReader(stream, Encoding.UTF8, true);
            this.end = end;
        }

        /// <summary>False on a file without the header.</summary>
        public bool ReadHeader()
        {
            try
            {
                return ReadString() == "TABTOY" && ReadInt32() == 2;
            }
            catch (Exception e) when (e is EndOfStreamException || e is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>The next field's tag, or -1 at the end.</summary>
        public int ReadTag() => reader.BaseStream.Position >= end ? -1 : reader.ReadInt32();

        public int ReadInt32() => reader.ReadInt32();

        private string ReadString() => Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));

        public T ReadStruct<T>(Action<T, DataReader> handler) where T : new()
        {
            int length = reader.ReadInt32();
            T value = new T();
            handler(value, new DataReader(reader.BaseStream, reader.BaseStream.Position + length));
            return value;
        }
    }
}
