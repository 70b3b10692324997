// Part of the stand-in for NVelocity (in stubs/), replacing the real library, which no registry
// here serves: the parser and renderer of the Velocity language's core.
namespace NVelocity.Runtime
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using NVelocity.Context;

    /// <summary>A parsed piece of a template, rendered against a context.</summary>
    internal delegate void Node(IContext context, TextWriter writer);

    /// <summary>
    /// Parses $name, ${name}, $!name, $name.Property (chained), #set($name = value),
    /// #if(value)/#else/#end and #foreach($item in value)/#end. A reference that is not set
    /// renders as written, or as nothing with "!". Values are references and "text" (whose
    /// references are rendered); #if holds when its value is neither null nor false. A directive
    /// alone on its line takes the whole line with it. Any other $ or # is text.
    /// </summary>
    internal sealed class TemplateParser
    {
        private static readonly Regex SetArguments = new Regex(@"^\s*\$\{?(\w+)\}?\s*=(.*)$", RegexOptions.Singleline);
        private static readonly Regex ForeachArguments = new Regex(@"^\s*\$\{?(\w+)\}?\s+in\s+(.*)$", RegexOptions.Singleline);
        private static readonly string[] Directives = { "set", "if", "else", "end", "foreach" };

        private readonly string text;
        private readonly string logTag;
        private int pos;

        private TemplateParser(string text, string logTag)
        {
            this.text = text;
            this.logTag = logTag;
        }

        public static Node Parse(string text, string logTag)
        {
            TemplateParser parser = new TemplateParser(text, logTag);
            List<Node> nodes = new List<Node>();
            string stop = parser.ParseBlock(nodes);
            if (stop != null)
                throw parser.Error("#" + stop + " without #if or #foreach");
            return Sequence(nodes);
        }

        private static Node Sequence(List<Node> nodes)
        {
            return (context, writer) => nodes.ForEach(node => node(context, writer));
        }

        /// <summary>
        /// Reads nodes up to #else, #end or the end of the text, and returns which ("else", "end"
        /// or null).
        /// </summary>
        private string ParseBlock(List<Node> nodes)
        {
            StringBuilder literal = new StringBuilder();
            while (pos < text.Length)
            {
                int start = pos;
                string name = text[pos] == '#' ? ReadDirectiveName() : null;
                if (name == null)
                {
                    bool silent = false;
                    string[] path = text[pos] == '$' ? ReadReference(out silent) : null;
                    if (path == null)
                    {
                        literal.Append(text[pos++]);
                        continue;
                    }
                    string source = text.Substring(start, pos - start);
                    Flush(literal, nodes);
                    nodes.Add((context, writer) =>
                    {
                        object value = Resolve(context, path);
                        writer.Write(value != null ? value.ToString() : silent ? "" : source);
                    });
                    continue;
                }

                string arguments = name == "else" || name == "end" ? null : ReadArguments();
                TakeLine(start, literal);
                Flush(literal, nodes);
                if (arguments == null)
                    return name;
                nodes.Add(name == "set" ? Set(arguments) : name == "if" ? If(arguments) : Foreach(arguments));
            }
            Flush(literal, nodes);
            return null;
        }

        private static void Flush(StringBuilder literal, List<Node> nodes)
        {
            if (literal.Length == 0)
                return;
            string value = literal.ToString();
            literal.Length = 0;
            nodes.Add((context, writer) => writer.Write(value));
        }

        /// <summary>
        /// When only blanks stand around the directive on its line, drops them and the line's end.
        /// The blanks before it are the last ones copied into literal.
        /// </summary>
        private void TakeLine(int start, StringBuilder literal)
        {
            int lineStart = start == 0 ? 0 : text.LastIndexOf('\n', start - 1) + 1;
            int lineEnd = text.IndexOf('\n', pos);
            if (lineEnd < 0)
                lineEnd = text.Length;
            if (text.Substring(lineStart, start - lineStart).Trim().Length > 0 || text.Substring(pos, lineEnd - pos).Trim().Length > 0)
                return;
            literal.Length -= start - lineStart;
            pos = Math.Min(lineEnd + 1, text.Length);
        }

        /// <summary>
        /// At a '#': the directive's name, leaving pos at its '(' (or after the name for #else and
        /// #end); null, with pos unchanged, when no directive starts here.
        /// </summary>
        private string ReadDirectiveName()
        {
            foreach (string name in Directives)
            {
                int i = pos + 1 + name.Length;
                if (i > text.Length || string.CompareOrdinal(text, pos + 1, name, 0, name.Length) != 0)
                    continue;
                if (name == "else" || name == "end")
                {
                    if (i < text.Length && IsNamePart(text[i]))
                        continue;
                }
                else
                {
                    while (i < text.Length && (text[i] == ' ' || text[i] == '\t'))
                        i++;
                    if (i == text.Length || text[i] != '(')
                        continue;
                }
                pos = i;
                return name;
            }
            return null;
        }

        /// <summary>At a '(': the text up to its matching ')', outside quotes; pos goes past it.</summary>
        private string ReadArguments()
        {
            int depth = 0;
            char quote = '\0';
            for (int i = pos; i < text.Length; i++)
            {
                char c = text[i];
                if (quote != '\0')
                    quote = c == quote ? '\0' : quote;
                else if (c == '"')
                    quote = c;
                else if (c == '(')
                    depth++;
                else if (c == ')' && --depth == 0)
                {
                    string arguments = text.Substring(pos + 1, i - pos - 1);
                    pos = i + 1;
                    return arguments;
                }
            }
            throw Error("a directive's '(' is not closed");
        }

        /// <summary>
        /// At a '$': the names of the reference ($a.b, ${a.b}, $!a), pos going past it; null, with
        /// pos unchanged, when no reference starts here.
        /// </summary>
        private string[] ReadReference(out bool silent)
        {
            int i = pos + 1;
            silent = i < text.Length && text[i] == '!';
            if (silent)
                i++;
            bool braced = i < text.Length && text[i] == '{';
            if (braced)
                i++;
            List<string> path = new List<string>();
            while (i < text.Length && (char.IsLetter(text[i]) || text[i] == '_'))
            {
                int nameStart = i;
                while (i < text.Length && IsNamePart(text[i]))
                    i++;
                path.Add(text.Substring(nameStart, i - nameStart));
                if (i + 1 < text.Length && text[i] == '.' && (char.IsLetter(text[i + 1]) || text[i + 1] == '_'))
                    i++;
                else
                    break;
            }
            if (path.Count == 0 || braced && (i == text.Length || text[i++] != '}'))
                return null;
            pos = i;
            return path.ToArray();
        }

        private static bool IsNamePart(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        private Node Set(string arguments)
        {
            Match match = SetArguments.Match(arguments);
            if (!match.Success)
                throw Error("#set needs ($name = value)");
            string name = match.Groups[1].Value;
            Func<IContext, object> value = Value(match.Groups[2].Value);
            return (context, writer) => context.Put(name, value(context));
        }

        private Node If(string arguments)
        {
            Func<IContext, object> condition = Value(arguments);
            List<Node> then = new List<Node>(), otherwise = new List<Node>();
            string stop = ParseBlock(then);
            if (stop == "else")
                stop = ParseBlock(otherwise);
            if (stop != "end")
                throw Error("#if without #end");
            Node thenNode = Sequence(then), otherwiseNode = Sequence(otherwise);
            return (context, writer) => (IsTrue(condition(context)) ? thenNode : otherwiseNode)(context, writer);
        }

        /// <summary>
        /// Renders the body once per item of the list; a value that is no list renders nothing. The
        /// name gets its former value back after the loop.
        /// </summary>
        private Node Foreach(string arguments)
        {
            Match match = ForeachArguments.Match(arguments);
            if (!match.Success)
                throw Error("#foreach needs ($item in list)");
            string name = match.Groups[1].Value;
            Func<IContext, object> items = Value(match.Groups[2].Value);
            List<Node> body = new List<Node>();
            if (ParseBlock(body) != "end")
                throw Error("#foreach without #end");
            Node bodyNode = Sequence(body);
            return (context, writer) =>
            {
                IEnumerable list = items(context) as IEnumerable;
                if (list == null)
                    return;
                object former = context.Get(name);
                foreach (object item in list)
                {
                    context.Put(name, item);
                    bodyNode(context, writer);
                }
                context.Put(name, former);
            };
        }

        private Func<IContext, object> Value(string source)
        {
            string s = source.Trim();
            if (s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"')
            {
                Node inner = Parse(s.Substring(1, s.Length - 2), logTag);
                return context =>
                {
                    StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
                    inner(context, writer);
                    return writer.ToString();
                };
            }
            TemplateParser reader = new TemplateParser(s, logTag);
            bool silent;
            string[] path = s.StartsWith("$") ? reader.ReadReference(out silent) : null;
            if (path == null || reader.pos != s.Length)
                throw Error("'" + s + "' is no value");
            return context => Resolve(context, path);
        }

        private static bool IsTrue(object value)
        {
            return value != null && !false.Equals(value);
        }

        /// <summary>
        /// The value of the first name, then of each public property (of any case) after it; null
        /// once a step finds nothing.
        /// </summary>
        private static object Resolve(IContext context, string[] path)
        {
            object value = context.Get(path[0]);
            for (int i = 1; i < path.Length && value != null; i++)
            {
                PropertyInfo property = value.GetType().GetProperty(path[i], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                value = property == null || property.GetIndexParameters().Length > 0 ? null : property.GetValue(value, null);
            }
            return value;
        }

        private FormatException Error(string message)
        {
            int line = 1;
            for (int i = 0; i < pos && i < text.Length; i++)
                if (text[i] == '\n')
                    line++;
            return new FormatException(string.Format("{0}: line {1}: {2}", logTag, line, message));
        }
    }
}
