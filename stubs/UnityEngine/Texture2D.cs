// Stand-in for Unity's engine (UnityEngine.Texture2D), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>A picture of RGBA pixels (blank, transparent, unless set) that can be written out as PNG.</summary>
    public sealed class Texture2D : Object
    {
        [EngineState] private Color[] pixels;
        [EngineState] private int widthValue;
        [EngineState] private int heightValue;

        public Texture2D(int width, int height)
        {
            widthValue = Math.Max(1, width);
            heightValue = Math.Max(1, height);
            pixels = new Color[widthValue * heightValue];
        }

        public int width
        {
            get { return widthValue; }
        }

        public int height
        {
            get { return heightValue; }
        }


        /// <summary>The pixels as a PNG file (8-bit RGBA, top row first).</summary>
        public byte[] EncodeToPNG()
        {
            // In Unity, EncodeToPNG comes from the ImageConversion extension class, not from
            // Texture2D itself; here it is a member that reads the pixel array directly.
            byte[] raw = new byte[heightValue * (1 + widthValue * 4)];
            int i = 0;
            for (int y = heightValue - 1; y >= 0; y--)
            {
                raw[i++] = 0;
                for (int x = 0; x < widthValue; x++)
                {
                    Color c = pixels[y * widthValue + x];
                    raw[i++] = ToByte(c.r);
                    raw[i++] = ToByte(c.g);
                    raw[i++] = ToByte(c.b);
                    raw[i++] = ToByte(c.a);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)widthValue);
            WriteBigEndian(header, 4, (uint)heightValue);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float f)
        {
            return (byte)Math.Round(Mathf.Clamp(f, 0f, 1f) * 255f);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            stream.Write(length, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                typeAndData[i] = (byte)type[i];
            }
            Array.Copy(data, 0, typeAndData, 4, data.Length);
            stream.Write(typeAndData, 0, typeAndData.Length);
            byte[] crc = new byte[4];
            WriteBigEndian(crc, 0, Crc32(typeAndData));
            stream.Write(crc, 0, 4);
        }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
