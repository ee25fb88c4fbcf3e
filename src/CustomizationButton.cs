/*
 * One tile in the customization grid. The page calls Initialize with an item, and CheckState then
 * shows either the locked look or the item's sprite at the item's own icon scale. An owned tile is
 * highlighted when its item is the last used one. Tapping an owned tile passes the item to
 * RocketCustomization and asks the page to refresh every tile's state.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizationButton : MonoBehaviour {

    public Image m_iconImage;
    public GameObject m_unlockedContent;
    public GameObject m_lockedContent;
    public GameObject m_selectedHighlighter;

    public CustomizationItem Item { get; private set; }

    private CustomizationPage m_customizationPage;

	private void Start () {
        m_customizationPage = GetComponentInParent<CustomizationPage>();
	}

    public void Initialize(CustomizationItem item) {
        m_selectedHighlighter.SetActive(false);
        Item = item;
        CheckState();
    }

    public void CheckState() {
        m_unlockedContent.SetActive(false);
        m_lockedContent.SetActive(false);
        if (SaveData.OwnsCustomizationItem(Item)) {
            m_iconImage.sprite = Item.Sprite;
            m_iconImage.transform.localScale = new Vector3(Item.IconScaleFactor, Item.IconScaleFactor, 1.0f);
            m_unlockedContent.SetActive(true);
            m_selectedHighlighter.SetActive(false);
            // Items are matched by Name, so two items with the same name would both be
            // highlighted.
            if (SaveData.GetLastUsedCustomizationItem().Name == Item.Name) {
                m_selectedHighlighter.SetActive(true);
            }
        } else {
            m_lockedContent.gameObject.SetActive(true);
        }
    }

    public void AssignItem() {
        if (!SaveData.OwnsCustomizationItem(Item)) { return; }
        // The highlight is set at once, and the page refresh that follows reruns CheckState on
        // every tile.
        m_selectedHighlighter.SetActive(true);
        SingletonBehaviour<RocketCustomization>.Instance.AssignItem(Item);
        m_customizationPage.UpdateButtonStates();
    }
}
