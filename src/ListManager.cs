/*
 * Keeps one instantiated UI item per value from a subclass's GetAllValues, keyed by that value in
 * listItemsDict. Enabling rebuilds every item, disabling destroys them all, and UpdateItems
 * reconciles existing items with fresh values instead of rebuilding. Afterwards the optional
 * feedbackText object is shown only when no items remain.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ListManager : MonoBehaviour
{
    public GameObject demoListItem;
    public Transform listItemParent;

    public GameObject feedbackText;

    protected abstract List<object> GetAllValues();

    /// <summary>
    /// Values are the keys here, so they must be non-null and distinct under their own Equals. A
    /// value that repeats in GetAllValues makes CreateAllItems throw on the second Dictionary.Add.
    /// </summary>
    public Dictionary<object, GameObject> listItemsDict = new Dictionary<object, GameObject>();

    protected virtual void Start() { }
    protected virtual void OnEnable()
    {
        CreateAllItems();
    }

    protected virtual void OnDisable()
    {
        DestroyAllItems();
    }

    protected virtual void CreateAllItems()
    {
        if (listItemsDict.Count > 0)
        {
            DestroyAllItems();
        }

        List<object> values = GetAllValues();
        foreach (var value in values)
        {
            CreateListItem(value);
        }

        if (feedbackText != null)
        {
            feedbackText.SetActive(listItemsDict.Count == 0);
        }
    }

    protected virtual void UpdateItems()
    {
        List<object> values = GetAllValues();
        // Starts as every current key, and each value that is still returned is struck off, so
        // what remains are the items to destroy. Example: with items for A and B and values B and
        // C, C is created, B is kept and A is destroyed.
        List<object> destroyKeys = new List<object>(listItemsDict.Keys);

        foreach (var value in values)
        {
            if (!HasItemForValue(value))
            {
                //Create
                CreateListItem(value);
            }
            else
            {
                destroyKeys.Remove(value);
            }
        }

        foreach (var destroyKey in destroyKeys)
        {
            Destroy(listItemsDict[destroyKey]);
            listItemsDict.Remove(destroyKey);
        }

        if (feedbackText != null)
        {
            feedbackText.SetActive(listItemsDict.Count == 0);
        }
    }

    protected virtual bool HasItemForValue(object value)
    {
        return listItemsDict.ContainsKey(value);
    }

    protected virtual void DestroyAllItems()
    {
        foreach (var item in listItemsDict)
        {
            Destroy(item.Value);
        }
        listItemsDict.Clear();
    }

    protected virtual void CreateListItem(object value)
    {
        GameObject listItem = Instantiate(demoListItem, listItemParent != null ? listItemParent : transform);
        listItem.GetComponentInChildren<ListItem>().SetValue(value);
        listItemsDict.Add(value, listItem);
        listItem.SetActive(true);
    }
}
