/*
 * Holds the list of customization items and picks from it. AssignItem saves the chosen item and
 * rebuilds the rocket's engines with it. Random picks come from all items or only unowned ones.
 * The gacha list draws without repeats until ReInitializeGachaList refills it with every item.
 */
using UnityEngine;
using System.Collections.Generic;

public class RocketCustomization : SingletonBehaviour<RocketCustomization> {

    public CustomizationItem[] Items;

    public void AssignItem(CustomizationItem item)
    {
        SaveData.SaveLastUsedCustomizationItem(item);
        Rocket.Instance.InitializeEngines(item);
    }

    public CustomizationItem GetRandomLockedItem()
    {
        List<CustomizationItem> list = new List<CustomizationItem>();

        for (int i = 0; i < Items.Length; i++)
        {
            CustomizationItem item = Items[i];
            // Only items the save data does not mark as owned are candidates.
            if (!SaveData.OwnsCustomizationItem(item)) list.Add(item);
        }

        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count-1
        // can be picked.
        int index = UnityEngine.Random.Range(0, list.Count);
        return list[index];
    }

    public CustomizationItem GetRandomItem()
    {
        int index = UnityEngine.Random.Range(0, Items.Length);
        return Items[index];
    }

    private List<CustomizationItem> m_itemsInGacha = new List<CustomizationItem>();
    /// <summary>
    /// Call this before GetItemForGacha, because the draws shrink the list and nothing else refills
    /// it.
    /// </summary>
    public void ReInitializeGachaList()
    {
        m_itemsInGacha.Clear();
        for (int i = 0; i < Items.Length; i++) m_itemsInGacha.Add(Items[i]);
    }

    public CustomizationItem GetItemForGacha()
    {
        int index = UnityEngine.Random.Range(0, m_itemsInGacha.Count);
        var item = m_itemsInGacha[index];
        // Dropping the drawn entry keeps it from coming up again before the next refill.
        m_itemsInGacha.Remove(m_itemsInGacha[index]);
        return item;
    }
}
