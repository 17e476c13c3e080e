using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MathParserNet
{
    /// <summary>
    /// Evaluates one script line: numbers, + - * / % and parentheses, comparisons, not/and/or,
    /// and names with .member chains and arguments, looked up by reflection on the caller and
    /// then among the static members of the global type. A leading $ and a trailing ? of a name are
    /// dropped, so "$game_player.moving?" reads Globals.game_player.moving.
    /// </summary>
    public class Parser
    {
        private static string[][] levels = {
            new[] { "||" }, new[] { "&&" }, new[] { "==", "!=", "<", "<=", ">", ">=" }, new[] { "+", "-" }, new[] { "*", "/", "%" } };
        private TokenParser tokens;
        private string script;
        private object caller;
        private Type global_type;

        /// <summary>
        /// The line is parsed whole before anything runs, so a malformed line calls nothing; and/or
        /// skip their right side as in Ruby. True and false come back as the Integers 1 and 0,
        /// other numbers as Integer or Double, and anything else (a void call) as 0.
        /// </summary>
        public SimplificationReturnValue Simplify(string script, object caller, Type global_type)
        {
            this.script = script;
            this.caller = caller;
            this.global_type = global_type;
            tokens = new TokenParser(script);
            Func<object> expression = Binary(0);
            if (Peek() == TokenParser.Tokens.RightParen)
                throw new Exception(StringResources.Mismatched_Parenthesis);
            if (Peek() != TokenParser.Tokens.End)
                throw Unparsable();
            object value = expression();
            if (value is bool)
                value = (bool)value ? 1 : 0;
            if (value is int)
                return new SimplificationReturnValue { ReturnType = ReturnType.Integer, IntValue = (int)value, DoubleValue = (int)value };
            if (value is IConvertible && !(value is string))
                return new SimplificationReturnValue { ReturnType = ReturnType.Double, DoubleValue = Convert.ToDouble(value) };
            return new SimplificationReturnValue { ReturnType = ReturnType.Integer };
        }

        private TokenParser.Tokens Peek() { return tokens.Peek().TokenPeek.TokenName; }

        private Exception Unparsable() { return new Exception(string.Format(StringResources.Could_not_parse_this_expression, script)); }

        private Func<object> Binary(int level)
        {
            if (level == levels.Length)
                return Unary();
            Func<object> left = Binary(level + 1);
            while (Peek() == TokenParser.Tokens.Operator && levels[level].Contains(tokens.Peek().TokenPeek.TokenValue))
            {
                string op = tokens.Next().TokenValue;
                Func<object> a = left, b = Binary(level + 1);
                left = () => Apply(op, a, b);
            }
            return left;
        }

        private Func<object> Unary()
        {
            Token token = tokens.Peek().TokenPeek;
            if (token.TokenName == TokenParser.Tokens.Operator && (token.TokenValue == "-" || token.TokenValue == "!"))
            {
                tokens.Next();
                Func<object> operand = Unary();
                if (token.TokenValue == "!")
                    return () => !Truth(operand());
                return () => { object v = operand(); return v is int ? (object)(-(int)v) : -Convert.ToDouble(v); };
            }
            return Primary();
        }

        private Func<object> Primary()
        {
            Token token = tokens.Next();
            switch (token.TokenName)
            {
                case TokenParser.Tokens.Number:
                    object number = token.TokenValue.Contains(".") ? (object)double.Parse(token.TokenValue, CultureInfo.InvariantCulture) : int.Parse(token.TokenValue);
                    return () => number;
                case TokenParser.Tokens.LeftParen:
                    Func<object> inner = Binary(0);
                    if (tokens.Next().TokenName != TokenParser.Tokens.RightParen)
                        throw new Exception(StringResources.Mismatched_Parenthesis);
                    return inner;
                case TokenParser.Tokens.Name:
                    Func<object> value = Member(null, token.TokenValue);
                    while (Peek() == TokenParser.Tokens.Dot)
                    {
                        tokens.Next();
                        token = tokens.Next();
                        if (token.TokenName != TokenParser.Tokens.Name)
                            throw Unparsable();
                        value = Member(value, token.TokenValue);
                    }
                    return value;
            }
            throw Unparsable();
        }

        /// <summary>
        /// A member of what owner gives, or of the caller or the global type when owner is null;
        /// the arguments in brackets are parsed here and the call is made when the line runs.
        /// </summary>
        private Func<object> Member(Func<object> owner, string name)
        {
            string member = name.TrimStart('$').TrimEnd('?');
            List<Func<object>> args = null;
            if (Peek() == TokenParser.Tokens.LeftParen)
            {
                tokens.Next();
                args = new List<Func<object>>();
                if (Peek() != TokenParser.Tokens.RightParen)
                    do args.Add(Binary(0)); while (Peek() == TokenParser.Tokens.Comma && tokens.Next().TokenName == TokenParser.Tokens.Comma);
                if (tokens.Next().TokenName != TokenParser.Tokens.RightParen)
                    throw new Exception(StringResources.Mismatched_Parenthesis);
            }
            return () =>
            {
                object target = owner == null ? caller : owner();
                object[] values = args == null ? null : args.Select(arg => arg()).ToArray();
                ScriptCallInfo call = Find(target.GetType(), BindingFlags.Instance | BindingFlags.Static, member, values);
                if (call == null && owner == null)
                {
                    target = null;
                    call = Find(global_type, BindingFlags.Static, member, values);
                }
                if (call == null)
                    throw new Exception(string.Format(args == null ? StringResources.Undefined_Variable : StringResources.No_such_function_defined, name));
                if (call.info is FieldInfo)
                    return ((FieldInfo)call.info).GetValue(target);
                if (call.info is PropertyInfo)
                    return ((PropertyInfo)call.info).GetValue(target, null);
                ParameterInfo[] parameters = ((MethodInfo)call.info).GetParameters();
                for (int i = 0; i < parameters.Length; i++)
                    call.parameters[i] = Convert.ChangeType(call.parameters[i], parameters[i].ParameterType);
                return ((MethodInfo)call.info).Invoke(target, call.parameters);
            };
        }

        /// <summary>
        /// Without brackets a name is a field, a property or a method without parameters (as in
        /// Ruby); with them, a method taking that many arguments.
        /// </summary>
        private static ScriptCallInfo Find(Type type, BindingFlags flags, string member, object[] values)
        {
            foreach (MemberInfo info in type.GetMember(member, MemberTypes.Field | MemberTypes.Property | MemberTypes.Method, flags | BindingFlags.Public | BindingFlags.FlattenHierarchy))
            {
                MethodInfo method = info as MethodInfo;
                if (method != null ? method.GetParameters().Length == (values ?? new object[0]).Length : values == null)
                    return new ScriptCallInfo { info = info, parameters = values ?? new object[0] };
            }
            return null;
        }

        private static bool Truth(object value)
        {
            return value is bool ? (bool)value : value is IConvertible && !(value is string) ? Convert.ToDouble(value) != 0 : value != null;
        }

        private static object Apply(string op, Func<object> a, Func<object> b)
        {
            if (op == "&&")
                return Truth(a()) && Truth(b());
            if (op == "||")
                return Truth(a()) || Truth(b());
            object x = a(), y = b();
            if (op == "==" || op == "!=")
                return (x is IConvertible && y is IConvertible && !(x is string) && !(y is string) ? Convert.ToDouble(x) == Convert.ToDouble(y) : Equals(x, y)) == (op == "==");
            double u = Convert.ToDouble(x), v = Convert.ToDouble(y);
            switch (op)
            {
                case "<": return u < v;
                case "<=": return u <= v;
                case ">": return u > v;
                case ">=": return u >= v;
            }
            double result = op == "+" ? u + v : op == "-" ? u - v : op == "*" ? u * v : op == "/" ? u / v : u % v;
            // Two Integers give an Integer, and / then truncates as in C#.
            return x is int && y is int ? (object)(int)result : result;
        }
    }
}
