/*
 * Tells which field of a SimplificationReturnValue holds the Parser result.
 */
namespace MathParserNet
{
    public enum ReturnType
    {
        Integer,
        Double
    }
}
