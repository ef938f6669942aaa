/*
 * Base of the save tree: a reader that picks the subclass from a leading type byte, plus implicit
 * conversions between int, bool and string and their save value types. The conversions back cast
 * to the one expected subclass. Reading a value as the wrong type throws InvalidCastException, and
 * reading a missing (null) value throws NullReferenceException.
 */
using System.IO;

public abstract class SaveValue
{
    // reads the type byte, then the value's own data
    public static SaveValue ReadValue(BinaryReader reader)
    {
        SaveValue val;

        switch ((SaveObjectHeader.TypeEnum)reader.ReadByte())
        {
            case SaveObjectHeader.TypeEnum.Object: val = new SaveObject(); break;
            case SaveObjectHeader.TypeEnum.Array: val = new SaveArray(); break;
            case SaveObjectHeader.TypeEnum.String: val = new SaveString(); break;
            case SaveObjectHeader.TypeEnum.Number: val = new SaveNumber(); break;
            case SaveObjectHeader.TypeEnum.Bool: val = new SaveBool(); break;
            // Invalid (zero) and any byte beyond Bool end the read here.
            default: throw new InvalidDataException("Unknown save value type");
        }

        ((IBinarizable)val).ReadBinary(reader);
        return val;
    }

    public static implicit operator SaveValue(int val)
    {
        return new SaveNumber(val);
    }

    public static implicit operator SaveValue(bool val)
    {
        return new SaveBool(val);
    }

    public static implicit operator SaveValue(string val)
    {
        return new SaveString(val);
    }

    public static implicit operator int(SaveValue val)
    {
        return (int)((SaveNumber)val).Value;
    }

    public static implicit operator bool(SaveValue val)
    {
        return ((SaveBool)val).Value;
    }

    public static implicit operator string(SaveValue val)
    {
        return ((SaveString)val).Value;
    }
}
