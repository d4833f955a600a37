/*
 * Persists objects as XML files with XmlSerializer, using the object's runtime type when writing
 * and a caller-given type when reading.
 */
using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// 文件读写：SetData 把对象写成 XML 文件，GetData 按类型读回。
/// </summary>
public static class IOHelper
{
    public static void CreateDirectory(string path)
    {
        Directory.CreateDirectory(path);
    }

    public static void SetData(string path, object obj)
    {
        // FileMode.Create truncates an existing file, and the directory must already exist.
        using (FileStream stream = new FileStream(path, FileMode.Create))
        {
            new XmlSerializer(obj.GetType()).Serialize(stream, obj);
        }
    }

    public static object GetData(string path, Type type)
    {
        // FileMode.Open throws FileNotFoundException when the file is absent.
        using (FileStream stream = new FileStream(path, FileMode.Open))
        {
            return new XmlSerializer(type).Deserialize(stream);
        }
    }
}
