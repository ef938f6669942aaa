public class SaveObjectHeader
{
    // the type byte written in front of every value
    public enum TypeEnum
    {
        Invalid,
        Object,
        Array,
        String,
        Number,
        Bool
    }
}
