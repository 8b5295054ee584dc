// Stand-in for Odin Inspector (Sirenix.OdinInspector).
// This is a stand-in written for the plain .NET build. The game's files only import the
// namespace and put none of its attributes on their members; this one inspector attribute
// gives the namespace a type, and like the others it does nothing outside the editor.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ShowInInspectorAttribute : Attribute
    {
    }
}
