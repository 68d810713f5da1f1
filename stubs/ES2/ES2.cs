// Stand-in for Easy Save 2's ES2 class: the file checks SaveManager makes before reading.
using System.IO;

public static class ES2
{
    public static bool Exists(string path)
    {
        return File.Exists(path);
    }
}
