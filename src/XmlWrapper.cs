/*
 * Thin wrapper over System.Xml: XmlWrapper parses a string and finds elements by tag name or by
 * one attribute value, and XmlWrapperNode exposes text, attributes and XPath child queries on one
 * node. LoadXml must run before any query, since doc is null until then.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Xml;

public class XmlWrapper
{
	XmlDocument doc;

	public XmlWrapper ()
	{
	}

    public void LoadXml(string s){
        doc = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the text are not fetched.
        doc.XmlResolver = null;
        doc.LoadXml(s);
    }

    public List<XmlWrapperNode> GetElementsByTagName(string tagName){
        List<XmlWrapperNode> ret = new List<XmlWrapperNode>();

        // Searches the descendants of the root element, so the root itself is never returned.
        foreach (XmlNode node in doc.DocumentElement.GetElementsByTagName(tagName)) {
            if(node.NodeType != XmlNodeType.Element) continue;
            ret.Add(new XmlWrapperNode(node));
        }

        return ret;
    }

    public XmlWrapperNode FindNodeByAttributeValue(string nodeName, string attributeName, string attributeValue){
        XmlWrapperNode ret = null;
        XmlNode found = doc.DocumentElement.SelectSingleNode(
            String.Format("//{0}[@{1}={2}]",nodeName,attributeName,QuoteXPathLiteral(attributeValue))
        );
        if (found != null) ret = new XmlWrapperNode(found);
        return ret;
    }

    /// <summary>
    /// Uses whichever quote the value lacks; a value with both, like a'b"c, becomes
    /// concat('a',"'",'b"c'). Null is treated as empty.
    /// </summary>
    static string QuoteXPathLiteral(string value){
        value = value ?? string.Empty;
        if (!value.Contains("'")) return "'" + value + "'";
        if (!value.Contains("\"")) return "\"" + value + "\"";
        return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }

}

public class XmlWrapperNode {
    XmlNode node;
    public XmlWrapperNode(XmlNode node){
        this.node = node;
    }

    public string InnerText{
        get { return node.InnerText; }
    }

    /// <summary>
    /// The name is an XPath evaluated relative to this node.
    /// </summary>
    public XmlWrapperNode SelectSingleNode(string name){
        XmlWrapperNode ret = null;
        XmlNode found = node.SelectSingleNode(name);
        if (found != null) ret = new XmlWrapperNode(found);
        return ret;
    }

    public List<XmlWrapperNode> SelectNodes(string name){
        List<XmlWrapperNode> ret = new List<XmlWrapperNode>();

        foreach (XmlNode childNode in node.SelectNodes(name)) {
            ret.Add(new XmlWrapperNode(childNode));
        }

        return ret;
    }

    public bool HasAttribute(string attributeName){
        return node.Attributes[attributeName] != null;
    }

    /// <summary>
    /// Returns null when the attribute is absent, unlike an attribute with an empty value.
    /// </summary>
    public string GetAttributeValue(string attributeName){
        return (node.Attributes[attributeName] == null) ? null : node.Attributes[attributeName].Value;
    }
}
