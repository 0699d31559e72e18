/*
 * Keeps a horizontal row of buff and aura icons in a single shared list, each icon placed distance
 * units after the previous one. Icons are found again by a name built from the picture name plus
 * the GUID. Deleting an icon slides the icons after it left to close the gap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBuffAuraList : MonoBehaviour
{
    #region Public Exposed To Editor

    public GameObject AuraItemPrefab;

    public GameObject BuffItemPrefab;

    public float distance = 25f;
    #endregion Public Exposed To Editor
    #region Private Vars

    private List<GameObject> items = new List<GameObject>();

    #endregion Private Vars

    #region Public Funcs
    public void OnBuffAdded(Rpg.Behavior.Buff buff)
    {
        GameObject item = Instantiate(BuffItemPrefab) as GameObject;
        // This name is the lookup key that OnBuffDeleted rebuilds from the same buff.
        item.name = buff.BuffConfig.PictureName + buff.GUID;
        item.transform.parent = transform;
        // New icons go at the end: with distance 25 and two icons already present, x = 50.
        item.transform.localPosition = new Vector3(distance * items.Count, 0f);
        UIBuffItem buffItem = item.GetComponent<UIBuffItem>();
        buffItem.Setup(buff);
        items.Add(item);
    }

    public void OnBuffDeleted(Rpg.Behavior.Buff buff)
    {
        bool finded = false;

        for (int n = 0; n < items.Count; ++n)
        {
            if (items[n].name == buff.BuffConfig.PictureName + buff.GUID)
            {
                finded = true;
                GameObject container = items[n];
                items.RemoveAt(n);
                if (container != null)
                {
                    Destroy(container);
                }

                // Stepping n back keeps the loop from skipping the item that moved into the
                // removed slot.
                --n;
            }
            else if (finded)
            {
                // Example: with icons at 0, 25 and 50, deleting the second moves the third to 25.
                items[n].transform.localPosition = new Vector3(distance * n, 0f);
            }
        }
    }

    public void OnAuraAdded(Rpg.Behavior.AuraBehavior aura)
    {
        GameObject item = Instantiate(AuraItemPrefab) as GameObject;
        item.name = aura.PicureName + aura.GUID;
        var pSprite = item.GetComponent<PackedSprite>();
        pSprite.Start();
        // A missing animation is skipped silently, unlike in UIBuffItem, which logs it.
        bool hasAnim = pSprite.GetAnim(aura.PicureName) != null;
        if (hasAnim)
        {
            pSprite.PlayAnim(aura.PicureName);
        }
        item.transform.parent = transform;
        item.transform.localPosition = new Vector3(distance * items.Count, 0f);
        items.Add(item);
    }

    public void OnAuraDeleted(Rpg.Behavior.AuraBehavior aura)
    {
        bool finded = false;

        for (int n = 0; n < items.Count; ++n)
        {
            if (items[n].name == aura.PicureName + aura.GUID)
            {
                finded = true;
                GameObject container = items[n];
                items.RemoveAt(n);
                if (container != null)
                {
                    Destroy(container);
                }

                --n;
            }
            else if (finded)
            {
                items[n].transform.localPosition = new Vector3(distance * n, 0f);
            }
        }
    }

    #endregion Public Funcs
}
