// Stand-in for Revit's command attributes (RevitAPI.dll, Autodesk.Revit.Attributes): only what the
// add-in's command classes are marked with.
using System;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        ReadOnly = 2
    }

    public enum RegenerationOption
    {
        Manual = 1
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option)
        {
        }
    }
}
