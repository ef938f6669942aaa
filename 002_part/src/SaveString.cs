/*
 * A string save value written as its type byte and BinaryWriter's length-prefixed string; a null
 * Value cannot be written.
 */
using System.IO;

public class SaveString : SaveValue, IBinarizable
{
    public string Value { get; set; }

    public SaveString() { }

    public SaveString(string val)
    {
        Value = val;
    }

    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write((byte)SaveObjectHeader.TypeEnum.String);

        writer.Write(Value);
    }

    public void ReadBinary(BinaryReader reader)
    {
        Value = reader.ReadString();
    }
}
