using System.IO;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// Reads and writes objects as XML files under RootDirectory.
/// </summary>
public static class XML
{
    public static string RootDirectory = string.Empty;

    /// <summary>
    /// The object in RootDirectory + fileName, or the default when the file is missing. With
    /// silent set, a file that does not parse also gives the default; otherwise it throws.
    /// </summary>
    public static T Load<T>(string fileName, bool silent)
    {
        string path = RootDirectory + fileName;
        if (!File.Exists(path))
        {
            UnityEngine.Debug.LogWarning("XML file not found: " + path);
            return default(T);
        }
        try
        {
            using (var stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
        catch (System.InvalidOperationException e)
        {
            if (!silent)
                throw;
            UnityEngine.Debug.LogWarning("XML file " + path + " is corrupted: " + e.Message);
            return default(T);
        }
    }

    public static void Save(string fileName, object obj)
    {
        string path = RootDirectory + fileName;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        using (var writer = new StreamWriter(path, false, new UTF8Encoding(false)))
            new XmlSerializer(obj.GetType()).Serialize(writer, obj);
    }

    public static string SerializeToString(object obj)
    {
        using (var writer = new StringWriter())
        {
            new XmlSerializer(obj.GetType()).Serialize(writer, obj);
            return writer.ToString();
        }
    }

    /// <summary>
    /// The object's XML, compressed, as Base64 text.
    /// </summary>
    public static string SerializeToBinaryString(object obj)
    {
        using (var memory = new MemoryStream())
        {
            using (var zip = new System.IO.Compression.GZipStream(memory, System.IO.Compression.CompressionLevel.Optimal))
            {
                byte[] data = Encoding.UTF8.GetBytes(SerializeToString(obj));
                zip.Write(data, 0, data.Length);
            }
            return System.Convert.ToBase64String(memory.ToArray());
        }
    }

    /// <summary>
    /// The object of the XML text; the default for an empty text.
    /// </summary>
    public static T DeserializeFromString<T>(string data)
    {
        if (string.IsNullOrEmpty(data))
            return default(T);
        using (var reader = new StringReader(data))
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
    }
}
