/*
 * Loads typed settings from an XML resource into a singleton that survives scene loads, and serves
 * them by type and name. Awake builds three tables (single values, lists, dictionaries), each
 * split by the four supported types int, string, float and bool and then keyed by name. Load
 * fetches the document through XMLHelper and ParseConfig fills the tables; the Get methods then
 * cast stored objects back to the requested type. Lookups for any other type, or any unknown name,
 * yield the default value or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using UnityEngine;

public class Config : MonoBehaviour
{

    private const string PATH = "XML/GameConfig.xml";

    private static Config m_instance = null;
    public static Config Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Each table maps an element type to a name-keyed map; the value table holds boxed T, the list
    /// table List&lt;T&gt; and the dictionary table Dictionary&lt;string, T&gt;.
    /// </summary>
    private Dictionary<Type, Dictionary<string, object>> m_typedValues;
    private Dictionary<Type, Dictionary<string, object>> m_typedLists;
    private Dictionary<Type, Dictionary<string, object>> m_typedDictionaries;

    public void Awake()
    {
        // Duplicates are destroyed before any table is built, so only the first Config holds data
        // and Instance is set only once.
        if (m_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        // The tables must exist before Load, since ParseConfig adds into them without creating
        // them.
        m_typedValues = new Dictionary<Type, Dictionary<string, object>>();
        m_typedValues.Add(typeof(int), new Dictionary<string, object>());
        m_typedValues.Add(typeof(string), new Dictionary<string, object>());
        m_typedValues.Add(typeof(float), new Dictionary<string, object>());
        m_typedValues.Add(typeof(bool), new Dictionary<string, object>());

        m_typedLists = new Dictionary<Type, Dictionary<string, object>>();
        m_typedLists.Add(typeof(int), new Dictionary<string, object>());
        m_typedLists.Add(typeof(string), new Dictionary<string, object>());
        m_typedLists.Add(typeof(float), new Dictionary<string, object>());
        m_typedLists.Add(typeof(bool), new Dictionary<string, object>());

        m_typedDictionaries = new Dictionary<Type, Dictionary<string, object>>();
        m_typedDictionaries.Add(typeof(int), new Dictionary<string, object>());
        m_typedDictionaries.Add(typeof(string), new Dictionary<string, object>());
        m_typedDictionaries.Add(typeof(float), new Dictionary<string, object>());
        m_typedDictionaries.Add(typeof(bool), new Dictionary<string, object>());

        m_instance = this;
        // Kept across scene loads so values loaded once stay available.
        DontDestroyOnLoad(gameObject);
    }

    public T GetValue<T>(string key, T defaultValue = default(T))
    {
        // Types other than int, string, float and bool have no table, so they always get
        // defaultValue.
        if (!m_typedValues.ContainsKey(typeof(T)))
        {
            return defaultValue;
        }

        // Tables are separate per type: with only an int entry named "speed",
        // GetValue<float>("speed", 1f) returns 1f.
        if (m_typedValues[typeof(T)].ContainsKey(key))
        {
            // The cast matches because each table only receives values of its own type from
            // ParseConfig.
            return (T)m_typedValues[typeof(T)][key];
        }

        return defaultValue;
    }

    /// <summary>
    /// Returns null rather than an empty list for an unknown type or name.
    /// </summary>
    public List<T> GetList<T>(string key)
    {
        if (!m_typedLists.ContainsKey(typeof(T)))
        {
            return null;
        }

        if (m_typedLists[typeof(T)].ContainsKey(key))
        {
            // The stored list itself is returned, so changes made by a caller show up in later
            // GetList calls for the same name.
            return (List<T>)m_typedLists[typeof(T)][key];
        }

        return null;
    }

    /// <summary>
    /// Same lookup as GetList; a missing type or name gives null, and the returned dictionary is
    /// the stored instance.
    /// </summary>
    public Dictionary<string, T> GetDictionary<T>(string key)
    {
        if (!m_typedDictionaries.ContainsKey(typeof(T)))
        {
            return null;
        }

        if (m_typedDictionaries[typeof(T)].ContainsKey(key))
        {
            return (Dictionary<string, T>)m_typedDictionaries[typeof(T)][key];
        }

        return null;
    }

    /// <summary>
    /// Returns false when the resource cannot be read, and true once parsing ran, even if every
    /// entry was skipped.
    /// </summary>
    public bool Load()
    {
        XmlDocument doc;

        try
        {
            // Any exception from the helper is swallowed and reported only as false.
            doc = XMLHelper.LoadResource(PATH);

        }
        catch (Exception)
        {
            return false;
        }

        if (doc == null)
        {
            return false;
        }

        return ParseConfig(doc);
    }

    /// <summary>
    /// Entry point taking raw XML text; null or empty text returns false without touching the
    /// tables.
    /// </summary>
    private bool ParseConfig(string text)
    {
        if (text == null || text == "")
        {
            return false;
        }

        XmlDocument doc = new XmlDocument();
        // With no resolver, external resources referenced by the document are not fetched.
        doc.XmlResolver = null;

        try
        {
            doc.LoadXml(text);
        }
        catch (Exception)
        {
            return false;
        }

        return ParseConfig(doc);
    }

    /// <summary>
    /// Reads three sections under the root Config element in order; bad elements are skipped one by
    /// one, so a partly broken file still loads its valid parts.
    /// </summary>
    private bool ParseConfig(XmlDocument doc)
    {
        if (doc == null)
        {
            return false;
        }

        // <Config> <Entry/> <Entry/> ... </Config>
        foreach (XmlNode node in doc.SelectNodes("Config/Entry"))
        {
            // Missing or empty type, name or value attributes skip the entry, so an empty string
            // can never be stored as a value.
            if (node.Attributes["type"] == null || node.Attributes["name"] == null ||
                node.Attributes["value"] == null || node.Attributes["type"].Value == "" ||
                node.Attributes["name"].Value == "" || node.Attributes["value"].Value == "")
            {
                continue;
            }

            try
            {
                // An unknown type string matches no case and the entry is dropped silently.
                switch (node.Attributes["type"].Value)
                {
                    case "int":
                        // int.Parse follows the current culture; floats are read with the invariant
                        // culture, so "0.5" reads the same on every locale.
                        m_typedValues[typeof(int)].Add(node.Attributes["name"].Value,
                            int.Parse(node.Attributes["value"].Value));
                        break;

                    case "string":
                        m_typedValues[typeof(string)].Add(node.Attributes["name"].Value,
                            node.Attributes["value"].Value);
                        break;

                    case "float":
                        m_typedValues[typeof(float)].Add(node.Attributes["name"].Value,
                            float.Parse(node.Attributes["value"].Value, CultureInfo.InvariantCulture));
                        break;

                    // bool.Parse accepts "true" or "false" in any letter case; "1" or "yes" throws
                    // and the entry is skipped.
                    case "bool":
                        m_typedValues[typeof(bool)].Add(node.Attributes["name"].Value,
                            bool.Parse(node.Attributes["value"].Value));
                        break;
                }
            }
            catch (Exception)
            {
                // A parse failure, or a name already present for that type, makes Parse or Add
                // throw; the entry is skipped and the first value kept, so calling Load a second
                // time never overwrites anything.
                continue;
            }
        }

        // <List> <item/> <item/> ... </List>
        foreach (XmlNode node in doc.SelectNodes("Config/List"))
        {
            // Lists need no value attribute of their own; their items are parsed from child
            // elements.
            if (node.Attributes["type"] == null || node.Attributes["name"] == null ||
                node.Attributes["type"].Value == "" || node.Attributes["name"].Value == "")
            {
                continue;
            }

            try
            {
                switch (node.Attributes["type"].Value)
                {
                    case "int":
                        m_typedLists[typeof(int)].Add(node.Attributes["name"].Value,
                            ParseList<int>(node));
                        break;

                    case "string":
                        m_typedLists[typeof(string)].Add(node.Attributes["name"].Value,
                            ParseList<string>(node));
                        break;

                    case "float":
                        m_typedLists[typeof(float)].Add(node.Attributes["name"].Value,
                            ParseList<float>(node));
                        break;

                    case "bool":
                        m_typedLists[typeof(bool)].Add(node.Attributes["name"].Value,
                            ParseList<bool>(node));
                        break;
                }
            }
            catch (Exception)
            {
                // If any single item fails, ParseList throws and the whole list is dropped, not
                // just that item.
                continue;
            }
        }

        // <Dict> <entry/> <entry/> ... </Dict>
        foreach (XmlNode node in doc.SelectNodes("Config/Dict"))
        {
            if (node.Attributes["type"] == null || node.Attributes["name"] == null ||
                node.Attributes["type"].Value == "" || node.Attributes["name"].Value == "")
            {
                continue;
            }

            try
            {
                switch (node.Attributes["type"].Value)
                {
                    case "int":
                        m_typedDictionaries[typeof(int)].Add(node.Attributes["name"].Value,
                            ParseDictionary<int>(node));
                        break;

                    case "string":
                        m_typedDictionaries[typeof(string)].Add(node.Attributes["name"].Value,
                            ParseDictionary<string>(node));
                        break;

                    case "float":
                        m_typedDictionaries[typeof(float)].Add(node.Attributes["name"].Value,
                            ParseDictionary<float>(node));
                        break;

                    case "bool":
                        m_typedDictionaries[typeof(bool)].Add(node.Attributes["name"].Value,
                            ParseDictionary<bool>(node));
                        break;
                }
            }
            catch (Exception)
            {
                // Dictionaries follow the same rule: one bad value or repeated key in any child
                // drops the whole dictionary.
                continue;
            }
        }

        return true;
    }

    /// <summary>
    /// Builds the concrete List&lt;T&gt; from every child node of the list element and returns it
    /// as object so it fits the shared table; GetList casts it back.
    /// </summary>
    private object ParseList<T>(XmlNode listNode)
    {
        if (listNode == null)
        {
            return null;
        }

        // The branch is chosen by comparing typeof(T), so a type outside the four falls through to
        // null.
        if (typeof(T) == typeof(int))
        {
            // <List type="int"> <item value="0"/> ... </List>

            List<int> intList = new List<int>();

            // Child element names are not checked; each child must carry a value attribute, and
            // document order is kept.
            foreach (XmlNode node in listNode.ChildNodes)
            {
                intList.Add(int.Parse(node.Attributes["value"].Value));
            }

            return intList;
        }
        else if (typeof(T) == typeof(string))
        {
            // <List type="string"> <item value="foo"/> ... </List>

            List<string> strList = new List<string>();

            foreach (XmlNode node in listNode.ChildNodes)
            {
                strList.Add(node.Attributes["value"].Value);
            }

            return strList;
        }
        else if (typeof(T) == typeof(float))
        {
            // <List type="float"> <item value="0.5"/> ... </List>

            List<float> floatList = new List<float>();

            foreach (XmlNode node in listNode.ChildNodes)
            {
                floatList.Add(float.Parse(node.Attributes["value"].Value, CultureInfo.InvariantCulture));
            }

            return floatList;
        }
        else if (typeof(T) == typeof(bool))
        {
            // <List type="bool"> <item value="true"/> ... </List>

            List<bool> boolList = new List<bool>();

            foreach (XmlNode node in listNode.ChildNodes)
            {
                boolList.Add(bool.Parse(node.Attributes["value"].Value));
            }

            return boolList;
        }

        return null;
    }

    /// <summary>
    /// Like ParseList, but each child supplies a key and a value attribute; a repeated key makes
    /// Add throw, and the caller drops the whole dictionary.
    /// </summary>
    private object ParseDictionary<T>(XmlNode dictNode)
    {
        if (dictNode == null)
        {
            return null;
        }

        if (typeof(T) == typeof(int))
        {
            // <Dict type="int"> <entry key="foo" value="0"/> ... </Dict>

            Dictionary<string, int> intDict = new Dictionary<string, int>();

            foreach (XmlNode node in dictNode.ChildNodes)
            {
                intDict.Add(node.Attributes["key"].Value, int.Parse(node.Attributes["value"].Value));
            }

            return intDict;
        }
        else if (typeof(T) == typeof(string))
        {
            // <Dict type="string"> <entry key="foo" value="bar"/> ... </Dict>

            Dictionary<string, string> strDict = new Dictionary<string, string>();

            foreach (XmlNode node in dictNode.ChildNodes)
            {
                strDict.Add(node.Attributes["key"].Value, node.Attributes["value"].Value);
            }

            return strDict;
        }
        else if (typeof(T) == typeof(float))
        {
            // <Dict type="float"> <entry key="foo" value="0.5"/> ... </Dict>

            Dictionary<string, float> floatDict = new Dictionary<string, float>();

            foreach (XmlNode node in dictNode.ChildNodes)
            {
                floatDict.Add(node.Attributes["key"].Value, float.Parse(node.Attributes["value"].Value, CultureInfo.InvariantCulture));
            }

            return floatDict;
        }
        else if (typeof(T) == typeof(bool))
        {
            // <Dict type="bool"> <entry key="foo" value="true"/> ... </Dict>

            Dictionary<string, bool> boolDict = new Dictionary<string, bool>();

            foreach (XmlNode node in dictNode.ChildNodes)
            {
                boolDict.Add(node.Attributes["key"].Value, bool.Parse(node.Attributes["value"].Value));
            }

            return boolDict;
        }

        return null;
    }

}
