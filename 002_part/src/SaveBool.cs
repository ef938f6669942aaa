/*
 * Boxes a bool for the save format, with implicit conversions both ways.
 */
using System.IO;

public class SaveBool : SaveValue, IBinarizable
{
    public bool Value { get; set; }

    public SaveBool() { }

    public SaveBool(bool val)
    {
        Value = val;
    }

    public void WriteBinary(BinaryWriter writer)
    {
        // A type byte precedes the value, but ReadBinary reads only the value, so that byte must
        // be consumed before ReadBinary is called.
        writer.Write((byte)SaveObjectHeader.TypeEnum.Bool);

        writer.Write(Value);
    }

    public void ReadBinary(BinaryReader reader)
    {
        Value = reader.ReadBoolean();
    }

    public static implicit operator SaveBool(bool val)
    {
        return new SaveBool(val);
    }

    public static implicit operator bool(SaveBool val)
    {
        return val.Value;
    }
}
