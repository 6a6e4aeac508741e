using System;
using System.Reflection;

namespace Ixvira.SmartRevit.Utils
{
    /// <summary>
    /// Values of the add-in assembly (Ixvira.SmartRevit), whichever assembly asks.
    /// </summary>
    public static class AssemblyAttributeUtils
    {
        private static Assembly AddInAssembly
        {
            get { return typeof(AssemblyAttributeUtils).Assembly; }
        }

        /// <summary>
        /// The assembly version as "major.minor.build.revision", e.g. "1.0.0.0"; it parses with
        /// Version.Parse.
        /// </summary>
        public static string AssemblyVersion
        {
            get
            {
                Version version = AddInAssembly.GetName().Version;
                return version != null ? version.ToString() : "0.0.0.0";
            }
        }

        /// <summary>
        /// Empty when the assembly has no product attribute.
        /// </summary>
        public static string AssemblyProduct
        {
            get
            {
                AssemblyProductAttribute attribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(AddInAssembly, typeof(AssemblyProductAttribute));
                return attribute != null ? attribute.Product : String.Empty;
            }
        }

        /// <summary>
        /// Empty when the assembly has no copyright attribute.
        /// </summary>
        public static string AssemblyCopyright
        {
            get
            {
                AssemblyCopyrightAttribute attribute = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(AddInAssembly, typeof(AssemblyCopyrightAttribute));
                return attribute != null ? attribute.Copyright : String.Empty;
            }
        }
    }
}
