using System;
using UnityEngine;

namespace CurlysWeather {
    /// <summary>
    /// Shows the field in the Inspector only while the bool field of the same object named by conditionalSourceField
    /// is set. (hideInInspector: hides it instead of disabling it)
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ConditionalHideAttribute : PropertyAttribute {
        public readonly string ConditionalSourceField;
        public readonly bool HideInInspector;

        public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector) {
            ConditionalSourceField = conditionalSourceField;
            HideInInspector = hideInInspector;
        }
    }
}
