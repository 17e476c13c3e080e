namespace MathParserNet
{
    /// <summary>
    /// The result of Parser.Simplify; ReturnType says whether IntValue or DoubleValue holds it.
    /// </summary>
    public class SimplificationReturnValue
    {
        public ReturnType ReturnType { get; set; }
        public double DoubleValue { get; set; }
        public int IntValue { get; set; }
    }
}
