using UnityEngine;

/// <summary>
/// The visual of an item, mounted on a hero's rig.
/// </summary>
public class ItemObject : MonoBehaviour
{
    public ItemTemplate template;
    // Shown while the item is in use (a drawn weapon) and while it rests.
    public GameObject activeObject;
    public GameObject idleObject;

    public void PlaceOnHero(Hero hero)
    {
        int slot = (int)template.type;
        transform.SetParent(slot < hero.itemSlots.Count ? hero.itemSlots[slot] : hero.transform, false);
        SetActive(false);
    }

    public void Clear()
    {
        transform.SetParent(null, false);
    }

    public void SetActive(bool active)
    {
        activeObject.SetActive(active);
        idleObject.SetActive(!active);
    }
}
