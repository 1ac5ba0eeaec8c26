/*
 * Declares comparison kinds, including null tests, and the And and Or connectives; each member's
 * value follows declaration order from zero.
 */
namespace PelriTro
{
    public enum Conditional
    {
        Equal,
        NotEqual,
        Bigger,
        BiggerEqual,
        Smaller,
        SmallerEQual,
        Null,
        NotNull
    }

    public enum Logical
    {
        And,
        Or
    }
}
