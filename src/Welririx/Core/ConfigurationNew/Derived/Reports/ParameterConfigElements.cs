using System.Xml.Linq;

namespace Welririx.Core.ConfigurationNew.Derived.Reports
{
    /// <summary>
    /// A report parameter filled from a component in the component list.
    /// </summary>
    public class ComponentParameterConfigElement
    {
        internal ComponentParameterConfigElement(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        public string Name
        {
            get { return ConfigXml.Get(Element, "name"); }
        }

        public string ComponentListId
        {
            get { return ConfigXml.Get(Element, "componentListId"); }
        }
    }

    /// <summary>
    /// A report parameter the user is prompted for.
    /// </summary>
    public class UserPromptParameterConfigElement
    {
        internal UserPromptParameterConfigElement(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        public string Name
        {
            get { return ConfigXml.Get(Element, "name"); }
        }

        public string UserPrompt
        {
            get { return ConfigXml.Get(Element, "userPrompt"); }
        }
    }

    /// <summary>
    /// A report parameter with a fixed value.
    /// </summary>
    public class StaticQueryParameterConfigElement
    {
        internal StaticQueryParameterConfigElement(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        public string Name
        {
            get { return ConfigXml.Get(Element, "name"); }
        }

        public string Value
        {
            get { return ConfigXml.Get(Element, "value"); }
        }
    }
}
