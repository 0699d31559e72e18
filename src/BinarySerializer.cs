using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Reads and writes objects as compressed XML files.
/// </summary>
public static class BinarySerializer
{
    /// <summary>
    /// The object in the file, or the default when the file is missing. With silent set, a file
    /// that does not parse also gives the default; otherwise it throws.
    /// </summary>
    public static T Load<T>(string fileName, bool silent)
    {
        if (!File.Exists(fileName))
            return default(T);
        try
        {
            using (var stream = new GZipStream(File.OpenRead(fileName), CompressionMode.Decompress))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                return XML.DeserializeFromString<T>(reader.ReadToEnd());
        }
        catch (System.Exception)
        {
            if (!silent)
                throw;
            return default(T);
        }
    }

    public static void Save(string fileName, object obj)
    {
        using (var stream = new GZipStream(File.Create(fileName), CompressionLevel.Optimal))
        {
            byte[] data = Encoding.UTF8.GetBytes(XML.SerializeToString(obj));
            stream.Write(data, 0, data.Length);
        }
    }
}
