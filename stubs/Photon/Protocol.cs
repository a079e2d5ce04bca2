// Stand-in for the Photon wire protocol: message codes, framing and the typed binary encoding.
// Shared by the PUN client stand-in and the room server stand-in (stubs/PhotonServer compiles this file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ExitGames.Client.Photon;

namespace PhotonWire
{
    // A message is an object[] whose first element is one of these codes.
    internal static class Op
    {
        // Client to server.
        public const byte Hello = 1;            // version
        public const byte CreateRoom = 2;       // name (null: generated), maxPlayers, isOpen, isVisible, properties
        public const byte JoinRoom = 3;         // name
        public const byte JoinRandom = 4;       // expected properties (or null), expected max players (0: any)
        public const byte LeaveRoom = 5;
        public const byte Raise = 6;            // receivers (Receivers), buffered, owner actor of the subject, data
        public const byte DestroyPlayer = 7;    // actor whose objects are destroyed
        public const byte State = 8;            // view id, owner actor, data: an observed view's latest state

        // Server to client.
        public const byte Welcome = 101;
        public const byte Joined = 102;         // room name, own actor, actors (int[]), master, created
        public const byte Failed = 103;         // request code, error code, message
        public const byte Left = 104;
        public const byte PlayerJoined = 105;   // actor
        public const byte PlayerLeft = 106;     // actor, new master
        public const byte Event = 107;          // sender actor, data
        public const byte PlayerDestroyed = 108; // actor whose objects are destroyed
    }

    internal static class Receivers
    {
        public const byte Others = 0;
        public const byte All = 1;
        public const byte Master = 2;
    }

    internal static class Protocol
    {
        public const int MaxFrame = 64 * 1024 * 1024;

        /// <summary>
        /// Only these nine value types have a tag in this stub, so only they can be sent, and any
        /// other type makes Frame throw. Photon's own serialization also carries types such as
        /// short, long, double, byte[] and string[].
        /// </summary>
        const byte TagNull = 0, TagBool = 1, TagByte = 2, TagInt = 3, TagFloat = 5,
            TagString = 7, TagHashtable = 8, TagObjects = 9, TagInts = 10, TagFloats = 12;

        // A frame: [int32 length, little-endian][payload], the payload being the encoded message.
        // Throws ArgumentException when a value has a type that cannot be sent.
        public static byte[] Frame(object[] message)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(0);
            Write(writer, message);
            writer.Flush();
            byte[] frame = stream.ToArray();
            int length = frame.Length - 4;
            frame[0] = (byte)length;
            frame[1] = (byte)(length >> 8);
            frame[2] = (byte)(length >> 16);
            frame[3] = (byte)(length >> 24);
            return frame;
        }

