/*
 * Pairs a token with an integer index, both settable after construction through public properties.
 */
namespace MathParserNet
{
    class PeekToken
    {
        public int TokenIndex { get; set; }
        public Token TokenPeek { get; set; }
        public PeekToken(int index, Token value)
        {
            TokenIndex = index;
            TokenPeek = value;
        }
    }
}
