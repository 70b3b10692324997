namespace Lorsafen.Saf.Engine.Factory.Spring
{
    /// <summary>
    /// The placeholder markers that Functions.Eval reads. An expression placeholder ${expr} is
    /// evaluated; a subscription placeholder @{name} inside the text is one that cannot be
    /// satisfied while the macro loads.
    /// </summary>
    public static class Globals
    {
        public static readonly string ExpressionPlaceholderPrefix = "${";
        public static readonly string ExpressionPlaceholderSuffix = "}";
        public static readonly string PlaceHolderPlaceholderPrefix = "@{";
        public static readonly string PlaceHolderPlaceholderSuffix = "}";
    }
}
