// Stand-in for Microsoft.Office.Core (the shared Office library): custom XML parts, document properties, ribbon UI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// In-memory imitations of shared Office types: a ribbon handle that records the active tab,
    /// custom XML parts held in XmlDocument objects, and document properties kept in a list by
    /// name.
    /// </summary>
    public enum RibbonControlSize { RibbonControlSizeLarge = 1 }

    public enum MsoDocProperties { msoPropertyTypeString = 4 }

    public partial interface IRibbonUI
    {
        void ActivateTab(string ControlID);
        string ActiveTab { get; }
    }

    /// <summary>The ribbon UI handle: it records the tab last activated.</summary>
    public partial class RibbonUI : IRibbonUI
    {
        public string ActiveTab { get; private set; }
        public void ActivateTab(string ControlID) { ActiveTab = ControlID; }
    }

    /// <summary>A document's custom XML parts; the document saves their XML.</summary>
    public partial class CustomXMLParts : IEnumerable<CustomXMLPart>
    {
        internal readonly List<CustomXMLPart> parts = new List<CustomXMLPart>();

        public CustomXMLPart Add(string XML)
        {
            var part = new CustomXMLPart(this, XML);
            parts.Add(part);
            return part;
        }

        public IEnumerator<CustomXMLPart> GetEnumerator() => parts.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class CustomXMLPart
    {
        private readonly CustomXMLParts owner;
        private readonly XmlDocument doc = new XmlDocument();

        internal CustomXMLPart(CustomXMLParts owner, string xml)
        {
            this.owner = owner;
            if (!string.IsNullOrEmpty(xml)) doc.LoadXml(xml);
        }

        public string XML => doc.OuterXml;

        public CustomXMLNode SelectSingleNode(string XPath)
        {
            XmlNode node = doc.SelectSingleNode(XPath);
            return node == null ? null : new CustomXMLNode(node);
        }

        public void Delete() { owner.parts.Remove(this); }
    }

    public partial class CustomXMLNode
    {
        private readonly XmlNode node;
        internal CustomXMLNode(XmlNode node) { this.node = node; }

        public string Text { get { return node.InnerText; } set { node.InnerText = value; } }
    }

    public partial class DocumentProperty
    {
        public string Name { get; set; }
        public dynamic Value { get; set; }
    }

    /// <summary>A document's properties by name; reading an absent one throws, as Office does.</summary>
    public partial class DocumentProperties : IEnumerable<DocumentProperty>
    {
        private readonly List<DocumentProperty> Items = new List<DocumentProperty>();

        public object this[object Index]
        {
            get
            {
                // An integer index is matched here as a name, so props[1] looks for a property
                // named "1", unlike Office, where a number picks the property at that 1-based
                // position.
                return Items.FirstOrDefault(p => p.Name == Index.ToString())
                    ?? throw new ArgumentException("No document property named " + Index);
            }
            set
            {
                var prop = Items.FirstOrDefault(p => p.Name == Index.ToString());
                if (prop == null) Items.Add(prop = new DocumentProperty { Name = Index.ToString() });
                prop.Value = value;
            }
        }

        public DocumentProperty Add(string Name, bool LinkToContent, object Type, object Value)
        {
            var prop = new DocumentProperty { Name = Name, Value = Value };
            Items.RemoveAll(p => p.Name == Name);
            Items.Add(prop);
            return prop;
        }

        public IEnumerator<DocumentProperty> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
