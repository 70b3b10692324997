/*
 * Turns a property expression into an object value, using the named variables supplied.
 */
using System.Collections.Specialized;


namespace Lorsafen.Saf.Engine
{
    public interface IStringExpressionResolver
    {
        object ResolveExpression(string propertyExpression, NameValueCollection variables);
    }
}
