// Stand-in for the EasyButtons asset: the [Button] attribute that shows a method as an inspector button.
using System;

namespace EasyButtons
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute { }
}
