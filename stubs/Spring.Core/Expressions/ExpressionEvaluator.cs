// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Expressions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Text;

    using Spring.Core.TypeResolution;
    using Spring.Objects;

    /// <summary>
    /// Evaluates a small expression language: string literals in single quotes ('' escapes a
    /// quote), integer, boolean and null literals, static members of a type named by a
    /// registered alias or its full name (Type.Member, Type.Method(args)), and members of the
    /// values those yield.
    /// </summary>
    public static class ExpressionEvaluator
    {
        /// <summary>The root object is not read: the expressions name no member of one.</summary>
        public static object GetValue(object root, string expression)
        {
            return new Parser(expression).Evaluate();
        }

        /// <summary>A type named in the expression, whose static members come next.</summary>
        private sealed class StaticTarget
        {
            public readonly Type Type;

            public StaticTarget(Type type)
            {
                Type = type;
            }
        }

        private sealed class Parser
        {
            private readonly string text;
            private int pos;

            public Parser(string text)
            {
                this.text = text;
            }

            public object Evaluate()
            {
                object value = ParseExpression();
                SkipWhitespace();
                if (pos < text.Length)
                    throw Error("unexpected '" + text[pos] + "'");
                return Unwrap(value);
            }

            private object ParseExpression()
            {
                SkipWhitespace();
                object value = ParsePrimary();
                SkipWhitespace();
                while (Peek() == '.')
                {
                    pos++;
                    SkipWhitespace();
                    string member = ReadIdentifier();
                    SkipWhitespace();
                    value = AccessMember(value, member);
                    SkipWhitespace();
                }
                return value;
            }

            private object ParsePrimary()
            {
                char c = Peek();
                if (c == '\'')
                    return ReadString();
                if (char.IsDigit(c) || (c == '-' && pos + 1 < text.Length && char.IsDigit(text[pos + 1])))
                    return ReadNumber();
                if (!IsIdentifierStart(c))
                    throw Error(c == '\0' ? "unexpected end of expression" : "unexpected '" + c + "'");

                int start = pos;
                string first = ReadIdentifier();
                string lower = first.ToLowerInvariant();
                if (lower == "true")
                    return true;
                if (lower == "false")
                    return false;
                if (lower == "null")
                    return null;

                // The longest dotted prefix that names a type; a segment followed by '(' is a
                // method name and cannot be part of it.
                List<string> segments = new List<string>();
                List<int> ends = new List<int>();
                segments.Add(first);
                ends.Add(pos);
                while (pos + 1 < text.Length && text[pos] == '.' && IsIdentifierStart(text[pos + 1]))
                {
                    pos++;
                    segments.Add(ReadIdentifier());
                    ends.Add(pos);
                }
                for (int count = segments.Count; count >= 1; count--)
                {
                    int end = ends[count - 1];
                    if (end < text.Length && text[end] == '(')
                        continue;
                    Type type = TypeResolver.TryResolve(string.Join(".", segments.GetRange(0, count).ToArray()));
                    if (type != null)
                    {
                        pos = end;
                        return new StaticTarget(type);
                    }
                }
                pos = start;
                throw Error("unknown identifier '" + first + "': it is neither a registered type alias nor a type name");
            }

            /// <summary>A static member of the type the target names, or a member of a value.</summary>
            private object AccessMember(object target, string member)
            {
                StaticTarget staticTarget = target as StaticTarget;
                if (target == null)
                    throw Error("cannot read '" + member + "' of a null value");
                Type type = staticTarget != null ? staticTarget.Type : target.GetType();
                object instance = staticTarget != null ? null : target;
                BindingFlags flags = BindingFlags.Public | BindingFlags.FlattenHierarchy
                    | (staticTarget != null ? BindingFlags.Static : BindingFlags.Instance);

                if (Peek() == '(')
                    return Invoke(type, instance, member, ParseArguments(), flags);

                PropertyInfo property = type.GetProperty(member, flags);
                if (property != null && property.CanRead)
                    return property.GetValue(instance, null);
                FieldInfo field = type.GetField(member, flags);
                if (field != null)
                    return field.GetValue(instance);
                throw Error("type '" + type.FullName + "' has no public " + (staticTarget != null ? "static " : "")
                    + "property or field named '" + member + "'");
            }

            private object Invoke(Type type, object instance, string name, object[] arguments, BindingFlags flags)
            {
                MethodInfo best = null;
                object[] bestArguments = null;
                int bestScore = -1;
                foreach (MethodInfo method in type.GetMethods(flags))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (method.Name != name || method.IsGenericMethodDefinition || parameters.Length != arguments.Length)
                        continue;
                    object[] converted = new object[arguments.Length];
                    int score = 0;
                    try
                    {
                        for (int i = 0; i < arguments.Length; i++)
                        {
                            Type parameterType = parameters[i].ParameterType;
                            if (arguments[i] == null || parameterType.IsInstanceOfType(arguments[i]))
                                score++;
                            converted[i] = TypeConversion.Convert(arguments[i], parameterType);
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (score > bestScore)
                    {
                        best = method;
                        bestArguments = converted;
                        bestScore = score;
                    }
                }
                if (best == null)
                    throw Error("type '" + type.FullName + "' has no public " + (instance == null ? "static " : "")
                        + "method '" + name + "' that takes " + arguments.Length + " argument(s) of the given types");
                try
                {
                    return best.Invoke(instance, bestArguments);
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException ?? ex).Throw();
                    throw;
                }
            }

            private object[] ParseArguments()
            {
                List<object> arguments = new List<object>();
                pos++;
                SkipWhitespace();
                if (Peek() == ')')
                {
                    pos++;
                    return arguments.ToArray();
                }
                while (true)
                {
                    arguments.Add(Unwrap(ParseExpression()));
                    SkipWhitespace();
                    char c = Peek();
                    pos++;
                    if (c == ')')
                        return arguments.ToArray();
                    if (c != ',')
                    {
                        pos--;
                        throw Error(c == '\0' ? "missing ')'" : "expected ',' or ')' but found '" + c + "'");
                    }
                }
            }

            private string ReadString()
            {
                StringBuilder builder = new StringBuilder();
                int start = pos;
                pos++;
                while (pos < text.Length)
                {
                    char c = text[pos++];
                    if (c != '\'')
                        builder.Append(c);
                    else if (pos < text.Length && text[pos] == '\'')
                    {
                        builder.Append('\'');
                        pos++;
                    }
                    else
                        return builder.ToString();
                }
                pos = start;
                throw Error("unterminated string literal");
            }

            private object ReadNumber()
            {
                int start = pos++;
                while (pos < text.Length && char.IsDigit(text[pos]))
                    pos++;
                // Only a run of decimal digits with an optional leading minus is read here, as an
                // int, so a literal outside the int range throws OverflowException; Spring.NET's
                // own expression parser also reads real literals such as 3.14, which in this stub
                // stop at the '.' and fail as a member access on an int.
                return int.Parse(text.Substring(start, pos - start), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            }

            private string ReadIdentifier()
            {
                if (!IsIdentifierStart(Peek()))
                    throw Error("expected a name");
                int start = pos;
                while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_'))
                    pos++;
                return text.Substring(start, pos - start);
            }

            private static bool IsIdentifierStart(char c)
            {
                return char.IsLetter(c) || c == '_';
            }

            private static object Unwrap(object value)
            {
                StaticTarget staticTarget = value as StaticTarget;
                return staticTarget != null ? staticTarget.Type : value;
            }

            private char Peek()
            {
                return pos < text.Length ? text[pos] : '\0';
            }

            private void SkipWhitespace()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                    pos++;
            }

            private InvalidOperationException Error(string message)
            {
                return new InvalidOperationException("Cannot evaluate expression '" + text + "' at position " + pos + ": " + message + ".");
            }
        }
    }
}
