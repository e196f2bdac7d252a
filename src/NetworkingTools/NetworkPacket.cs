using System;
using System.IO;
using System.Text;

namespace NetworkingTools
{
    /// <summary>
    /// Simple class that encapsulates data being sent.
    /// </summary>
    public class NetworkPacket
    {
        /// <summary>
        /// Stays null for a SerialPacket built with a header until Serialize is called.
        /// </summary>
        public byte[] Data;

        public NetworkPacket(byte[] data)
        {
            Data = data;
        }
    }

    /// <summary>
    /// Class that can be used to create packets from string, integers, etc. Encapsulates serialization if the packet is to be written.
    /// </summary>
    public class SerialPacket : NetworkPacket
    {
        /// <summary>
        /// Every added value is preceded by one of these codes. The ReadX methods check the code
        /// before reading the value.
        /// </summary>
        const byte INTCODE = 1;
        const byte STRINGCODE = 2;
        const byte FLOATCODE = 3;
        string header;
        bool reading;

        MemoryStream writeStream;
        BinaryWriter writer;
        BinaryReader reader;
        
        public string Header { get { return header; } }

        public bool writing { get; private set; }

        /// <summary>
        /// Basic constructor, requires the packet contents as an input.
        /// </summary>
        /// <param name="data"> Bytes from TCP packet contents </param>
        public SerialPacket(byte[] data) : base(data)
        {
            StartReading();
        }

        /// <summary>
        /// Starts a packet to be sent. Please add your relevant contents, then call Serialize on this class to cause it to serialize to a byte array.
        /// </summary>
        /// <param name="pHeader"> A header for the type of packet you need: (your_header,some,other,arguments...) </param>
        public SerialPacket(string pHeader) : base(null)
        {
            // Writing layout: the header as a BinaryWriter length-prefixed string, then code/value
            // pairs in the order they are added.
            writing = true;
            header = pHeader;
            writeStream = new MemoryStream();
            writer = new BinaryWriter(writeStream);
            // The header is written first, so the ReadString in StartReading recovers it.
            writer.Write( header );
        }

        /// <summary>
        /// Add an int to the file. Only call this after constructing the file with the constructor that specifies the packet type!
        /// </summary>
        /// <param name="value">The value to write</param>
        /// <returns>The same object</returns>
        public SerialPacket AddInt(int value)
        {
            if (!writing)
            {
                throw new Exception("Can only add values to a SerialPacket after creating it with a header, before serializing.");
            }
            writer.Write(INTCODE);
            writer.Write(value);

            return this;
        }

        /// <summary>
        /// Add a string to the file. Only call this after constructing the file with the constructor that specifies the packet type!
        /// </summary>
        /// <param name="value">Cannot be null. Can be empty.</param>
        /// <returns>The same object.</returns>
        public SerialPacket AddString(string value)
        {
            if (!writing)
            {
                throw new Exception("Can only add values to a SerialPacket after creating it with a header, before serializing.");
            }
            writer.Write(STRINGCODE);
            writer.Write(value);

            return this;
        }

        
        /// <summary>
        /// Add a float to the file. Only call this after constructing the file with the constructor that specifies the packet type!
        /// </summary>
        /// <param name="value">The value to write.</param>
        /// <returns>The same object.</returns>
        public SerialPacket AddFloat(float value)
        {
            if (!writing)
            {
                throw new Exception("Can only add values to a SerialPacket after creating it with a header, before serializing.");
            }
            writer.Write(FLOATCODE);
            writer.Write(value);

            return this;
        }

        /// <summary>
        /// To be called after all AddX-methods have been called. This freezes the contents of the class and allows it to be sent over TCP.
        /// </summary>
        /// <returns>The same object.</returns>
        public SerialPacket Serialize()
        {
            // After this call writing is false, so the Add methods throw. reading also stays
            // false, so ReadX throws until StartReading is called.
            if(!writing)
            {
                throw new Exception("Serialize should be called once, on a SerialPacket that is created with a header.");
            }
            writing = false;
            Data = writeStream.ToArray();
            return this;
        }

        /// <summary>
        /// Start reading from the beginning. Always called from constructor.
        /// </summary>
        public void StartReading()
        {
            // Replaces the reader with a fresh one positioned just after the header. Values
            // already read will be returned again.
            reader = new BinaryReader(new MemoryStream(Data));
            header = reader.ReadString();
            reading = true;
        }

        /// <summary>
        /// For danger debugging, do not call
        /// </summary>
        public void StopReading()
        {
            reading = false;
        }

        /// <summary>
        /// Read an int. Type must be known in the code, or errors will be thrown.
        /// </summary>
        public int ReadInt()
        {
            if (!reading)
            {
                throw new Exception("Can only read values from a SerialPacket that was created from a byte array.");
            }
            // The code byte is consumed before the check, so after a mismatch the stream is one
            // byte further on and is not rewound.
            byte code = reader.ReadByte();
            if(code != INTCODE)
            {
                throw new Exception("The next symbol in the SerialPacket is not an int. Header: " + code);
            }
            return reader.ReadInt32();
        }

        /// <summary>
        /// Read a string. Type must be known in the code, or errors will be thrown.
        /// </summary>
        public string ReadString()
        {
            if (!reading)
            {
                throw new Exception("Can only read values from a SerialPacket that was created from a byte array.");
            }
            byte code = reader.ReadByte();
            if (code != STRINGCODE)
            {
                throw new Exception("The next symbol in the SerialPacket is not a string. Header: " + code);
            }
            return reader.ReadString();
        }

        /// <summary>
        /// Read a float. Type must be known in the code, or errors will be thrown.
        /// </summary>
        public float ReadFloat()
        {
            if (!reading)
            {
                throw new Exception("Can only read values from a SerialPacket that was created from a byte array.");
            }
            byte code = reader.ReadByte();
            if (code != FLOATCODE)
            {
                throw new Exception("The next symbol in the SerialPacket is not an float. Header: " + code);
            }
            return reader.ReadSingle();
        }

        public override string ToString()
        {
            if(writing)
            {
                return "SerialPacket: " + header + " (busy writing)";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(header);
            // Parses on a fresh reader and puts the caller's reader back in finally, so logging
            // does not move an ongoing read. When no reader existed, a new one is left positioned
            // after the header, and reading is switched on.
            BinaryReader kept = reader;
            StartReading();
            bool firstByteRead = false;
            try
            {
                while (true)
                {
                    firstByteRead = false;
                    // firstByteRead tells a clean end (EOF on a code byte) from a truncated value
                    // (EOF inside a value).
                    byte code = reader.ReadByte();
                    firstByteRead = true;
                    switch (code)
                    {
                        case INTCODE:
                            sb.Append(",");
                            sb.Append(reader.ReadInt32());
                            break;
                        case FLOATCODE:
                            sb.Append(",");
                            sb.Append(reader.ReadSingle());
                            break;
                        // Any code other than int or float is read as a string.
                        default:
                            sb.Append(",");
                            sb.Append(reader.ReadString());
                            break;
                    }
                }
            }
            catch(EndOfStreamException)
            {
                if (firstByteRead)
                {
                    return "SerialPacket: " + header + " corrupted contents!";
                }
                // We looped enough to convert it to a string
                StartReading();
                return sb.ToString();
            }
            catch(Exception)
            {
                return "SerialPacket: " + header + " corrupted contents!";
            }
            finally
            {
                // A packet that was being read goes on where it was before it was logged.
                if (kept != null)
                {
                    reader = kept;
                }
            }
        }
    }
}
