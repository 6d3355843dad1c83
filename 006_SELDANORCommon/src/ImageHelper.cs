/*
 * Reads an image's width and height from a few bytes at the start of its file, so the whole
 * picture need not be decoded, and it also scales images down to thumbnails. GetDimensions(path)
 * opens the file and passes a BinaryReader to GetDimensions(reader). That overload reads one byte
 * at a time until the bytes match a key in imageFormatDecoders, then lets that key's decoder read
 * on from the current position. If no key matches, or a decoder gives up, the ArgumentException
 * makes the path overload fall back to a full System.Drawing load.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace SELDANOR.Common
{
    /// <summary>
    /// http://stackoverflow.com/questions/6816492/identify-image-dimensions-without-loading-it
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// Maps leading byte signatures to the decoder that reads the size from the bytes after
        /// them. Keys are compared by content through StartsWith and never looked up directly, so
        /// array reference equality does not matter.
        /// </summary>
        private static readonly Dictionary<byte[], Func<BinaryReader, Size>> imageFormatDecoders =
            new Dictionary<byte[], Func<BinaryReader, Size>>
            {
                { new byte[] { 0x42, 0x4D }, DecodeBitmap },
                { new byte[] { 0x47, 0x49, 0x46, 0x38, 0x37, 0x61 }, DecodeGif },
                { new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 }, DecodeGif },
                { new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, DecodePng },
                { new byte[] { 0xff, 0xd8 }, DecodeJfif }
            };

        public static Size GetDimensions(string path)
        {
            // ArgumentException is caught only after the using block has closed the file, so the
            // Bitmap fallback can open the file again. EndOfStreamException from a file that is
            // too short is not caught and reaches the caller.
            try
            {
                using (var binaryReader = new BinaryReader(File.OpenRead(path)))
                {
                    return GetDimensions(binaryReader);
                }
            }
            catch (ArgumentException)
            {
                using (var b = new Bitmap(path))
                {
                    return b.Size;
                }
            }
        }

        public static Size GetDimensions(BinaryReader binaryReader)
        {
            // The longest signature sets how many bytes are read before giving up.
            int maxMagicBytesLength = imageFormatDecoders.Keys.OrderByDescending(x => x.Length).First().Length;

            byte[] magicBytes = new byte[maxMagicBytesLength];

            for (int i = 0; i < maxMagicBytesLength; i++)
            {
                // Every signature is tried after each new byte. A two-byte signature therefore
                // matches after the second read, and its decoder starts at the third byte.
                magicBytes[i] = binaryReader.ReadByte();

                foreach (KeyValuePair<byte[], Func<BinaryReader, Size>> kvPair in imageFormatDecoders)
                {
                    if (StartsWith(magicBytes, kvPair.Key))
                    {
                        return kvPair.Value(binaryReader);
                    }
                }
            }

            throw new ArgumentException("binaryReader");
        }

        /// <summary>
        /// Compares only the first thatBytes.Length bytes, so thisBytes must be at least that long;
        /// here it always has the longest signature's length.
        /// </summary>
        private static bool StartsWith(this byte[] thisBytes, byte[] thatBytes)
        {
            for (int i = 0; i < thatBytes.Length; i++)
            {
                if (thisBytes[i] != thatBytes[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fills the array from the end, so on a little-endian machine BitConverter treats the
        /// first byte read as the most significant one: 0x01 then 0x02 give 258.
        /// </summary>
        private static short ReadLittleEndianInt16(this BinaryReader binaryReader)
        {
            byte[] bytes = new byte[sizeof(short)];

            for (int i = 0; i < sizeof(short); i++)
            {
                bytes[sizeof(short) - 1 - i] = binaryReader.ReadByte();
            }

            return BitConverter.ToInt16(bytes, 0);
        }

        private static int ReadLittleEndianInt32(this BinaryReader binaryReader)
        {
            byte[] bytes = new byte[sizeof(int)];

            for (int i = 0; i < sizeof(int); i++)
            {
                bytes[sizeof(int) - 1 - i] = binaryReader.ReadByte();
            }

            return BitConverter.ToInt32(bytes, 0);
        }

        private static Size DecodeBitmap(BinaryReader binaryReader)
        {
            // Skips 16 bytes after the two-byte signature, then reads width and height with
            // BinaryReader's own little-endian Int32.
            binaryReader.ReadBytes(16);
            int width = binaryReader.ReadInt32();
            int height = binaryReader.ReadInt32();
            return new Size(width, height);
        }

        private static Size DecodeGif(BinaryReader binaryReader)
        {
            int width = binaryReader.ReadInt16();
            int height = binaryReader.ReadInt16();
            return new Size(width, height);
        }

        private static Size DecodePng(BinaryReader binaryReader)
        {
            // Skips 8 bytes past the signature, then reads width before height through the
            // byte-reversing helper.
            binaryReader.ReadBytes(8);
            int width = binaryReader.ReadLittleEndianInt32();
            int height = binaryReader.ReadLittleEndianInt32();
            return new Size(width, height);
        }

        private static Size DecodeJfif(BinaryReader binaryReader)
        {
            // Walks segments for as long as each one begins with 0xff: one marker byte, then a
            // two-byte length read through the byte-reversing helper. The first byte that is not
            // 0xff ends the loop with an ArgumentException.
            while (binaryReader.ReadByte() == 0xff)
            {
                byte marker = binaryReader.ReadByte();
                short chunkLength = binaryReader.ReadLittleEndianInt16();

                if (marker == 0xc0)
                {
                    // For marker 0xc0, one byte is skipped, then height is read before width.
                    binaryReader.ReadByte();

                    int height = binaryReader.ReadLittleEndianInt16();
                    int width = binaryReader.ReadLittleEndianInt16();
                    return new Size(width, height);
                }

                // A length of 32768 or more reads back as a negative short, and the ushort cast
                // restores it: -32768 becomes 32768, so 32766 bytes are skipped.
                if (chunkLength < 0)
                {
                    ushort uchunkLength = (ushort)chunkLength;
                    binaryReader.ReadBytes(uchunkLength - 2);
                }
                else
                {
                    // Subtracts the two length bytes already read, which leaves the reader on the
                    // next segment's first byte.
                    binaryReader.ReadBytes(chunkLength - 2);
                }
            }

            throw new ArgumentException("binaryReader");
        }

        public static Bitmap CreateThumbnail(MemoryStream ms, int lnWidth, int lnHeight)
        {
            // The whole stream is decoded here. An image that already fits is returned as it is,
            // and the caller must dispose it; otherwise this bitmap is disposed and only the new
            // thumbnail is returned.
            var bmpOut = new Bitmap(ms);
            decimal lnRatio;

            // Both sides must be strictly smaller, so an image exactly lnWidth wide is still
            // redrawn.
            if (bmpOut.Width < lnWidth && bmpOut.Height < lnHeight)
            {
                return bmpOut;
            }

            int newWidth;
            int newHeight;

            // Landscape images scale to lnWidth and ignore lnHeight: 1000x500 with lnWidth 200
            // gives ratio 0.2 and a 200x100 result.
            if (bmpOut.Width > bmpOut.Height)
            {
                lnRatio = lnWidth / (decimal)bmpOut.Width;
                newWidth = lnWidth;
                decimal lnTemp = bmpOut.Height * lnRatio;
                newHeight = (int)lnTemp;
            }
            else
            {
                // Portrait and square images scale to lnHeight, which falls back to lnWidth when
                // it is 0 and is capped at 300. For 600x1200 with lnWidth 200 and lnHeight 0 the
                // result is 100x200; with lnHeight 500 it is 150x300, the (int) cast truncating.
                if (lnHeight == 0)
                {
                    lnHeight = lnWidth;
                }

                if (lnHeight > 300)
                {
                    lnHeight = 300;
                }

                lnRatio = lnHeight / (decimal)bmpOut.Height;
                newHeight = lnHeight;
                decimal lnTemp = bmpOut.Width * lnRatio;
                newWidth = (int)lnTemp;
            }

            Bitmap thumbnail = new Bitmap(newWidth, newHeight);

            Graphics g = Graphics.FromImage(thumbnail);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // The white fill comes first, so transparent parts of the source come out white.
            g.FillRectangle(Brushes.White, 0, 0, newWidth, newHeight);
            g.DrawImage(bmpOut, 0, 0, newWidth, newHeight);

            //Free up resources
            g.Dispose();
            bmpOut.Dispose();

            return thumbnail;
        }
    }
}
