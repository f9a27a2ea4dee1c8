/*
 * Builds XmlDocument objects from a file path, a Resources asset or a TextAsset, and reads typed
 * values out of nodes. Each loader uses reader settings that drop comments and whitespace-only
 * text. The getters come in two sets: attribute readers parse the named attribute, and child
 * readers parse the inner text of the first node an XPath matches. Both return the default when
 * the node or value is missing; otherwise they parse and let format errors throw. Int and float
 * getters parse with the invariant culture, and vectors, rects and colors are read as
 * comma-separated lists.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System;
using System.Globalization;
using UnityEngine;

// Class to provide helper functions for XML files
public class XMLHelper
{
    // Loads a xml file for reading
    public static XmlDocument Load (string filename)
    {
        // New document
        XmlDocument xmlDoc = new XmlDocument();

        // Create settings to ignore whitespace and comments
        XmlReaderSettings settings = new XmlReaderSettings();
        // Without these settings, comments and indentation would appear as comment and whitespace
        // nodes in ChildNodes, mixed in with the elements that callers walk.
        settings.IgnoreComments = true;
        settings.IgnoreWhitespace = true;

        // Load the file
        using XmlReader rdr = XmlReader.Create(filename, settings);
        // The using declaration disposes the reader when the method returns, after Load has
        // consumed it; a missing file or malformed XML throws an exception here rather than
        // returning null.
        xmlDoc.Load(rdr);

        // Send back
        return xmlDoc;
    }

    // Loads a xml file for reading
    public static XmlDocument LoadResource (string filename)
    {
        // Create xml object
        XmlDocument xmlDoc = new XmlDocument();

        // Trim the path if includes the absolute path to Resources
        if (filename.Contains("/Resources/"))
        {
            // The prefix is removed by its length, dataPath plus "/Resources/": with a dataPath of
            // "/Game/Assets" (12 characters) the prefix is 23 characters, so
            // "/Game/Assets/Resources/XML/a.xml" becomes "XML/a.xml".
            filename = filename.Substring((Application.dataPath + "/Resources/").Length);
        }
        // Resources.Load takes a path with no extension, so everything from the last dot is cut:
        // "XML/Strings/Strings.xml" becomes "XML/Strings/Strings".
        int extensionIndex = filename.LastIndexOf('.');
        // A path with no dot at all is passed through unchanged.
        if (extensionIndex >= 0)
        {
            filename = filename.Substring(0, extensionIndex);
        }

        // Create text asset
        TextAsset xmlTxt = Resources.Load(filename) as TextAsset;

        // Exists?
        if (xmlTxt != null)
        {
            // Create settings to ignore whitespace and comments
            XmlReaderSettings settings = new XmlReaderSettings();
            // This branch runs only when Resources.Load found a TextAsset at the trimmed path; a
            // missing asset or one of another type falls through to return null, so callers get
            // null here rather than an exception.
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;

            // Load the file
            XmlReader rdr = XmlReader.Create(new StringReader(xmlTxt.text), settings);

            // Load into xml
            xmlDoc.Load(rdr);

            // Unload the xml asset eventhough XmlDocment may have created references...
            Resources.UnloadAsset(xmlTxt);

            // Return successful...
            return xmlDoc;
        }

        // Failed!
        return null;
    }

    // Loads a xml file from TextAsset for reading
    public static XmlDocument LoadFromTextAsset (TextAsset txt)
    {
        // Create xml object
        XmlDocument xmlDoc = new XmlDocument();

        // Exists?
        if (txt != null)
        {
            // Create settings to ignore whitespace and comments
            XmlReaderSettings settings = new XmlReaderSettings();
            // Parses the text the same way as LoadResource; afterwards the caller's TextAsset is
            // unloaded as a side effect, and a null asset returns null.
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;

            // Load the file
            XmlReader rdr = XmlReader.Create(new StringReader(txt.text), settings);

            // Load into xml
            xmlDoc.Load(rdr);

            // Unload the xml asset eventhough XmlDocment may have created references...
            Resources.UnloadAsset(txt);

            // Return successful...
            return xmlDoc;
        }

        // Failed!
        return null;
    }

    // XML Attributes
    public static int GetAttributeInt (XmlNode node, string name, int defaultValue = 0)
    {
        // Exists?
        if (node != null && node.Attributes[name] != null)
        {
            // The invariant culture keeps parsing independent of the device locale; an attribute
            // that is present but empty or non-numeric throws FormatException, and only a missing
            // attribute or a null node yields defaultValue.
            return int.Parse(node.Attributes[name].Value, CultureInfo.InvariantCulture);
        }

        // Default
        return defaultValue;
    }

    public static float GetAttributeFloat (XmlNode node, string name, float defaultValue = 0.0f)
    {
        // Exists?
        if (node != null && node.Attributes[name] != null)
        {
            // "1.5" reads as 1.5 whatever the device locale.
            return float.Parse(node.Attributes[name].Value, CultureInfo.InvariantCulture);
        }

        // Default
        return defaultValue;
    }

    public static string GetAttributeString (XmlNode node, string name, string defaultValue = "")
    {
        // Exists?
        if (node != null && node.Attributes[name] != null)
        {
            // An attribute that is present but empty returns the empty string, not defaultValue.
            return node.Attributes[name].Value;
        }

        // Default
        return defaultValue;
    }

    public static bool GetAttributeBool (XmlNode node, string name, bool defaultValue = false)
    {
        // Exists?
        if (node != null && node.Attributes[name] != null)
        {
            // bool.Parse ignores case and surrounding whitespace, so "true" and "True" both work,
            // but "1" or "yes" throws FormatException.
            return bool.Parse(node.Attributes[name].Value);
        }

        // Default
        return defaultValue;
    }

    /// <summary>
    /// The value is split on commas and must have exactly two parts: "1.5,2" gives (1.5, 2), while
    /// "1,2,3" or a single number falls back to defaultValue; a part that is not a number throws.
    /// </summary>
    public static Vector2 GetAttributeVector2 (XmlNode node, string name, Vector2 defaultValue = default(Vector2))
    {
        // Exists?
        if (node != null && node.Attributes[name] != null)
        {
            // Split
            string[] d = node.Attributes[name].Value.Split(",".ToCharArray());

            // Parse the element
            if (d.Length == 2)
            {
                // float.Parse allows whitespace around each part, so "1, 2" also parses.
                return new Vector2(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture));
            }

            // Default
            return defaultValue;
        }

        // Default
        return defaultValue;
    }

    /// <summary>
    /// Same rules as GetAttributeVector2, but with exactly three parts for x, y and z.
    /// </summary>
    public static Vector3 GetAttributeVector3 (XmlNode node, string name, Vector3 defaultValue = default(Vector3))
    {
        // Exists?
        if (node != null && node.Attributes[name] != null)
        {
            // Split
            string[] d = node.Attributes[name].Value.Split(",".ToCharArray());

            // Parse the element
            if (d.Length == 3)
            {
                return new Vector3(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture), float.Parse(d[2], CultureInfo.InvariantCulture));
            }

            // Default
            return defaultValue;
        }

        // Default
        return defaultValue;
    }

    /// <summary>
    /// The four parts go to the Rect constructor in the order x, y, width, height, so "0,0,100,50"
    /// is a 100 by 50 rect at the origin.
    /// </summary>
    public static Rect GetAttributeRect (XmlNode node, string name, Rect defaultValue = default(Rect))
    {
        // Exists?
        if (node != null && node.Attributes[name] != null)
        {
            // Split
            string[] d = node.Attributes[name].Value.Split(",".ToCharArray());

            // Parse the element
            if (d.Length == 4)
            {
                return new Rect(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture), float.Parse(d[2], CultureInfo.InvariantCulture), float.Parse(d[3], CultureInfo.InvariantCulture));
            }

            // Default
            return defaultValue;
        }

        // Default
        return defaultValue;
    }

    public static Color GetAttributeColor (XmlNode node, string name, Color defaultValue = default(Color))
    {
        if (node != null && node.Attributes[name] != null)
        {
            string[] rgb = node.Attributes[name].Value.Split(",".ToCharArray());

            if (rgb.Length == 3)
            {
                // The components are integers on a 0-255 scale: "255,128,0" gives (1, about 0.502,
                // 0), with alpha 1 from the three-argument constructor. int.Parse is called here
                // without a culture, and fractions such as "0.5" throw.
                return new Color((int.Parse(rgb[0]) / 255f), (int.Parse(rgb[1]) / 255f), (int.Parse(rgb[2]) / 255f));
            }
            else if (rgb.Length == 4)
            {
                // A fourth part sets alpha on the same scale, so "0,0,0,128" is black at about
                // half opacity.
                return new Color((int.Parse(rgb[0]) / 255f), (int.Parse(rgb[1]) / 255f), (int.Parse(rgb[2]) / 255f), (int.Parse(rgb[3]) / 255f));
            }

            // Any other count returns defaultValue, which, unless a caller passes one, is
            // default(Color) with every channel, alpha included, at zero.
            return defaultValue;
        }
        else
        {
            return defaultValue;
        }
    }

    // XML Child Nodes
    public static int GetChildInt (XmlNode node, string name, int defaultValue = 0)
    {
        XmlNode value = null;

        // Exists?
        if (node != null)
        {
            // SelectSingleNode takes an XPath relative to node, so name may be a path such as
            // "a/b"; the first match wins, and its InnerText, which joins the text of all its
            // descendants, is what gets parsed.
            if ((value = node.SelectSingleNode(name)) != null)
            {
                // Whitespace around the number inside the element is accepted; non-numeric text
                // throws instead of giving the default.
                return int.Parse(value.InnerText, CultureInfo.InvariantCulture);
            }
        }

        // Default
        return defaultValue;
    }

    public static float GetChildFloat (XmlNode node, string name, float defaultValue = 0.0f)
    {
        XmlNode value = null;

        // Exists?
        if (node != null)
        {
            if ((value = node.SelectSingleNode(name)) != null)
            {
                return float.Parse(value.InnerText, CultureInfo.InvariantCulture);
            }
        }

        // Default
        return defaultValue;
    }

    public static string GetChildString (XmlNode node, string name, string defaultValue = "")
    {
        XmlNode value = null;

        // Exists?
        if (node != null)
        {
            if ((value = node.SelectSingleNode(name)) != null)
            {
                // An empty element returns the empty string; only a missing element gives
                // defaultValue.
                return value.InnerText;
            }
        }

        // Default
        return defaultValue;
    }

    public static bool GetChildBool (XmlNode node, string name, bool defaultValue = false)
    {
        XmlNode value = null;

        // Exists?
        if (node != null)
        {
            if ((value = node.SelectSingleNode(name)) != null)
            {
                // Same parsing as GetAttributeBool: case is ignored, and anything other than true
                // or false throws.
                return bool.Parse(value.InnerText);
            }
        }

        // Default
        return defaultValue;
    }

    public static Vector2 GetChildVector2 (XmlNode node, string name, Vector2 defaultValue = default(Vector2))
    {
        XmlNode value = null;

        // Exists?
        if (node != null)
        {
            if ((value = node.SelectSingleNode(name)) != null)
            {
                // Same comma rules as GetAttributeVector2, applied to the element text.
                string[] d = value.InnerText.Split(",".ToCharArray());

                if (d.Length == 2)
                {
                    return new Vector2(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture));
                }

                return defaultValue;
            }
        }

        // Default
        return defaultValue;
    }

    public static Vector3 GetChildVector3 (XmlNode node, string name, Vector3 defaultValue = default(Vector3))
    {
        XmlNode value = null;

        // Exists?
        if (node != null)
        {
            if ((value = node.SelectSingleNode(name)) != null)
            {
                // Exactly three comma-separated parts, otherwise defaultValue.
                string[] d = value.InnerText.Split(",".ToCharArray());

                if (d.Length == 3)
                {
                    return new Vector3(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture), float.Parse(d[2], CultureInfo.InvariantCulture));
                }

                return defaultValue;
            }
        }

        // Default
        return defaultValue;
    }

    public static Rect GetChildRect (XmlNode node, string name, Rect defaultValue = default(Rect))
    {
        XmlNode value = null;

        // Exists?
        if (node != null)
        {
            if ((value = node.SelectSingleNode(name)) != null)
            {
                // Four parts as x, y, width, height, as in GetAttributeRect.
                string[] d = value.InnerText.Split(",".ToCharArray());

                if (d.Length == 4)
                {
                    return new Rect(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture), float.Parse(d[2], CultureInfo.InvariantCulture), float.Parse(d[3], CultureInfo.InvariantCulture));
                }

                return defaultValue;
            }
        }

        // Default
        return defaultValue;
    }

    public static Color GetChildColor (XmlNode node, string name, Color defaultValue = default(Color))
    {
        XmlNode value = null;

        // Exists?
        if (node != null)
        {
            if ((value = node.SelectSingleNode(name)) != null)
            {
                // Components are read as in GetAttributeColor, as integers without a culture.
                string[] rgb = value.InnerText.Split(",".ToCharArray());

                if (rgb.Length == 3)
                {
                    // As in GetAttributeColor, the 0-255 values are scaled to 0-1.
                    return new Color((int.Parse(rgb[0]) / 255f), (int.Parse(rgb[1]) / 255f), (int.Parse(rgb[2]) / 255f));
                }
                else if (rgb.Length == 4)
                {
                    return new Color((int.Parse(rgb[0]) / 255f), (int.Parse(rgb[1]) / 255f), (int.Parse(rgb[2]) / 255f), (int.Parse(rgb[3]) / 255f));
                }

                // A count other than three or four falls back to defaultValue, just as a missing
                // element does.
                return defaultValue;
            }
        }

        // Default
        return defaultValue;
    }
}
