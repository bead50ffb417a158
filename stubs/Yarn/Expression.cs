// Stand-in for the Yarn dialogue engine (Yarn): the expressions of <<set>> and <<if>> - numbers,
// strings, true/false, $variables, + - * /, comparisons, and/or/not and parentheses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Yarn
{
    internal class Expression
    {
        static readonly Regex tokenPattern = new Regex(@"\s*(""[^""]*""|\d+(\.\d+)?|\$?\w+|==|!=|<=|>=|&&|\|\||[-+*/()<>!])");

        readonly List<string> tokens = new List<string>();
        readonly VariableStorage storage;
        int position;

        Expression(string text, VariableStorage storage)
        {
            this.storage = storage;
            foreach (Match match in tokenPattern.Matches(text))
            {
                tokens.Add(match.Groups[1].Value);
            }
        }

        internal static Value Evaluate(string text, VariableStorage storage)
        {
            // Leftover tokens are never checked. For example, "5 % 2" tokenizes as 5 and 2,
            // because % matches no pattern and Yarn's remainder operator is absent, so the result
            // is 5.
            return new Expression(text, storage).Or();
        }

        string Peek
        {
            get { return position < tokens.Count ? tokens[position] : null; }
        }

        bool Accept(params string[] options)
        {
            if (Array.IndexOf(options, Peek) < 0)
            {
                return false;
            }
            position++;
            return true;
        }

        Value Or()
        {
            var left = And();
            while (Accept("or", "||"))
            {
                var right = And();
                left = new Value(left.AsBool || right.AsBool);
            }
            return left;
        }

        Value And()
        {
            var left = Not();
            while (Accept("and", "&&"))
            {
                var right = Not();
                left = new Value(left.AsBool && right.AsBool);
            }
            return left;
        }

        Value Not()
        {
            return Accept("not", "!") ? new Value(!Not().AsBool) : Compare();
        }

        Value Compare()
        {
            var left = Sum();
            var op = Peek;
            // Yarn's word forms eq, neq, gt, lt, gte and lte are absent, so "$a gt 1" stops here
            // and yields $a.
            if (!Accept("==", "is", "!=", "<", ">", "<=", ">="))
            {
                return left;
            }
            var right = Sum();
            if (op == "==" || op == "is" || op == "!=")
            {
                var numbers = left.BackingValue is float && right.BackingValue is float;
                var equal = numbers ? left.AsNumber == right.AsNumber : Equals(left.BackingValue, right.BackingValue);
                return new Value(equal == (op != "!="));
            }
            var l = left.AsNumber;
            var r = right.AsNumber;
            return new Value(op == "<" ? l < r : op == ">" ? l > r : op == "<=" ? l <= r : l >= r);
        }

        Value Sum()
        {
            var left = Product();
            for (var op = Peek; Accept("+", "-"); op = Peek)
            {
                var right = Product();
                left = op == "+" && (left.BackingValue is string || right.BackingValue is string)
                    ? new Value(left.AsString + right.AsString)
                    : new Value(op == "+" ? left.AsNumber + right.AsNumber : left.AsNumber - right.AsNumber);
            }
            return left;
        }

        Value Product()
        {
            var left = Unary();
            for (var op = Peek; Accept("*", "/"); op = Peek)
            {
                var right = Unary();
                left = new Value(op == "*" ? left.AsNumber * right.AsNumber : left.AsNumber / right.AsNumber);
            }
            return left;
        }

        Value Unary()
        {
            return Accept("-") ? new Value(-Unary().AsNumber) : Primary();
        }

        Value Primary()
        {
            var token = Peek;
            position++;
            if (token == "(")
            {
                var inner = Or();
                Accept(")");
                return inner;
            }
            if (token == null)
            {
                throw new FormatException("Expression ends too early");
            }
            if (token.StartsWith("\""))
            {
                return new Value(token.Trim('"'));
            }
            if (token.StartsWith("$"))
            {
                return storage.GetValue(token);
            }
            if (token == "true" || token == "false")
            {
                return new Value(token == "true");
            }
            // Other bare words, such as null or a function name, reach float.Parse and throw
            // FormatException, so Yarn calls like visited("Start") fail here.
            return new Value(float.Parse(token, CultureInfo.InvariantCulture));
        }
    }
}
