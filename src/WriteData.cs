/// <summary>
/// Keeps the details of each replay beside its video.
/// </summary>
public class WriteData
{
    public static string GetVideoDetails(string path)
    {
        throw new System.NotImplementedException("issue 7");
    }
}
