using System;
using System.Xml.Linq;

namespace Welririx.Core.ConfigurationNew.Derived.Reports
{
    /// <summary>
    /// Attribute access shared by the configuration elements, which keep their values in the
    /// XML element they wrap. A missing attribute reads as "", false or 0, and setting an empty
    /// value removes the attribute.
    /// </summary>
    internal static class ConfigXml
    {
        public static string Get(XElement element, string name)
        {
            return (string)element.Attribute(name) ?? "";
        }

        public static void Set(XElement element, string name, string value)
        {
            element.SetAttributeValue(name, string.IsNullOrEmpty(value) ? null : value);
        }

        public static bool GetBool(XElement element, string name)
        {
            return string.Equals(Get(element, name), "true", StringComparison.OrdinalIgnoreCase);
        }

        public static void SetBool(XElement element, string name, bool value)
        {
            Set(element, name, value ? "true" : null);
        }

        public static int? GetInt(XElement element, string name)
        {
            int value;
            return int.TryParse(Get(element, name), out value) ? value : (int?)null;
        }

        public static void SetInt(XElement element, string name, int? value)
        {
            Set(element, name, value.HasValue ? value.Value.ToString() : null);
        }

        public static T GetEnum<T>(XElement element, string name, T fallback) where T : struct
        {
            T value;
            return Enum.TryParse(Get(element, name), true, out value) ? value : fallback;
        }

        public static bool SameName(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
