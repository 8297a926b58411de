using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

public static class FileHandling
{
    public static string GetModelName(string path)
    {
        return Path.GetFileNameWithoutExtension(path);
    }

    /// <summary>
    /// The next name to try: "Box" gives "Box (1)", "Box (1)" gives "Box (2)".
    /// </summary>
    public static string NameDuplicateFile(string name)
    {
        Match match = Regex.Match(name, @"^(.*) \((\d+)\)$");
        if (match.Success)
        {
            return match.Groups[1].Value + " (" + (int.Parse(match.Groups[2].Value) + 1) + ")";
        }
        return name + " (1)";
    }

    /// <summary>
    /// Copies file into folder under its own name, overwriting; returns the copy's path.
    /// </summary>
    public static string CopyFile(string file, string folder)
    {
        string destination = Path.Combine(folder, Path.GetFileName(file));
        File.Copy(file, destination, true);
        return destination;
    }

    public static string GetFullPathWithoutExtension(string path)
    {
        return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileNameWithoutExtension(path));
    }

    /// <summary>
    /// Copies sourceDir into destinationFolder as a folder of the same name ("x/textures" becomes
    /// "destinationFolder/textures"), with its subfolders when recursive.
    /// </summary>
    public static void CopyDirectory(string sourceDir, string destinationFolder, bool recursive)
    {
        string target = Path.Combine(destinationFolder, Path.GetFileName(Path.TrimEndingDirectorySeparator(sourceDir)));
        Directory.CreateDirectory(target);
        foreach (string file in Directory.GetFiles(sourceDir))
        {
            CopyFile(file, target);
        }
        if (recursive)
        {
            foreach (string directory in Directory.GetDirectories(sourceDir))
            {
                CopyDirectory(directory, target, true);
            }
        }
    }

    /// <summary>
    /// A folder gives its first .gltf or .glb file (by name); any other path is returned as it is.
    /// </summary>
    public static string GetModelFile(string path)
    {
        if (Directory.Exists(path))
        {
            string file = Directory.GetFiles(path).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f =>
                f.EndsWith(".gltf", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".glb", StringComparison.OrdinalIgnoreCase));
            if (file != null)
            {
                return file;
            }
        }
        return path;
    }
}
