/*
 * Reads the version and assembly-level attribute metadata of the process entry assembly. It
 * returns an empty string instead of throwing when there is no entry assembly or the attribute is
 * absent. Each attribute getter repeats the same steps: fetch the entry assembly, query one
 * attribute type with inheritance enabled, and take the first match.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace LanreFen.FennoVan.Core.Extensions
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// Gets the version of the entry assembly
        /// </summary>
        /// <returns></returns>
        public static string GetVersion()
        {
            // GetEntryAssembly can return null, for example when managed code is started from
            // unmanaged code, hence the guard.
            var assembly = Assembly.GetEntryAssembly();
            if (assembly == null) return string.Empty;
            // Version.ToString prints every component the version has, so an assembly version
            // gives four parts such as 1.2.0.0.
            return (assembly.GetName().Version.ToString());
        }

        /// <summary>
        /// Gets the company of the entry assembly
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("ReSharper", "PossibleInvalidCastException")]
        public static string GetCompany()
        {
            var assembly = Assembly.GetEntryAssembly();
            if (assembly == null) return string.Empty;
            // The returned array holds only attributes of the requested type, which is why the
            // cast of element 0 below cannot fail.
            var company = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
            // An assembly without the attribute yields an empty array, which is mapped to an empty
            // string rather than null.
            if (company.Length == 0)
            {
                return string.Empty;
            }

            return ((AssemblyCompanyAttribute)company[0]).Company;
        }

        /// <summary>
        /// Gets the copyright of the entry assembly
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("ReSharper", "PossibleInvalidCastException")]
        public static string GetCopyright()
        {
            var assembly = Assembly.GetEntryAssembly();
            if (assembly == null) return string.Empty;
            // Same steps as GetCompany; only the attribute type and the property read differ.
            var copyright = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
            if (copyright.Length == 0)
            {
                return string.Empty;
            }

            return ((AssemblyCopyrightAttribute)copyright[0]).Copyright;
        }

        /// <summary>
        /// Gets the description of the entry assembly
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("ReSharper", "PossibleInvalidCastException")]
        public static string GetDescription()
        {
            var assembly = Assembly.GetEntryAssembly();
            if (assembly == null) return string.Empty;
            // Same steps again, reading the Description property.
            var description = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), true);
            if (description.Length == 0)
            {
                return string.Empty;
            }

            return ((AssemblyDescriptionAttribute)description[0]).Description;
        }

        /// <summary>
        /// Gets the product of the entry assembly
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("ReSharper", "PossibleInvalidCastException")]
        public static string GetProduct()
        {
            var assembly = Assembly.GetEntryAssembly();
            if (assembly == null) return string.Empty;
            // Same steps again, reading the Product property.
            var product = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), true);
            if (product.Length == 0)
            {
                return string.Empty;
            }

            return ((AssemblyProductAttribute)product[0]).Product;
        }
    }
}
