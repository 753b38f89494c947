/*
 * Builds list rows from a List<Hashtable>, each Hashtable becoming one clone of prefabItem.
 * itemLookup maps Hashtable keys to children inside that prefab. SetupPrefab must first detach and
 * deactivate the template and record each linked child's path from the prefab root.
 * SetupPrefabInstanceWithItemData then uses those paths to find the matching child in every clone,
 * and AssignDataToListItemInstance writes each value according to its type. SetListData rebuilds
 * the rows, lays them out with a UIGrid or UITable, links key navigation through SetupKeys and
 * restores the selected row position.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NGUI_ListPopulator : MonoBehaviour
{
    [Serializable]
    public class ListItemLookup
    {
        public GameObject objectLink;
        public string id = ""; //Used to look-up item data to assign to object
        [NonSerialized]
        public string objectPath = ""; //path to object relative to the list item root, not including the root
    }

    public GameObject prefabItem; //prefab - requires some early elements for configuration
    public ListItemLookup[] itemLookup;

    public string itemNamePrefix = "";

    /// <summary>
    /// 0 means not captured yet. The first SetListData with a grid or widget records it, and it is
    /// never taken again.
    /// </summary>
    [NonSerialized]
    private float originalCellHeight; //IF setting scaleToTotalSize
    [NonSerialized]
    private int originalButtonHeight; //IF setting scaleToTotalSize
    /// <summary>
    /// 0 turns scaling off. Otherwise it is the total height the rows must fit in, spread over the
    /// item count.
    /// </summary>
    public float scaleToTotalSize; //value it ignored if 0. Ensures that list won't exceed this size. May deform buttons!
    public float scalePadding; //spacing between each item w/TotalSize

    private List<Hashtable> itemData;

    /// <summary>
    /// Computes the lookup paths before any SetListData. Since SetupPrefab acts only while the
    /// template is active, later calls leave the recorded paths alone.
    /// </summary>
    private void OnEnable()
    {
        SetupPrefab(prefabItem, itemLookup);
    }

	/// <summary>
	/// This object's own UIKeyNavigation supplies the entry point (its onUp), the left and right
	/// targets, and the exit (its onDown). With rows A, B, C: A.onUp is that entry object, B.onUp
	/// is A, C.onUp is B. A.onDown is B and B.onDown is C, each only when still empty, and C.onDown
	/// is the list's onDown.
	/// </summary>
	public void SetupKeys()
	{
		UIKeyNavigation keyNavigation = gameObject.GetComponent<UIKeyNavigation>();

        Transform trans = transform;

        int numItems = trans.childCount;
        GameObject startElementUpNav = (keyNavigation) ? keyNavigation.onUp : null;
        // Starting from the entry object lets the element above the list get its empty onDown
        // pointed at the first row. This needs the entry object to carry a UIKeyNavigation.
        UIKeyNavigation prevKeyNav = (startElementUpNav != null) ? startElementUpNav.GetComponent<UIKeyNavigation>() : null;

        for (int i = 0; i < numItems; i++)
		{
            GameObject obj = trans.GetChild(i).gameObject;

			UIKeyNavigation keys = obj.GetComponent<UIKeyNavigation>();
			if (!keys)
			{
				keys = obj.AddComponent<UIKeyNavigation>();
				keys.constraint = UIKeyNavigation.Constraint.Explicit;
			}

            if (keys)
            {
                keys.onUp = (prevKeyNav) ? prevKeyNav.gameObject : null;

                if (keyNavigation && keyNavigation.onRight)
                {
                    keys.onRight = keyNavigation.onRight;
                }

                if (keyNavigation && keyNavigation.onLeft)
                {
                    keys.onLeft = keyNavigation.onLeft;
                }

                if (prevKeyNav && prevKeyNav.onDown == null)
                {
                    prevKeyNav.onDown = keys.gameObject;
                }

                if (i == numItems - 1 && keyNavigation)
                    keys.onDown = keyNavigation.onDown;
            }

			prevKeyNav = keys;
		}
	}

    public void Clear()
    {
        if (!prefabItem)
        {
            Debug.Log("No prefab item set for list populator " + gameObject.name);
            return;
        }

        NGUIManager.DeleteAllChildren(gameObject);
    }

    public void SetListData(List<Hashtable> Data)
    {
        if (!prefabItem)
        {
            Debug.Log("No prefab item set for list populator " + gameObject.name);
            return;
        }

        UIGrid grid = gameObject.GetComponent<UIGrid>();
        // The grid takes precedence: a UITable is looked up only when there is no UIGrid.
        UITable table = (grid) ? null : gameObject.GetComponent<UITable>();

        //Store original values
        if (originalCellHeight == 0 && grid)
        {
            originalCellHeight = grid.cellHeight;
        }

        UIWidget button = prefabItem.GetComponent<UIWidget>();
        if (originalButtonHeight == 0 && button)
        {
            originalButtonHeight = button.height;
        }

        SetupPrefab(prefabItem, itemLookup);

        // Resizes the template's widget, so every clone inherits the height. For 400 total, 10
        // padding and 5 items: 400 - 4*10 = 360, and 360/5 = 72, so the height is min(original,
        // 72).
        if (scaleToTotalSize != 0 && Data.Count > 0 && button)
        {
            float dataCount = Data.Count;
            float _vertSize = scaleToTotalSize - ((dataCount - 1) * scalePadding);
            float _fitVertSize = _vertSize / dataCount;
            button.height = Mathf.Min(originalButtonHeight, (int)_fitVertSize);
        }

        int index = -1;
        // Remembers the selected row's index, if it is a direct child, before the rows are
        // deleted. It is clamped and reselected after the rebuild.
        GameObject sel = NGUIManager.SelectedObject();

        Transform parent = gameObject.transform;
        if (sel)
        {
            //Layout Change Revert
            for (int i = 0; i < parent.childCount; i++)
            {
                if (parent.GetChild(i).gameObject == sel)
                {
                    index = i;
                    break;
                }
            }
        }

        NGUIManager.DeleteAllChildren(gameObject);

        itemData = Data;
        int idx = 0;

        /*Create a Clone of the prefab that you can delete -- will want to clear the previous list
         just in case
        */
        foreach (Hashtable itemEntry in itemData)
        {
            GameObject newInstance = NGUITools.AddChild(gameObject, prefabItem);

            newInstance.SetActive(true);
            // Rows are named prefix plus position, e.g. prefix "Item" gives Item0, Item1.
            newInstance.name = (itemNamePrefix + idx);
            SetupPrefabInstanceWithItemData(itemEntry, itemLookup, newInstance);
            SetupSpecialKeys(itemEntry, newInstance);
            idx++;
        }

        if (table)
        {
            table.enabled = true;
            table.Reposition();
        }
        else if (grid)
        {
            if (scaleToTotalSize != 0)
            {
                int dataCount = Data.Count;
                // For 400 total, 5 items and 10 padding, this is 400/5 + 10 = 90, capped at the
                // recorded original cell height.
                float _fitCellHeight = scaleToTotalSize / dataCount + scalePadding;
                grid.cellHeight = Mathf.Min(originalCellHeight, _fitCellHeight);
            }
            
            grid.enabled = true;
            grid.Reposition();

        }

        SetupKeys();

        if (index >= 0 && parent.childCount > 0)
        {
            // If the list shrank, e.g. index 7 with 5 rows left, the last row (index 4) gets the
            // selection.
            index = Mathf.Clamp(index, 0, parent.childCount - 1);
            GameObject selectObj = parent.GetChild(index).gameObject;
            NGUIManager.SetSelectedObject(selectObj);
        }
    }

    /// <summary>
    /// The "OnClick" value must be a UIEventListener.VoidDelegate. It is added to the click
    /// listener on the row's root object.
    /// </summary>
    void SetupSpecialKeys(Hashtable itemData, GameObject item)
    {
        if (itemData.ContainsKey("OnClick"))
        {
            UIEventListener.Get(item).onClick += (UIEventListener.VoidDelegate)itemData["OnClick"];
        }
    }

    /// <summary>
    /// When the list object itself gets selected, the selection moves to the first row, provided
    /// that row is active and has a UIKeyNavigation.
    /// </summary>
    public void OnSelect(bool isSelected)
    {
        if (isSelected && transform.childCount > 0)
        {
            GameObject firstEntry = transform.GetChild(0).gameObject;
            UIKeyNavigation keyNavigation = firstEntry.GetComponent<UIKeyNavigation>();
            if (firstEntry.activeInHierarchy && keyNavigation)
            {
                NGUIManager.SetSelectedObject(keyNavigation.gameObject);
            }
        }
    }

    /*--------------------------------------------------------------------------------
    --------------STATIC STUFF THAT LETS US LOOK UP ITEM DATA ANYWHERE-----------------
    --------------------------------------------------------------------------------*/

    public static void SetupPrefab(GameObject prefab, ListItemLookup[] itemLookupTable)
    {
        if (prefab && prefab.activeSelf)
        {
            // Detaches the template so it is no longer a child of any list and leaves it inactive.
            // Clones are activated one by one in SetListData.
            prefab.transform.parent = null;
            prefab.SetActive(false);
            Transform root = prefab.transform;
            foreach (ListItemLookup item in itemLookupTable)
            {
                if (item.objectLink && item.objectLink.transform.IsChildOf(root) && item.objectLink.transform != root)
                {
                    Transform finder = item.objectLink.transform.parent;
                    string path = item.objectLink.name;
                    while (finder != root)
                    {
                        path = finder.name + "/" + path;
                        finder = finder.parent;
                    }

                    item.objectPath = path;
                }
                else
                {
                    Debug.Log("itemLookup in ListPopulator wasn't a child of list object, or objectLink was null: " + item.id);
                }
            }
        }
    }

    /// <summary>
    /// Keys missing from itemData leave their child untouched. A key whose path is not found in the
    /// clone is only logged.
    /// </summary>
    public static void SetupPrefabInstanceWithItemData(Hashtable itemData, ListItemLookup[] itemLookup, GameObject newInstance)
    {
        for (int i = 0; i < itemLookup.Length; i++)
        {
            string key = itemLookup[i].id;

            if (itemData.ContainsKey(key))
            {
                object assignData = itemData[key];
                Transform target = newInstance.transform.Find(itemLookup[i].objectPath);
                if (target)
                {
                    AssignDataToListItemInstance(target.gameObject, assignData);
                }
                else
                {
                    Debug.Log("error: couldn't find child item for list instance called " + itemLookup[i].objectPath);
                }
            }
        }

    }

    /// <summary>
    /// Strings over 5 characters beginning with "http:" or "https:" start a download, which runs
    /// only if a GameState instance exists. Any other string goes to both a UILabel and a UISprite
    /// if present. A Texture, or null, is assigned to a UITexture, so null clears it. A bool sets
    /// the active state. Other types are ignored.
    /// </summary>
    private static void AssignDataToListItemInstance(GameObject objectInstance, object data)
    {
        if (!objectInstance)
        {
            Debug.LogError("NGUI_ListPopulator.AssignDataToListItemInstance called with no objectInstance!");
            return;
        }

        UITexture uiTextureInstance = objectInstance.GetComponent<UITexture>();

        if (data is string)
        {
            string stringData = data as string;
            if (stringData.Length > 5 && (stringData.StartsWith("http:") || stringData.StartsWith("https:")))
            {
                if (GameState.Instance()) //connect to remote source to grab data
                    GameState.Instance().StartCoroutine(FetchRemoteData(objectInstance, stringData));
            }
            else
            {
                UILabel label = objectInstance.GetComponent<UILabel>();
                if (label)
                {
                    label.text = data as string;
                }

                UISprite sprite = objectInstance.GetComponent<UISprite>();
                if (sprite)
                {
                    sprite.spriteName = stringData;
                }
            }
        }
        else if ((uiTextureInstance != null) && ((data is Texture) || (data == null)))
        {
            uiTextureInstance.mainTexture = (data as Texture);
        }
        else if (data is bool)
        {
            objectInstance.SetActive((bool)data);
        }
    }

    /// <summary>
    /// Runs on GameState after the row may already be gone. A destroyed target compares equal to
    /// null, so the download is dropped. The WWW is disposed on every path.
    /// </summary>
    private static IEnumerator FetchRemoteData(GameObject widgetObj, string dataURL)
    {
        // Start a download of the given URL
        WWW www = new WWW(dataURL);

        // Wait for download to complete
        yield return www;

        if (widgetObj == null)
        {
            Debug.Log("Tried to fetch remote data with null object");
            www.Dispose();
            yield break;
        }

        // assign texture, if loaded correctly
        if (www.error == null)
        {
            UITexture widgetUITexture = widgetObj.GetComponent<UITexture>();
            if (widgetUITexture)
            {
                widgetUITexture.mainTexture = www.texture;
            }
        }
        else
        {
            Debug.Log("Couldn't find remote data at: " + dataURL);
        }
        www.Dispose();
    }
}
