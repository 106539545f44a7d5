/*
 * Holds run-time objects shared across the program, such as the main window, in a static
 * name-to-object dictionary with no file behind it.
 */
using System;
using System.Collections.Generic;

namespace telrara.Buses
{
    public class ParameterBus
    {
        protected static Dictionary<string, Object> _parameters = new Dictionary<string, object>();

        /// <summary>
        /// A blank name is ignored; otherwise the value, null included, is added or overwritten.
        /// </summary>
        public static void setParameter(String parameterName, Object value)
        {
            if (String.IsNullOrWhiteSpace(parameterName))
            {
                return;
            }
            
            if (_parameters.ContainsKey(parameterName))
            {
                _parameters[parameterName] = value;
            }
            else
            {
                _parameters.Add(parameterName, value);
            }
        }

        public static bool isParameterExists(String parameterName)
        {
            return _parameters.ContainsKey(parameterName);
        }

        /// <summary>
        /// Returns the default for a blank or unknown name. A stored value is cast to T, so reading
        /// a stored null as a value type, or unboxing to a different type, throws.
        /// </summary>
        public static T getParameter<T>(String parameterName, T defaultValue)
        {
            if (String.IsNullOrWhiteSpace(parameterName))
            {
                return defaultValue;
            }
            if (!_parameters.ContainsKey(parameterName))
            {
                return defaultValue;
            }

            return (T)_parameters[parameterName];
        }

        /// <summary>
        /// Throws KeyNotFoundException when the name is absent.
        /// </summary>
        public static T getParameter<T>(String parameterName)
        {
            return (T)_parameters[parameterName];
        }
    }
}
