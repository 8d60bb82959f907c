using System;

namespace SelfUI.Handlers
{
    /// <summary>
    /// Marks a method whose calls are logged. No weaver runs in this build, so the attribute only
    /// marks the method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class LogAspect : Attribute
    {
    }
}
