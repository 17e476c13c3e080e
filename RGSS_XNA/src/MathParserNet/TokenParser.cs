/*
 * Splits a script line into tokens all at once with one regular expression, then the parser reads
 * them in order through Peek and Next. Reading past the end gives an End token rather than
 * failing.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MathParserNet
{
    /// <summary>
    /// Splits a script line into tokens; a name may start with $ and end with ? as in the event
    /// scripts ("$game_player.moving?").
    /// </summary>
    class TokenParser
    {
        public enum Tokens { Number, Name, Operator, LeftParen, RightParen, Comma, Dot, End }

        /// <summary>
        /// \G anchors each match where the last one ended, so the first character no token fits
        /// stops matching. Two-character operators come before single ones, so "&lt;=" stays one
        /// token.
        /// </summary>
        private static Regex reg_token = new Regex(@"\G\s*(?:(?<Number>\d+(?:\.\d+)?)|(?<Name>\$?[A-Za-z_]\w*\??)|(?<Operator>==|!=|<=|>=|&&|\|\||[-+*/%<>!])|(?<LeftParen>\()|(?<RightParen>\))|(?<Comma>,)|(?<Dot>\.))");
        private List<Token> tokens = new List<Token>();
        private int index;

        public TokenParser(string text)
        {
            int position = 0;
            for (Match m = reg_token.Match(text); m.Success; m = m.NextMatch())
            {
                // Only one named group succeeds per match, so each match adds one token.
                foreach (Tokens name in System.Enum.GetValues(typeof(Tokens)))
                    if (name != Tokens.End && m.Groups[name.ToString()].Success)
                        tokens.Add(new Token(name, m.Groups[name.ToString()].Value));
                position = m.Index + m.Length;
            }
            // Anything besides spaces left after the last match is rejected.
            if (text.Substring(position).Trim() != "")
                throw new System.Exception(string.Format(StringResources.Could_not_parse_this_expression, text));
        }

        public PeekToken Peek()
        {
            // Peek never advances.
            return new PeekToken(index, index < tokens.Count ? tokens[index] : new Token(Tokens.End, ""));
        }

        public Token Next()
        {
            Token token = Peek().TokenPeek;
            index++;
            return token;
        }
    }
}
