/*
 * Expands the placeholders in one expression string from left to right, using the prefix and
 * suffix defined on DynamicVariablesPostProcessor and the values in the given collection. A prefix
 * with no suffix after it ends the scan and leaves the rest of the text unchanged.
 */
using System;
using System.Collections.Specialized;
using Lorsafen.Saf.Engine.Factory.Spring;

namespace Lorsafen.Saf.Engine.DynamicVariables
{
    /// <summary>
    /// Resolves a subscriber's string expression: each @{name} is replaced by the published value
    /// of name.
    /// </summary>
    public class VariableExpressionResolver : IStringExpressionResolver
    {
        public object ResolveExpression(string propertyExpression, NameValueCollection variables)
        {
            string prefix = DynamicVariablesPostProcessor.PlaceholderSubscribingPrefix;
            string suffix = DynamicVariablesPostProcessor.PlaceholderSubscribingSuffix;
            string result = propertyExpression;
            int start = result.IndexOf(prefix);
            while (start != -1)
            {
                int end = result.IndexOf(suffix, start + prefix.Length);
                if (end == -1)
                    break;
                string name = result.Substring(start + prefix.Length, end - start - prefix.Length);
                string value = variables[name];
                // A NameValueCollection returns null for an absent name, so a missing name counts
                // as unpublished and stops the whole resolution.
                if (value == null)
                    throw new ApplicationException(string.Format("The variable '{0}' is not published.", name));
                result = result.Substring(0, start) + value + result.Substring(end + suffix.Length);
                // The search resumes after the inserted value, so a value that itself contains the
                // prefix is not expanded again. For example, a 4-character value placed at index
                // 10 resumes the search at 14.
                start = result.IndexOf(prefix, start + value.Length);
            }
            return result;
        }
    }
}
