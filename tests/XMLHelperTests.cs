/*
 * Checks XMLHelper's loaders and typed readers on XML parsed in memory or written as resources.
 * Loading covers files, resource paths with or without the extension or the data path prefix, text
 * assets, and null results for missing input. The readers parse comma-separated vectors, rects and
 * colours from attributes or child elements, and they fall back to a caller's default when a value
 * is missing or malformed.
 */
using System.Xml;
using UnityEngine;
using Xunit;

public class XMLHelperTests : WorldTest
{
	private static XmlNode Node(string xml)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		return doc.DocumentElement;
	}

	[Fact]
	public void LoadsAFileAResourceAndATextAsset()
	{
		string file = WriteResource("XML/Data.xml", "<!-- note --><Root><A/></Root>");
		Assert.Equal("Root", XMLHelper.Load(file).DocumentElement.Name);
		Assert.Equal("Root", XMLHelper.LoadResource("XML/Data.xml").DocumentElement.Name);
		// A full path under Resources with no extension resolves to the same resource.
		Assert.Equal("Root", XMLHelper.LoadResource(Application.dataPath + "/Resources/XML/Data").DocumentElement.Name);
		Assert.Null(XMLHelper.LoadResource("XML/Missing.xml"));
		Assert.Equal("B", XMLHelper.LoadFromTextAsset(new TextAsset("<B/>")).DocumentElement.Name);
		Assert.Null(XMLHelper.LoadFromTextAsset(null));
	}

	[Fact]
	public void ReadsTypedAttributesWithTheirDefaults()
	{
		XmlNode n = Node("<N i='4' f='1.5' b='true' v2='1,2' v3='1,2,3' r='1,2,3,4' c='255,0,51' c4='0,0,0,255' bad='1,2'/>");
		Assert.Equal(4, XMLHelper.GetAttributeInt(n, "i"));
		Assert.Equal(1.5f, XMLHelper.GetAttributeFloat(n, "f"));
		Assert.True(XMLHelper.GetAttributeBool(n, "b"));
		Assert.Equal("4", XMLHelper.GetAttributeString(n, "i"));
		Assert.Equal(new Vector2(1, 2), XMLHelper.GetAttributeVector2(n, "v2"));
		Assert.Equal(new Vector3(1, 2, 3), XMLHelper.GetAttributeVector3(n, "v3"));
		Assert.Equal(new Rect(1, 2, 3, 4), XMLHelper.GetAttributeRect(n, "r"));
		// Colour parts run from 0 to 255 and are divided by 255, so 51 becomes 0.2. Three parts
		// give alpha 1, and a fourth part of 255 also gives alpha 1.
		Assert.Equal(new Color(1f, 0f, 0.2f), XMLHelper.GetAttributeColor(n, "c"));
		Assert.Equal(1f, XMLHelper.GetAttributeColor(n, "c4").a);
		// bad holds only two numbers, so the Vector3 reader returns the given default.
		Assert.Equal(new Vector3(9, 9, 9), XMLHelper.GetAttributeVector3(n, "bad", new Vector3(9, 9, 9)));
		Assert.Equal(7, XMLHelper.GetAttributeInt(n, "none", 7));
		// A null node also yields the default.
		Assert.Equal("d", XMLHelper.GetAttributeString(null, "i", "d"));
	}

	[Fact]
	public void ReadsTypedChildrenWithTheirDefaults()
	{
		XmlNode n = Node("<N><I>4</I><F>0.25</F><B>false</B><S>hi</S><V2>1,2</V2><V3>1,2,3</V3><R>0,0,2,2</R><C>255,0,0</C></N>");
		Assert.Equal(4, XMLHelper.GetChildInt(n, "I"));
		Assert.Equal(0.25f, XMLHelper.GetChildFloat(n, "F"));
		// Passing true as the default means a false result shows the child's value was read.
		Assert.False(XMLHelper.GetChildBool(n, "B", true));
		Assert.Equal("hi", XMLHelper.GetChildString(n, "S"));
		Assert.Equal(new Vector2(1, 2), XMLHelper.GetChildVector2(n, "V2"));
		Assert.Equal(new Vector3(1, 2, 3), XMLHelper.GetChildVector3(n, "V3"));
		Assert.Equal(new Rect(0, 0, 2, 2), XMLHelper.GetChildRect(n, "R"));
		Assert.Equal(Color.red, XMLHelper.GetChildColor(n, "C"));
		Assert.Equal(3, XMLHelper.GetChildInt(n, "Missing", 3));
	}
}
