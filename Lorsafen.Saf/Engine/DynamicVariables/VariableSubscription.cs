/*
 * Pairs an object name and property name with a property expression and the instance it applies
 * to. The constructor sets all four values, and any of them can be replaced later through its
 * setter.
 */
namespace Lorsafen.Saf.Engine.DynamicVariables {
  public class VariableSubscription {
    /// <summary>
    /// Each argument is stored as given without null or format checks.
    /// </summary>
    public VariableSubscription(string objectName, string objectPropertyName, string propertyExpression, object instance) {
      this.ObjectName = objectName;
      this.ObjectPropertyName = objectPropertyName;
      this.PropertyExpression = propertyExpression;
      this.Instance = instance;
    }
    private object instance;
    public object Instance {
      get { return instance; }
      set { instance = value; }
    }

    private string objectName;
    public string ObjectName {
      get { return objectName; }
      set { objectName = value; }
    }

    private string objectPropertyName;
    public string ObjectPropertyName {
      get { return objectPropertyName; }
      set { objectPropertyName = value; }
    }

    private string propertyExpression;
    public string PropertyExpression {
      get { return propertyExpression; }
      set { propertyExpression = value; }
    }
  }
}
