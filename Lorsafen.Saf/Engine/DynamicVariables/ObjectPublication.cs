namespace Lorsafen.Saf.Engine.DynamicVariables
{
    /// <summary>
    /// A property of a configured object published under a variable name. Instance and
    /// PropertyValue stay null until the object is registered and resolved.
    /// </summary>
    public class ObjectPublication
    {
        private readonly string variableName;
        private readonly string propertyName;
        private object instance;
        private object propertyValue;

        public ObjectPublication(string variableName, string propertyName, object instance, object propertyValue)
        {
            this.variableName = variableName;
            this.propertyName = propertyName;
            this.instance = instance;
            this.propertyValue = propertyValue;
        }

        public string VariableName
        {
            get { return variableName; }
        }

        public string PropertyName
        {
            get { return propertyName; }
        }

        public object Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        public object PropertyValue
        {
            get { return propertyValue; }
            set { propertyValue = value; }
        }
    }
}
