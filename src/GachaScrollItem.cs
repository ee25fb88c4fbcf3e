/*
 * Shows a customization item's sprite in m_image; Randomize swaps in any item from
 * RocketCustomization.GetRandomItem.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaScrollItem : MonoBehaviour
{
    public Image m_image;

    public void Initialize(CustomizationItem item)
    {
        m_image.sprite = item.Sprite;
    }

    public void Randomize()
    {
        CustomizationItem randomItem = SingletonBehaviour<RocketCustomization>.Instance.GetRandomItem();

        Initialize(randomItem);
    }
}
