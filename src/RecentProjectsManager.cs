/*
 * Keeps the recent-projects list in PlayerPrefs as a JSON array of project folder paths, newest
 * first. Reading rebuilds each project, drops any whose models or project settings folder is
 * missing, and writes the pruned list back. Adding a project therefore reads, prepends and saves
 * the whole list.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;



public static class RecentProjectsManager
{
    private static string recentProjectsPrefKey = "rcntprjcts";

    public static void AddProjectToRecents(RelayProject project)
    {
        List<RelayProject> recents = GetRecents();
        recents.Insert(0, project);
        SetRecents(recents);
    }

    public static List<RelayProject> GetRecents()
    {
        List<RelayProject> recents = new List<RelayProject>();
        string recentsString = PlayerPrefs.GetString(recentProjectsPrefKey);
        List<string> recentsStrings = new List<string>();
        if (!string.IsNullOrEmpty(recentsString))
        {
            // An empty or absent key leaves the list empty instead of being parsed.
            recentsStrings = JsonConvert.DeserializeObject<List<string>>(recentsString);
        }
        foreach(var recentString in recentsStrings)
        {
            var project = new RelayProject(recentString);
            if (project.HasModelsFolder && project.HasProjectSettingsFolder)
            { 
                recents.Add(project);
            }
        }
        // The stored list is rewritten even when nothing was dropped.
        SetRecents(recents);

        return recents;
    }

    public static void SetRecents(List<RelayProject> recents)
    {
        List<string> recentsStrings = new List<string>();
        foreach(var recent in recents)
        {
            recentsStrings.AddListValue(recent.projectFolder, true);
        }

        string recentsString = JsonConvert.SerializeObject(recentsStrings);
        PlayerPrefs.SetString(recentProjectsPrefKey, recentsString);
    }
}
