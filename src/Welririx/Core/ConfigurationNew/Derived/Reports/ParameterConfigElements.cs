using System.Xml.Linq;

namespace Welririx.Core.ConfigurationNew.Derived.Reports
{
    /// <summary>
    /// A named report parameter, kept in the XML element it wraps.
    /// </summary>
    public abstract class ParameterConfigElement
    {
        internal ParameterConfigElement(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        public string Name
        {
            get { return ConfigXml.Get(Element, "name"); }
        }
    }

    /// <summary>
    /// A report parameter filled from a component in the component list.
    /// </summary>
    public class ComponentParameterConfigElement : ParameterConfigElement
    {
        internal ComponentParameterConfigElement(XElement element) : base(element) { }

        public string ComponentListId
        {
            get { return ConfigXml.Get(Element, "componentListId"); }
        }
    }

    /// <summary>
    /// A report parameter the user is prompted for.
    /// </summary>
    public class UserPromptParameterConfigElement : ParameterConfigElement
    {
        internal UserPromptParameterConfigElement(XElement element) : base(element) { }

        public string UserPrompt
        {
            get { return ConfigXml.Get(Element, "userPrompt"); }
        }
    }

    /// <summary>
    /// A report parameter with a fixed value.
    /// </summary>
    public class StaticQueryParameterConfigElement : ParameterConfigElement
    {
        internal StaticQueryParameterConfigElement(XElement element) : base(element) { }

        public string Value
        {
            get { return ConfigXml.Get(Element, "value"); }
        }
    }
}
