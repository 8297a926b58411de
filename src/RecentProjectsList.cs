using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The recent projects (RecentProjectsManager), newest first, one item per project showing its name.
/// </summary>
public class RecentProjectsList : ListManager
{
    protected override List<object> GetAllValues()
    {
        return RecentProjectsManager.GetRecents().Cast<object>().ToList();
    }

    protected override void CreateListItem(object value)
    {
        base.CreateListItem(value);
        listItemsDict[value].GetComponentInChildren<ListItem>().text.text = ((RelayProject)value).Name;
    }
}
