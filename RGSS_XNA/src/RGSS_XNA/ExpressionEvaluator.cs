/*
 * Evaluates an expression string with the MathParserNet parser, resolving names through the caller
 * object and a global type. The result is boxed as a double or an int, according to the return
 * type the parser reports.
 */
using System;
using MathParserNet;
using System.Text.RegularExpressions;

namespace RGSS_XNA {
	public static class ExpressionEvaluator {
		private static Regex reg_root_element = new Regex(@"^\w+");
		private static Regex reg_deeper_members = new Regex(@"\.(\w+)");
		private static Regex reg_params = new Regex(@"[\(,\,](-?\d+)");
		private static Parser _parser = new Parser();

		public static object eval(string script, object caller, Type global_type) {
			SimplificationReturnValue result = _parser.Simplify(script, caller, global_type);
			return result.ReturnType == ReturnType.Double ? (object)result.DoubleValue : result.IntValue;
		}
	}
}
