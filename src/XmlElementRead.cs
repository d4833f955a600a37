using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads the config tables in Resources/Config/&lt;name&gt;.xml. A file's root holds one element per
/// section, and each section holds one element per row with the fields as attributes:
/// &lt;ItemConfig&gt;&lt;FoodConfig&gt;&lt;item id="1" price="0"/&gt;...&lt;/FoodConfig&gt;...&lt;/ItemConfig&gt;.
/// The loaded file serves any number of ReadConfig calls until UnLoadXML.
/// </summary>
public static class XmlElementRead
{
    static XmlElement root;
    static List<XmlElement> rows = new List<XmlElement>();
    static XmlElement row;

    public static void LoadXML(string fileName)
    {
        TextAsset asset = Resources.Load("Config/" + fileName) as TextAsset;
        if (asset == null)
        {
            throw new FileNotFoundException("config not found: Resources/Config/" + fileName);
        }
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(asset.text);
        root = doc.DocumentElement;
        rows.Clear();
        row = null;
    }

    /// <summary>
    /// Selects a section, a direct child of the file's root. A missing section throws.
    /// </summary>
    public static void ReadConfig(string sectionName)
    {
        XmlElement section = root[sectionName];
        if (section == null)
        {
            throw new KeyNotFoundException("config section not found: " + sectionName);
        }
        rows.Clear();
        row = null;
        foreach (XmlNode node in section.ChildNodes)
        {
            if (node is XmlElement)
            {
                rows.Add((XmlElement)node);
            }
        }
    }

    public static int GetElementCount()
    {
        return rows.Count;
    }

    public static void ReadElementByIndex(int index)
    {
        row = rows[index];
    }

    /// <summary>
    /// Null when the row has no such field.
    /// </summary>
    public static string ReadString(string key)
    {
        XmlAttribute attr = row.Attributes[key];
        return attr == null ? null : attr.Value;
    }

    /// <summary>
    /// 0 when the field is absent or empty.
    /// </summary>
    public static int ReadInt(string key)
    {
        string value = ReadString(key);
        return string.IsNullOrEmpty(value) ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
    }

    public static void UnLoadXML()
    {
        root = null;
        rows.Clear();
        row = null;
    }
}
