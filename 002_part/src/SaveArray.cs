/*
 * An ordered list of save values that writes its type byte, its count and then each element in
 * turn, and reads them back the same way.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class SaveArray : SaveValue, IBinarizable, IEnumerable
{
    public SaveValue this[int index]
    {
        get { return _values[index]; }
    }

    public void Add(SaveValue val)
    {
        _values.Add(val);
    }

    public IEnumerator GetEnumerator()
    {
        return _values.GetEnumerator();
    }

    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write((byte)SaveObjectHeader.TypeEnum.Array);

        writer.Write(_values.Count);
        foreach (SaveValue val in _values)
        {
            ((IBinarizable)val).WriteBinary(writer);
        }
    }

    public void ReadBinary(BinaryReader reader)
    {
        // ReadValue has already consumed the type byte; reading appends, so it expects a new,
        // empty array.
        int count = reader.ReadInt32();
        for (int i = 0; i < count; ++i)
        {
            _values.Add(ReadValue(reader));
        }
    }

    List<SaveValue> _values = new List<SaveValue>();
}
