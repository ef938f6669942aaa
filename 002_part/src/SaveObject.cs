/*
 * Maps string keys to save values; it writes its type byte, the entry count and each key with its
 * value, and reading restores the entries.
 */
using System.Collections.Generic;
using System.IO;

public class SaveObject : SaveValue, IBinarizable
{
    // a missing key reads as null
    public SaveValue this[string key]
    {
        get
        {
            SaveValue val;
            _values.TryGetValue(key, out val);
            return val;
        }

        // Setting an existing key replaces its value.
        set { _values[key] = value; }
    }

    public bool Has(string key)
    {
        return _values.ContainsKey(key);
    }

    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write((byte)SaveObjectHeader.TypeEnum.Object);

        writer.Write(_values.Count);
        foreach (KeyValuePair<string, SaveValue> pair in _values)
        {
            writer.Write(pair.Key);
            ((IBinarizable)pair.Value).WriteBinary(writer);
        }
    }

    public void ReadBinary(BinaryReader reader)
    {
        // Expects ReadValue to have consumed the type byte; a key repeated in the data keeps its
        // last value.
        int count = reader.ReadInt32();
        for (int i = 0; i < count; ++i)
        {
            string key = reader.ReadString();
            _values[key] = ReadValue(reader);
        }
    }

    Dictionary<string, SaveValue> _values = new Dictionary<string, SaveValue>();
}
