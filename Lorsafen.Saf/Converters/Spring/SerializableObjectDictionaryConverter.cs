/*
 * Converts a string-keyed dictionary property into a Spring.NET object-definition XML fragment, a
 * property element that constructs a SafStringDictionary from a nested dictionary. Both overloads
 * have a literal mode and a template mode. In template mode, values become Func.Eval expressions
 * over a ${...} placeholder that are resolved at run time, instead of fixed text.
 */
using System.Security;
using Lorsafen.Saf.Definitions;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Converters.Spring
{
    public class SerializableObjectDictionaryConverter : SafConverter<SerializableObjectDictionary<string>>
    {
        public override string Convert(SerializableObjectDictionary<string> source, bool renderAsTemplate, string propertyName)
        {
            ValidationHelper.VerifyStringArgument(propertyName, "propertyName");
            ValidationHelper.VerifyObjectArgument(source, "source");

            string s = string.Empty;

            s += "<property name=\"" + propertyName + "\">";
            s += " <object type=\"SafStringDictionary\">";
            s += "  <constructor-arg name=\"dictionary\">";
            s += "   <dictionary>";

            // Keys and values are XML-escaped, so quotes, ampersands or angle brackets in them stay
            // text in the markup.
            foreach( string key in source.Keys )
            {
                // Example: key "Host" with value 42 gives <entry key="Host" value="42" /> in
                // literal mode. In template mode it gives <entry key="Host"
                // expression="Func.Eval('${Host}')" />, where the stored value is ignored.
                if( renderAsTemplate )
                {
                    s += "<entry key=\"" + SecurityElement.Escape(key) + "\" expression=\"Func.Eval('${" + SecurityElement.Escape(key) + "}')\" />";
                }
                else
                {
                    s += "<entry key=\"" + SecurityElement.Escape(key) + "\" value=\"" + SecurityElement.Escape(System.Convert.ToString(source[key])) + "\" />";                    
                }
            }

            s += "   </dictionary>";
            s += "  </constructor-arg>";
            s += " </object>";
            s += "</property>";
            return s;
        }

         public override string Convert(SafPropertyDefinition propertyDefinition, bool renderAsTemplate)
         {
            base.Convert (propertyDefinition, renderAsTemplate);
            string s = string.Empty;
            // Template mode emits a single property whose expression refers to the parented name,
            // so the whole dictionary is resolved at run time. Otherwise,
            // propertyDefinition.Example is inserted unescaped as the constructor argument's
            // content, so it must itself be valid markup.
            if( renderAsTemplate )
            {
                s += "<property name=\"" + propertyDefinition.Name + "\" expression=\"Func.Eval('${" + propertyDefinition.ParentedName + "}')\"/>";         
            }
            else
            {
                s += "<property name=\"" + propertyDefinition.Name + "\">";         
                s += "<object type=\"SafStringDictionary\">";                
                s += " <constructor-arg name=\"dictionary\">";
                s += propertyDefinition.Example;
                s += " </constructor-arg>";
                s += "</object>";                
                s += "</property>";         
            }            
            return s;
         }
    }
}
