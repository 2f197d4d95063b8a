// Stand-in for JetBrains.Annotations (only [CanBeNull] is used; a marker for code analysis, no run-time effect).
using System;

namespace JetBrains.Annotations
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute { }
}
