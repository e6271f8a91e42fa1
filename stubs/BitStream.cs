// Stand-in for UnityEngine's BitStream (state sync data over an in-memory buffer).
using System.Collections.Generic;

namespace UnityEngine
{
    public class BitStream
    {
        readonly List<byte> bytes;
        int readPosition;

        // A stream to write into.
        internal BitStream() { bytes = new List<byte>(); isWriting = true; }

        // A stream that reads what another peer wrote.
        internal BitStream(byte[] data) { bytes = new List<byte>(data); }

        public bool isWriting { get; }
        public bool isReading { get { return !isWriting; } }

        internal byte[] ToArray() { return bytes.ToArray(); }

        public void Serialize(ref bool value)
        {
            if (isWriting) bytes.Add(value ? (byte)1 : (byte)0);
            else value = Read(1) != 0;
        }

        public void Serialize(ref char value)
        {
            if (isWriting) Write(value, 2);
            else value = (char)Read(2);
        }

        public void Serialize(ref short value)
        {
            if (isWriting) Write(value, 2);
            else value = (short)Read(2);
        }

        void Write(int value, int count)
        {
            for (int i = 0; i < count; i++) bytes.Add((byte)(value >> (8 * i)));
        }

        // Little-endian; reading past the end gives 0.
        int Read(int count)
        {
            if (readPosition + count > bytes.Count) { readPosition = bytes.Count; return 0; }
            int value = 0;
            for (int i = 0; i < count; i++) value |= bytes[readPosition++] << (8 * i);
            return value;
        }
    }
}
