/*
 * Popup that lists one CustomizationButton per RocketCustomization item; Start builds the list
 * once from a prefab under m_buttonParent. Opening marks the page as open and points the in-game
 * back button at this page's close handler. On the first open only, it animates the scroll view
 * from near the bottom to the top. UpdateButtonStates lets a tile refresh all tiles after a
 * selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationPage : Popup {

    public ScrollRect m_scrollRect;
    public Transform m_buttonParent;
    public GameObject m_buttonPrefab;

    public bool IsOpen { get; private set; }

    private bool m_hasBeenOpenedBefore;
    private List<CustomizationButton> m_customizationButtons;

	private void Start () {
        m_customizationButtons = new List<CustomizationButton>();
        for (int i = 0; i < SingletonBehaviour<RocketCustomization>.Instance.Items.Length; i++) {
            // Each tile is parented and then given unit local scale and zero local position, so it
            // takes the parent's scale and origin instead of its world values.
            GameObject go = Instantiate(m_buttonPrefab.gameObject, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(m_buttonParent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            CustomizationButton button = go.GetComponent<CustomizationButton>();
            button.Initialize(SingletonBehaviour<RocketCustomization>.Instance.Items[i]);
            m_customizationButtons.Add(button);
        }
	}

    public void UpdateButtonStates() {
        for (int i = 0; i < m_customizationButtons.Count; i++) {
            m_customizationButtons[i].CheckState();
        }          
    }

    public override void Open() {
        base.Open();
        IsOpen = true;
        if(!m_hasBeenOpenedBefore) {
            StartCoroutine(ScrollUp());
        } 
        SingletonBehaviour<IngameUIManager>.Instance.BackButtonAction = SingletonBehaviour<IngameUIManager>.Instance.CloseCustomizationPage;
    }

    public override void Close() {
        base.Close();
        IsOpen = false;
    }

    private IEnumerator ScrollUp() {
        m_hasBeenOpenedBefore = true;
        float scrollTime = .5f;
        float timer = 0f;
        m_scrollRect.verticalNormalizedPosition = 0;
        float from = .25f;
        float to = 1f;
        // The timer grows by deltaTime / 0.5, so it reaches 1 after about half a second; at timer
        // 0.5 the position is 0.625. The assignment after the loop snaps the view exactly to the
        // top, because the loop stops before the lerp reaches 1.
        while (timer < 1f) {
            m_scrollRect.verticalNormalizedPosition = Mathf.Lerp(from, to, timer);
            timer += Time.deltaTime / scrollTime;
            yield return null;
        }
        m_scrollRect.verticalNormalizedPosition = to;
    }
}
