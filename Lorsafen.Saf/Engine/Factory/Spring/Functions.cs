namespace Lorsafen.Saf.Engine.Factory.Spring
{   
    using System;
    using System.Globalization;
    using System.Web;

    using global::Spring.Core;
    using global::Spring.Expressions;
    using global::Spring.Collections;
    using global::Spring.Objects.Factory;
    using global::Spring.Context;
    using global::Spring.Context.Support;
    using Lorsafen.Utils;

    public static class Functions
    {
        #region Private Methods
        /// <summary>
        /// Returns null for input that still holds an unresolved nested placeholder or resolves to
        /// empty text; otherwise returns the deserialised object when the result looks like markup,
        /// or else the resolved string.
        /// </summary>
        public static object Eval(string expression)
        {
            //Here, we assume that no type conversion is needed - it will produce a string value.
            //First check to see if some types of expressions are resolvable - i.e. dont bother
            //calling eval on something that already contains a placeholder that could not be resolved.
            if (HasPlaceHolder(expression))
                return null;

            //Resolve all expressions (i.e. process each level).
            string actual = ParseAllExpressions(expression, new ListSet());

            if (String.IsNullOrEmpty(actual))
                return null;

            string final = actual;

            // Markup that arrives HTML-encoded, such as "&lt;a&gt;", is decoded to "<a>" before
            // the deserialisation attempt.
            if (actual.StartsWith("&lt;") && actual.EndsWith("&gt;")) {
                final = System.Web.HttpUtility.HtmlDecode(actual);
            }

            object value = null;
            if (final.StartsWith("<") && final.EndsWith(">")) {
                // A failed deserialisation is ignored on purpose, so text that merely starts with
                // "<" and ends with ">" comes back as the plain string.
                try {
                    value = Lorsafen.Utils.SerialisationHelper.Deserialize(final);
                }
                catch { }
            }
                    
            if (value != null)
                return value;
            else
                return actual;
        }

        /// <summary>
        /// Looks only at the first prefix that has a closing suffix: true when the key between them
        /// is non-empty, false for an empty key or when no suffix follows.
        /// </summary>
        private static bool HasPlaceHolder(string strVal)
        {
            //Check for the existence of a nested placeholder that could not be satisfied - in which case
            //we assume that this placeholder could not be resolved
            int startIndex = strVal.IndexOf(Globals.PlaceHolderPlaceholderPrefix);

            while (startIndex != -1)
            {
                int endIndex = strVal.IndexOf(Globals.PlaceHolderPlaceholderSuffix, (startIndex + Globals.PlaceHolderPlaceholderPrefix.Length));

                if (endIndex != -1)
                {
                    int actualKeyIndex = startIndex + Globals.PlaceHolderPlaceholderPrefix.Length;
                    string actualKey = strVal.Substring(actualKeyIndex, endIndex - actualKeyIndex);

                    if (!String.IsNullOrEmpty(actualKey))
                        return true;

                    return false;
                }
                else
                {
                    startIndex = -1;
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces each expression placeholder with its evaluated value, expanding the value
        /// recursively. The visited set holds the keys along the current expansion path, so a key
        /// that reaches itself throws, while the same key may still appear again side by side.
        /// </summary>
        private static string ParseAllExpressions(string strVal, ISet visitedPlaceholders)
        {
            int startOfPlaceHolder = strVal.IndexOf(Globals.ExpressionPlaceholderPrefix);

            while (startOfPlaceHolder != -1)
            {
                int endOfPlaceHolder = strVal.IndexOf(Globals.ExpressionPlaceholderSuffix,
                                                      startOfPlaceHolder + Globals.ExpressionPlaceholderPrefix.Length);

                if (endOfPlaceHolder != -1)
                {
                    int actualKeyIndex = startOfPlaceHolder + Globals.ExpressionPlaceholderPrefix.Length;
                    string actualKey = strVal.Substring(actualKeyIndex, endOfPlaceHolder - actualKeyIndex);

                    //Fix up any single qutoes - the nVelocity does not like them in expressions
                    actualKey = actualKey.Replace("&quot;", "'");

                    // This check must run before Add; if the two were swapped, every key would be
                    // reported as circular.
                    if (visitedPlaceholders.Contains(actualKey))
                        throw new ApplicationException(
                            String.Format(CultureInfo.InvariantCulture, "Circular placeholder reference '{0}'.", actualKey));

                    visitedPlaceholders.Add(actualKey);

                    //Resolve the placeholder (i.e. actualKey) to its value using the Spring expression processor
                    object evaluatedValue = ExpressionEvaluator.GetValue(null, actualKey);
                    string resolvedValue = evaluatedValue != null ? evaluatedValue.ToString() : null;

                    //When evaluation succeeds normally, the property value is a string.
                    if (resolvedValue != null)
                    {
                        //Resolve placeholder's placeholders (validating as we go).
                        resolvedValue = ParseAllExpressions(resolvedValue, visitedPlaceholders);

                        //Abit cheap to loop like thios, and there is probably a more sensible way of doing this, but
                        //it works for now.
                        strVal = strVal.Substring(0, startOfPlaceHolder) + resolvedValue + strVal.Substring(endOfPlaceHolder + 1);

                        // Searching from just past the inserted value stops the loop from scanning
                        // that text again, since it has already been expanded. Example: "a${x}b"
                        // with x resolving to "12" gives "a12b", and the search resumes at index
                        // 3.
                        startOfPlaceHolder = strVal.IndexOf(Globals.ExpressionPlaceholderPrefix, startOfPlaceHolder + resolvedValue.Length);
                    }
                    else
                    {                        
                        // A null result is an error, not an empty substitution, so a missing value
                        // cannot pass silently into a property.
                        throw new ApplicationException(
                                   String.Format(CultureInfo.InvariantCulture, "Could not resolve placeholder '{0}'.", actualKey));                        
                    }

                    // The key leaves the path after its expansion, so a later sibling placeholder
                    // with the same key is not taken for a cycle.
                    visitedPlaceholders.Remove(actualKey);
                }
                else
                {
                    startOfPlaceHolder = -1;
                }
            }

            return strVal;
        }
        #endregion
    }

}
