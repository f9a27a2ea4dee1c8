using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// Manager for loading string definitions from XML
public sealed class StringManager : ManagerBase
{
    /// <summary>
    /// One entry per Language element in the definitions file; paths lists the string files merged
    /// when this language is loaded.
    /// </summary>
    public class Language
    {
        public string id;
        public string name;
        public string nativeName;
        public List<string> paths;
    }

    // Path to definitions file
    private const string PATH = "XML/Strings/Strings.xml";

    // List of available language IDs
    private List<string> m_languageIDs;
    public List<string> languageIDs { get { return m_languageIDs; } }

    // List of available languages
    private Dictionary<string, Language> m_languages;

    // ID of default language
    private string m_defaultLanguageID;
    public string defaultLanguageID { get { return m_defaultLanguageID; } }

    // Localized strings using current language
    private Dictionary<string, string> m_strings;

    // Singleton instance
    private static StringManager m_instance;

    /// <summary>
    /// Set in Awake, so it is null until this component has awoken; callers reached before that get
    /// null.
    /// </summary>
    public static StringManager Instance
    {
        get { return m_instance; }
    }

    public void Awake ()
    {
        m_instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // Initialize
    public override void Init ()
    {
        m_languageIDs = new List<string>();
        m_languages = new Dictionary<string, Language>();
        XmlDocument xml;

        // A missing definitions file makes LoadResource return null and the SelectNodes call
        // throw, so only a failed parse lands here.
        try
        {
            xml = XMLHelper.LoadResource(PATH);
        }
        catch (Exception ex)
        {
            Debug.LogWarning(string.Format("Failed to load string definitions from '{0}' ({1})", PATH, ex.Message));
            // Returning here leaves m_initialized unset, so GetString returns null for every id.
            return;
        }

        // Load language entries
        foreach (XmlNode node in xml.SelectNodes("Strings/Language"))
        {
            Language language = new Language();
            language.id = XMLHelper.GetAttributeString(node, "id", string.Empty);
            language.name = XMLHelper.GetAttributeString(node, "name", string.Empty);
            language.nativeName = XMLHelper.GetAttributeString(node, "nativeName", string.Empty);
            language.paths = new List<string>();

            // Mark as default if requested or if it is the first language
            if (XMLHelper.GetAttributeBool(node, "default", false) || m_languages.Count == 0)
            {
                // The first language is marked default as soon as it is read; a later language
                // with default="true" replaces it, and when several are marked, the last one wins.
                m_defaultLanguageID = language.id;
            }

            // Get paths to all strings associated with this language
            foreach (XmlNode child in node.ChildNodes)
            {
                // Every child node counts as a path; a child without a path attribute adds an
                // empty string.
                language.paths.Add(XMLHelper.GetAttributeString(child, "path", string.Empty));
            }

            // Add 'Language' definition
            m_languageIDs.Add(language.id);
            // A duplicate id throws here and stops loading the languages that come after it.
            m_languages.Add(language.id, language);
        }

        // Load user-requested language
        if (!LoadLanguage(Profile.Instance.meta.language))
        {
            // If both the profile language and the default are unknown, m_initialized stays false
            // and every lookup returns null.
            m_initialized = LoadLanguage(m_defaultLanguageID);
        }
        else
        {
            m_initialized = true;
        }
    }

    // Get localized string using current language
    public string GetString (string id)
    {
        // Unknown, empty or null ids all return null, so callers must handle null rather than an
        // exception.
        if (!m_initialized || m_strings == null || string.IsNullOrEmpty(id) || !m_strings.ContainsKey(id))
        {
            return null;
        }

        return m_strings[id];
    }

    // Load set of strings for language
    public bool LoadLanguage (string id)
    {
        // Clear any existing cache
        m_strings = new Dictionary<string, string>();

        // Get language description
        if (!m_languages.ContainsKey(id))
        {
            // The cache has already been cleared, so a failed call still leaves no strings loaded.
            return false;
        }

        // Load file for each path
        foreach (string path in m_languages[id].paths)
        {
            // Each file is tried on its own, so one bad file only drops its own strings and the
            // method still returns true.
            try
            {
                XmlDocument xml = XMLHelper.LoadResource(path);

                // Load strings into list
                foreach (XmlNode node in xml.SelectSingleNode("Strings").ChildNodes)
                {
                    if (node != null && node.Attributes != null && node.Attributes["id"] != null && node.Attributes["text"] != null)
                    {
                        // Later files and later entries overwrite earlier ones with the same id; a
                        // literal backslash-n in the text becomes a real line break.
                        m_strings[node.Attributes["id"].Value] = node.Attributes["text"].Value.Replace(@"\n", "\n");
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning(string.Format("Failed to load strings from '{0}' ({1})", path, ex.Message));
            }
        }

        // Success
        return true;
    }

    // Lookup a language based on its id
    public Language GetLanguage (string id)
    {
        if (!m_languages.ContainsKey(id))
        {
            return null;
        }

        return m_languages[id];
    }
}
