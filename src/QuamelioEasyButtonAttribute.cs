using System;
using Quamelio;
using UnityEngine;

namespace Quamelio
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class QuamelioEasyButtonAttribute : Attribute
    {
        public string label;
        public readonly int height;
        public readonly int width;
        public readonly string color;
        public readonly Align alignment;
        public readonly GUIStyle style;

        public QuamelioEasyButtonAttribute(string label = null, int height = 0, int width = 0, string color = null, Align alignment = Align.Center)
        {
#if UNITY_EDITOR
            this.label = label;
            this.height = height;
            this.width = width;
            this.color = color;
            this.alignment = alignment;
#endif
        }

        public void SetButtonLabel(string label)
        {
            this.label = label;
        }

        private static void LogColorWarning(string color)
        {
            QuamelioLog.LogWarning($"Color value {color} isn't a proper html color\nPlease use red, cyan, blue, darkblue, lightblue, purple, yellow, lime,\nfuchsia, white, silver, grey, black, orange, brown, maroon, green, olive,\nnavy, teal, aqua, magenta \n\nStrings that begin with '#' will be parsed as hexadecimal in the following way:\n#RGB (becomes RRGGBB)\n#RRGGBB\n#RGBA (becomes RRGGBBAA)\n#RRGGBBAA\n");
        }
    }
}
