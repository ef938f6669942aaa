/*
 * A decimal save value written as its type byte and the 16 bytes BinaryWriter uses for a decimal.
 */
using System.IO;

public class SaveNumber : SaveValue, IBinarizable
{
    // decimal holds ints, DateTime/TimeSpan ticks and floats without loss
    public decimal Value { get; set; }

    public SaveNumber() { }

    public SaveNumber(decimal val)
    {
        Value = val;
    }

    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write((byte)SaveObjectHeader.TypeEnum.Number);

        writer.Write(Value);
    }

    public void ReadBinary(BinaryReader reader)
    {
        // No type byte here: ReadValue read it.
        Value = reader.ReadDecimal();
    }
}
