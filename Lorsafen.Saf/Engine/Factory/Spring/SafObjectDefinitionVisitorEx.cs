namespace Lorsafen.Saf.Engine.Factory.Spring
{
    using global::Spring.Objects.Factory.Config;

    /// <summary>
    /// Reports each string property value of an object definition, and of the inner objects it
    /// holds, with the property's name and the object's name.
    /// </summary>
    /// <returns>True when the value is a dynamic assignment; it is then taken out of the
    /// definition, since the resolver sets that property while the macro runs.</returns>
    public delegate bool DynamicAssignmentsHandler(string rawPropValue, string propName, string definitionName);

    public class SafObjectDefinitionVisitorEx : ObjectDefinitionVisitor
    {
        private readonly DynamicAssignmentsHandler handler;
        private string definitionName;

        public SafObjectDefinitionVisitorEx(DynamicAssignmentsHandler handler)
        {
            this.handler = handler;
        }

        public void VisitObjectDefinition(IObjectDefinition definition, string name)
        {
            string outer = definitionName;
            definitionName = name;
            try
            {
                VisitObjectDefinition(definition);
            }
            finally
            {
                definitionName = outer;
            }
        }

        protected override void VisitPropertyValues(MutablePropertyValues pvs)
        {
            foreach (PropertyValue pv in pvs.PropertyValues)
            {
                TypedStringValue typed = pv.Value as TypedStringValue;
                string raw = typed != null ? typed.Value : pv.Value as string;
                if (raw != null && handler(raw, pv.Name, definitionName))
                    pvs.RemovePropertyValue(pv.Name);
                else
                    pv.Value = ResolveValue(pv.Value);
            }
        }

        protected override object ResolveValue(object value)
        {
            ObjectDefinitionHolder holder = value as ObjectDefinitionHolder;
            if (holder == null)
                return base.ResolveValue(value);
            VisitObjectDefinition(holder.ObjectDefinition, holder.ObjectName);
            return holder;
        }
    }
}
