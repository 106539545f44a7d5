/*
 * Builds a generic collection from XML elements through reflection, given the collection's type
 * name. The generic arguments are taken from the text of the type's FullName. With one argument,
 * each element is deserialized by XmlSerializer and passed to Add. With two arguments, a key and a
 * value come from each element's first and last attributes and are converted by GetValue before
 * Add.
 */
using telrara.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace telrara.Buses
{
    public static class ParserHelper
    {
        private static object GetValue(string typeName, string valueString) {
            // Resolves the type by name with Type.GetType and converts the string with the Type
            // overload.
            return GetValue(Type.GetType(typeName), valueString);
        }

        private static object GetValue(Type type, string valueString)
        {
            // Strings are returned unchanged. Doubles go through CCommonFunctions.TryStrToDouble,
            // falling back to 0.0. Other types use their public Parse(string) if they have one;
            // otherwise the raw string is returned.
            object value = valueString;

            if (type != typeof(string))
            {
                if (type == typeof(double))
                {
                    if (CCommonFunctions.TryStrToDouble(valueString, out double dValue))
                    {
                        value = dValue;
                    }
                    else
                    {
                        value = 0.0;
                    }
                }
                else
                {
                    MethodInfo tryParse = type.GetMethod("Parse", new Type[] { typeof(string) });

                    if (tryParse != null)
                    {
                        // A Parse failure surfaces as a TargetInvocationException.
                        value = tryParse.Invoke(null, new object[] { valueString });
                    }
                }
            }

            return value;
        }

        public static object Parse(IEnumerable<XElement> elements, string typeName)
        {
            object retValue = null;

            Type type = Type.GetType(typeName);

            if (type != null) {
                retValue = Activator.CreateInstance(type);
            }

            // Example: for a List of Int32, FullName ends "List`1[[System.Int32, mscorlib, ...]]".
            // The text after the name, with outer brackets trimmed, gives one argument name. A
            // two-argument type splits on "],[" into two.
            int index = type.FullName.IndexOf(type.Name) + type.Name.Length;

            string[] types = type.FullName
                .Substring(index)
                .Trim(new char[] { '[', ']' })
                .Split(new string[] { "],[" }, StringSplitOptions.None);

            if (types.Length == 1) {
                Type valueType = Type.GetType(types[0]);
                MethodInfo add = type.GetMethod("Add", new Type[] { valueType });

                foreach (XElement element in elements)
                {
                    // An element that fails to deserialize is skipped, and the rest are still
                    // added.
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(valueType);

                        // The element is written out and read back as a standalone document, so
                        // XmlSerializer sees it as the root. Its name must be the root name the
                        // serializer expects for the value type.
                        XDocument newDocument = new XDocument();
                        newDocument.Add(element);

                        StringBuilder xmlString = new StringBuilder();

                        using (TextWriter writer = new System.IO.StringWriter(xmlString))
                        {
                            newDocument.Save(writer);
                        }

                        object valueObject = null;

                        using (TextReader reader = new System.IO.StringReader(xmlString.ToString()))
                        {
                            valueObject = serializer.Deserialize(reader);
                        }

                        add.Invoke(retValue, new object[] { valueObject });
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if(types.Length == 2)
            {
                Type keyType = Type.GetType(types[0]);
                Type valueType = Type.GetType(types[1]);
                MethodInfo add = type.GetMethod("Add", new Type[] { keyType, valueType });

                foreach (XElement element in elements)
                {
                    // If an element has only one attribute, the key and the value both come from
                    // it. Errors here, such as a duplicate key in Add, are not caught.
                    var key = GetValue(keyType, element.FirstAttribute.Value);
                    var value = GetValue(valueType, element.LastAttribute.Value);

                    add.Invoke(retValue, new object[] { key, value });
                }
            }

            return retValue;
        }
    }
}