        static void Write(BinaryWriter writer, object value)
        {
            if (value == null)
            {
                writer.Write(TagNull);
                return;
            }
            Type type = value.GetType();
            if (type == typeof(bool))
            {
                writer.Write(TagBool);
                writer.Write((bool)value);
            }
            else if (type == typeof(byte))
            {
                writer.Write(TagByte);
                writer.Write((byte)value);
            }
            else if (type == typeof(int))
            {
                writer.Write(TagInt);
                writer.Write((int)value);
            }
            else if (type == typeof(float))
            {
                writer.Write(TagFloat);
                writer.Write((float)value);
            }
            else if (type == typeof(string))
            {
                writer.Write(TagString);
                writer.Write((string)value);
            }
            else if (type == typeof(Hashtable))
            {
                Hashtable table = (Hashtable)value;
                writer.Write(TagHashtable);
                writer.Write(table.Count);
                foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)table)
                {
                    Write(writer, pair.Key);
                    Write(writer, pair.Value);
                }
            }
            else if (type == typeof(object[]))
            {
                object[] items = (object[])value;
                writer.Write(TagObjects);
                writer.Write(items.Length);
                foreach (object item in items)
                {
                    Write(writer, item);
                }
            }
            else if (type == typeof(int[]))
            {
                int[] items = (int[])value;
                writer.Write(TagInts);
                writer.Write(items.Length);
                foreach (int item in items)
                {
                    writer.Write(item);
                }
            }
            else if (type == typeof(float[]))
            {
                float[] items = (float[])value;
                writer.Write(TagFloats);
                writer.Write(items.Length);
                foreach (float item in items)
                {
                    writer.Write(item);
                }
            }
            else
            {
                throw new ArgumentException("a value of type " + type.FullName + " cannot be sent");
            }
        }

        // Decodes one frame's payload; throws InvalidDataException when it is not a message.
        public static object[] Decode(byte[] payload, int offset, int count)
        {
            try
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(payload, offset, count), Encoding.UTF8);
                object[] message = Read(reader) as object[];
                if (message == null || message.Length == 0 || !(message[0] is byte))
                {
                    throw new InvalidDataException("a frame does not hold a message");
                }
                return message;
            }
            catch (EndOfStreamException e)
            {
                throw new InvalidDataException("a frame ends too early", e);
            }
        }

        static object Read(BinaryReader reader)
        {
            byte tag = reader.ReadByte();
            switch (tag)
            {
                case TagNull:
                    return null;
                case TagBool:
                    return reader.ReadBoolean();
                case TagByte:
                    return reader.ReadByte();
                case TagInt:
                    return reader.ReadInt32();
                case TagFloat:
                    return reader.ReadSingle();
                case TagString:
                    return reader.ReadString();
                case TagHashtable:
                {
                    int count = ReadCount(reader);
                    Hashtable table = new Hashtable();
                    for (int i = 0; i < count; i++)
                    {
                        object key = Read(reader);
                        table[key] = Read(reader);
                    }
                    return table;
                }
                case TagObjects:
                {
                    object[] items = new object[ReadCount(reader)];
                    for (int i = 0; i < items.Length; i++)
                    {
                        items[i] = Read(reader);
                    }
                    return items;
                }
                case TagInts:
                {
                    int[] items = new int[ReadCount(reader)];
                    for (int i = 0; i < items.Length; i++)
                    {
                        items[i] = reader.ReadInt32();
                    }
                    return items;
                }
                case TagFloats:
                {
                    float[] items = new float[ReadCount(reader)];
                    for (int i = 0; i < items.Length; i++)
                    {
                        items[i] = reader.ReadSingle();
                    }
                    return items;
                }
                default:
                    throw new InvalidDataException("unknown value tag " + tag);
            }
        }

        static int ReadCount(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            if (count < 0 || count > reader.BaseStream.Length - reader.BaseStream.Position)
            {
                throw new InvalidDataException("bad element count " + count);
            }
            return count;
        }
    }

    // Collects received bytes and cuts them into messages.
    internal sealed class FrameReader
    {
        byte[] buffer = new byte[8192];
        int start;
        int end;

        public void Append(byte[] data, int count)
        {
            if (end + count > buffer.Length)
            {
                int used = end - start;
                byte[] target = used + count > buffer.Length ? new byte[Math.Max(buffer.Length * 2, used + count)] : buffer;
                Buffer.BlockCopy(buffer, start, target, 0, used);
                buffer = target;
                start = 0;
                end = used;
            }
            Buffer.BlockCopy(data, 0, buffer, end, count);
            end += count;
        }

        // The next whole message, if one has arrived; throws InvalidDataException on a bad frame.
        public bool TryNext(out object[] message)
        {
            message = null;
            if (end - start < 4)
            {
                return false;
            }
            int length = buffer[start] | buffer[start + 1] << 8 | buffer[start + 2] << 16 | buffer[start + 3] << 24;
            if (length <= 0 || length > Protocol.MaxFrame)
            {
                throw new InvalidDataException("bad frame length " + length);
            }
            if (end - start - 4 < length)
            {
                return false;
            }
            message = Protocol.Decode(buffer, start + 4, length);
            start += 4 + length;
            if (start == end)
            {
                start = end = 0;
            }
            return true;
        }
    }
}
