using System.IO;

/// <summary>
/// Keeps the details of each replay beside its video.
/// </summary>
public class WriteData
{
    public static string GetVideoDetails(string path)
    {
        return File.ReadAllText(Path.ChangeExtension(path, ".txt"));
    }
}
