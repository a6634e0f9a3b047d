using System.Collections.Generic;

/// <summary>
/// The items one hero wears, by hero id.
/// </summary>
[System.Serializable]
public class HeroEquipment
{
    public string heroName;
    public List<ItemTemplate> equipedItems = new List<ItemTemplate>();
}
