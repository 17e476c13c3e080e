/*
 * Value type that pairs a token kind from TokenParser.Tokens with its text; assigning a Token
 * copies both fields.
 */
namespace MathParserNet
{
    struct Token
    {
        public TokenParser.Tokens TokenName;
        public string TokenValue;
        public Token(TokenParser.Tokens name, string value)
        {
            this.TokenName = name;
            this.TokenValue = value;
        }
    }
}
