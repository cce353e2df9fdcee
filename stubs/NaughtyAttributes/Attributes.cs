// Stand-in for NaughtyAttributes: inspector attributes. They only mark members for the editor.
using System;

namespace NaughtyAttributes
{
    public enum EColor
    {
        Red
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ShowIfAttribute : Attribute
    {
        /// <summary>
        /// The condition is discarded here; NaughtyAttributes keeps it to decide whether the field
        /// is drawn.
        /// </summary>
        public ShowIfAttribute(string condition) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ProgressBarAttribute : Attribute
    {
        public ProgressBarAttribute(string name, float maxValue, EColor color) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SceneAttribute : Attribute
    {
    }
}
