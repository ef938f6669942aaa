/*
 * Serializes a save game, made of a version number, a properties object and a root object, to and
 * from files under the app's persistent data path. A file holds a four-byte signature, a four-byte
 * CRC slot, then the payload written through a SaveStream built with CurrentKey. The CRC the
 * stream reports is XORed with CurrentCrcKey and written back into the slot. Loading checks the
 * signature and CRC before decoding, and returns null rather than throwing on failure. GetRawBytes
 * and FromRawBytes handle the payload in memory without the signature, CRC or SaveStream.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

public class SaveDocument : IBinarizable
{
    /// <summary>
    /// CurrentVersion is stamped into new documents; CurrentCrcKey must match the value used when
    /// saving, or the CRC check on load fails.
    /// </summary>
    public static int CurrentVersion = 0;
    public static byte[] CurrentKey = new byte[1];
    public static UInt32 CurrentCrcKey = 0;
    public static string SaveFolder
    {
        get { return _saveFolder; }
        set { _saveFolder = value; }
    }

    public SaveObject Root { get; set; }
    public int Version { get; set; }
    public SaveObject Properties { get; set; }

    static string  _saveFolder = String.Empty;

    /// <summary>
    /// An empty SaveFolder places files directly in the persistent data path; otherwise they go in
    /// that subfolder, which this method does not create.
    /// </summary>
    public static string GetSavePath()
    {
        string savePath = String.Empty;

        if (_saveFolder.Equals(String.Empty))
        {
            savePath = Application.persistentDataPath;
        }
        else
        {
            savePath = Application.persistentDataPath + "/" + _saveFolder;
        }
        
        return savePath;
    }

    /// <summary>
    /// A new document takes CurrentVersion; loading overwrites it with the stored value.
    /// </summary>
    public SaveDocument()
    {
        Version = CurrentVersion;
        Properties = new SaveObject();
        Root = new SaveObject();
    }

    public SaveDocument(SaveObject root)
    {
        Version = CurrentVersion;
        Properties = new SaveObject();
        Root = root;
    }

    public bool Save(string filename)
    {
        return SaveToBinary(filename);
    }

    public static SaveDocument Load(string filename)
    {
        return Load(filename, false);
    }
    
    public static SaveDocument Load(string filename, bool onlyReadProperties)
    {
        return LoadFromBinary(filename, onlyReadProperties);
    }

    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write(Version);
        Properties.WriteBinary(writer);
        Root.WriteBinary(writer);
    }

    /// <summary>
    /// Mirrors WriteBinary's order: version, then properties, then root.
    /// </summary>
    public void ReadBinary(BinaryReader reader)
    {
        Version = reader.ReadInt32();
        //just read 0 element header byte(prevents having to write special code to check) - we don't need to preserve this type of data
        reader.ReadByte();
        Properties.ReadBinary(reader);
        // When only properties are wanted, Root stays the empty object from the constructor.
        if (_onlyReadProperties)
        {
            return;
        }
        //just read 0 element header byte(prevents having to write special code to check) - we don't need to preserve this type of data                                                 
        reader.ReadByte();
        Root.ReadBinary(reader);
    }

    /// <summary>
    /// Static, so it carries the mode from LoadFromBinary or FromRawBytes into ReadBinary; each of
    /// them sets it just before reading.
    /// </summary>
    private static bool _onlyReadProperties = false;

    public static byte[] BinaryTag = new byte[] { (byte)'G', (byte)'L', (byte)'U', (byte)'1' };

    public bool SaveToBinary(string filename)
    {
        string fullFilename = GetSavePath() + "/"+ filename;

        Debug.Log("Saving to " + fullFilename);

        try
        {
            // open the file
            using (FileStream file = File.Create(fullFilename))
            {                
                // add the signature
                file.Write(BinaryTag, 0, 4);

                // add the checksum placeholder
                uint crc = 0;
                // Placeholder bytes hold the slot until the real CRC is known after the payload.
                byte[] crcData = new byte[4];
                file.Write(crcData, 0, crcData.Length);
                    
                // create a stream that computes a CRC
                using (SaveStream crcStream = new SaveStream(file, CurrentKey))
                {
                    // create a writer
                    using (BinaryWriter writer = new BinaryWriter(crcStream))
                    {
                        // write the data
                        WriteBinary(writer);
                    }

                    // get the crc
                    crc = crcStream.Crc;
                    // Read after the writer is disposed, so every payload byte has gone through
                    // the stream first.
                    crcData = BitConverter.GetBytes(crc ^ CurrentCrcKey);
                }
               
                // seek back to the beginning
                file.Seek(4, SeekOrigin.Begin);

                // write the crc
                file.Write(crcData, 0, crcData.Length);
            }
        }
        catch (Exception saveError)
        {
            Debug.LogError("Error writing savegame: " + saveError.Message);
            return false;
        }

        return true;
    }

    public static SaveDocument LoadFromBinary(string filename)
    {
        return LoadFromBinary(filename, false);
    }
    
    public static SaveDocument LoadFromBinary(string filename, bool onlyReadProperties)
    {
        string fullFilename = GetSavePath() + "/" + filename;

        // A missing file is not an error: it is logged and null is returned.
        if (!File.Exists(fullFilename))
        {
            Debug.Log("Save not found: " + fullFilename);
            return null;
        }

        Debug.Log("Loading from " + fullFilename);

        SaveDocument doc = new SaveDocument();

        try
        {
            // open the file
            using (FileStream file = File.OpenRead(fullFilename))
            {                
                // read the signature
                byte[] tag = new byte[4];
                file.Read(tag, 0, 4);

                // A wrong signature returns null without logging.
                if (!tag.SequenceEqual(BinaryTag))
                {
                    return null;
                }

                // read the crc
                byte[] crcData = new byte[4];
                file.Read(crcData, 0, 4);
                // Reverses the XOR applied in SaveToBinary to recover the stored CRC.
                uint expectedCrc = BitConverter.ToUInt32(crcData, 0) ^ CurrentCrcKey;
                
                // Compared with SaveStream.GetCrc on the open file; any mismatch returns null
                // before decoding.
                uint actualCrc = SaveStream.GetCrc(file);
                if (expectedCrc != actualCrc)
                {
                    return null;
                }

                // create a stream that computes a CRC
                using (SaveStream crcStream = new SaveStream(file, CurrentKey))
                {
                    // create a reader
                    using (BinaryReader reader = new BinaryReader(crcStream))
                    {
                        // read the data
                        _onlyReadProperties = onlyReadProperties;
                        // ReadBinary sees the properties-only mode through the static flag set
                        // just above.
                        doc.ReadBinary(reader);
                    }
                }
            }
        }
        catch (Exception saveError)
        {
            // Any exception while reading, including from truncated data, yields null.
            Debug.LogError("Error reading savegame: " + saveError.Message);
            return null;
        }

        return doc;
    }

    /// <summary>
    /// Payload only, with no signature, CRC or SaveStream, unlike SaveToBinary.
    /// </summary>
    public byte[] GetRawBytes()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                WriteBinary(writer);
            }

            return stream.GetBuffer();
        }
    }
    
    /// <summary>
    /// Resets the static flag so a full document is always read.
    /// </summary>
    public static SaveDocument FromRawBytes(byte[] data)
    {
        using (MemoryStream stream = new MemoryStream(data))
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                _onlyReadProperties = false;
                SaveDocument doc = new SaveDocument();
                doc.ReadBinary(reader);
                return doc;
            }
        }
    }
}
