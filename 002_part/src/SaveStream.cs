/*
 * Wraps the save file stream so that bytes are XORed with a repeating key on the way in or out,
 * while a running CRC-32 is kept over the stored, XORed form. The key index is the count of bytes
 * passed so far, so the data must be read from the same starting byte it was written from. GetCrc
 * computes the same checksum straight from a seekable stream, so the checksum of written data can
 * be compared with the file's bytes.
 */
using System;
using System.IO;

// Passes bytes to or from another stream, XORed with a key, and keeps a CRC-32 of the bytes as stored.
// Closing it leaves the other stream open.
public class SaveStream : Stream
{
    public SaveStream(Stream stream, byte[] key)
    {
        _stream = stream;
        _key = key;
    }

    public uint Crc
    {
        // The running value is kept uncomplemented, so it is complemented only here and more bytes
        // can still be added afterwards.
        get { return ~_crc; }
    }

    // CRC of the rest of the stream; the position is put back where it was
    public static uint GetCrc(Stream stream)
    {
        long position = stream.Position;
        uint crc = 0xFFFFFFFF;
        byte[] buffer = new byte[4096];
        int count;

        while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
        {
            crc = UpdateCrc(crc, buffer, 0, count);
        }

        stream.Position = position;
        return ~crc;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        int read = _stream.Read(buffer, offset, count);
        // The CRC is taken before the XOR is undone, over the bytes as stored, matching what Write
        // adds.
        _crc = UpdateCrc(_crc, buffer, offset, read);

        for (int i = offset; i < offset + read; ++i)
        {
            // The key repeats: with a 4-byte key, the sixth byte passed (position 5) uses key[1].
            buffer[i] ^= _key[_position++ % _key.Length];
        }

        return read;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        // A copy is XORed so the caller's buffer is left unchanged.
        byte[] data = new byte[count];

        for (int i = 0; i < count; ++i)
        {
            data[i] = (byte)(buffer[offset + i] ^ _key[_position++ % _key.Length]);
        }

        _crc = UpdateCrc(_crc, data, 0, count);
        _stream.Write(data, 0, count);
    }

    public override void Flush()
    {
        _stream.Flush();
    }

    public override bool CanRead { get { return _stream.CanRead; } }
    public override bool CanWrite { get { return _stream.CanWrite; } }
    public override bool CanSeek { get { return false; } }
    public override long Length { get { throw new NotSupportedException(); } }

    public override long Position
    {
        get { return _position; }
        set { throw new NotSupportedException(); }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
        throw new NotSupportedException();
    }

    static uint UpdateCrc(uint crc, byte[] buffer, int offset, int count)
    {
        for (int i = offset; i < offset + count; ++i)
        {
            crc = _crcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
        }

        return crc;
    }

    static uint[] MakeCrcTable()
    {
        uint[] table = new uint[256];

        for (uint n = 0; n < 256; ++n)
        {
            uint c = n;
            for (int k = 0; k < 8; ++k)
            {
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            table[n] = c;
        }

        return table;
    }

    static uint[] _crcTable = MakeCrcTable();

    Stream _stream;
    byte[] _key;
    long _position;
    uint _crc = 0xFFFFFFFF;
}
