using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hero prefab: its stats and art, the items it wears and its two special gesture signs. The object's name is the
/// localizer key of the hero's name.
/// </summary>
public class Hero : MonoBehaviour
{
    public string Id;
    public string description;
    public Sprite icon;
    public float baseAttack;
    public float baseDefence;
    public float baseHp;
    public AnimationManager anim;
    public List<ItemObject> items = new List<ItemObject>();
    // Where worn items are mounted, indexed by ItemTemplate.ItemType.
    public List<Transform> itemSlots = new List<Transform>();
    public GameObject hair;
    // The two special signs: [0] is one of Triangle/Box/Circle/nZ, [1] one of Time/inf/iZ/W (the template names).
    public List<PointCloudGestureTemplate> signs = new List<PointCloudGestureTemplate>();

    public List<string> GetSigns()
    {
        return signs.ConvertAll((PointCloudGestureTemplate sign) => sign.name);
    }

    public List<PointCloudGestureTemplate> GetSignsObject()
    {
        return signs;
    }

    public List<ItemTemplate> GetUsedItems()
    {
        return items.ConvertAll((ItemObject item) => item.template);
    }

    // Weapons are drawn only during combos.
    public void ActivateItems()
    {
        items.ForEach((ItemObject item) => item.SetActive(true));
    }

    public void IdleItems()
    {
        items.ForEach((ItemObject item) => item.SetActive(false));
    }

    public void RemoveAllItems()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].Clear();
            Destroy(items[i].gameObject);
        }
        items.Clear();
    }

    public void RemoveHair()
    {
        hair.SetActive(false);
    }
}
