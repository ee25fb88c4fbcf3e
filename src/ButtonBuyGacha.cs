/*
 * Press-and-release button that buys a random customization draw. Initialize runs on each enable
 * and picks one of three views: all items owned, affordable (enabled, raised look) or too few
 * coins (disabled). Pressing switches to the pressed look, and dragging off cancels. Releasing
 * over the button calls Purchase, which deducts the item cost, keeps the pressed look and hands
 * off to the GachaPage found in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonBuyGacha : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {

    public GameObject m_upContent;
    public GameObject m_downContent;
    public GameObject m_notAvailableContent;
    public GameObject m_allOutContent;
    public Text[] m_priceTexts;

    /// <summary>
    /// Gates all three pointer handlers. Initialize sets it from the coin check, and outside code
    /// can set it through SetEnabled.
    /// </summary>
    private bool m_enabled;
    /// <summary>
    /// Set when the pointer leaves after a press, so the release that follows does not buy.
    /// </summary>
    private bool m_exited;

    private GachaPage m_gachaPage;
    /// <summary>
    /// True from a purchase until the next Initialize, so further releases cannot start another
    /// draw while one runs.
    /// </summary>
    private bool m_gachaOnGoing;


    private void Start() {
        m_gachaPage = FindObjectOfType<GachaPage>();
        for (int i = 0; i < m_priceTexts.Length; i++) {
            m_priceTexts[i].text = ResourceManager.CustomizationItemCost.ToString();
        }
    }

    private void OnEnable(){
        Initialize();
    }

    public void SetEnabled(bool enabled) {
        m_enabled = enabled;
    }

    public void Initialize() {
        m_gachaOnGoing = false;
        m_upContent.SetActive(false);
        m_downContent.SetActive(false);
        m_notAvailableContent.SetActive(false);
        m_allOutContent.SetActive(false);
        if (SaveData.HasPlayerGotAllCustomizationItems()) {
            m_allOutContent.SetActive(true);
            return;
        } 
        if(ResourceManager.HasEnoughCoins(ResourceManager.CustomizationItemCost)) {
            m_enabled = true;
            m_upContent.SetActive(true);
        } else {
            m_enabled = false; 
            m_notAvailableContent.SetActive(true);
        }
    }

    /// <summary>
    /// Repeats the ownership and coin checks, so a direct call cannot buy without enough coins or
    /// when nothing is left to win.
    /// </summary>
    public void Purchase() {
        if (SaveData.HasPlayerGotAllCustomizationItems()) {
            return;
        }
        if(!ResourceManager.HasEnoughCoins(ResourceManager.CustomizationItemCost)) {
            return; 
        }
        ResourceManager.DeductCoins(ResourceManager.CustomizationItemCost);
        m_gachaOnGoing = true;
        m_upContent.SetActive(false);
        m_downContent.SetActive(true);
        m_gachaPage.StartGacha();
    }

    #region EVENTS

    public void OnPointerDown(PointerEventData data) {
        if(!m_enabled) { return; }
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.buttonGachaActivate, 1.0f, 1.0f); 
        m_upContent.SetActive(false);
        m_downContent.SetActive(true);
        m_exited = false;
    } 

    public void OnPointerUp(PointerEventData data) {
        if(!m_enabled || m_exited || m_gachaOnGoing) { return; }
        m_downContent.SetActive(false);
        m_upContent.SetActive(true);
        // The raised look is restored first, and Purchase switches back to the pressed look if the
        // buy goes through.
        Purchase();
    } 

    public void OnPointerExit(PointerEventData data) {
        if(!m_enabled) { return; }
        m_downContent.SetActive(false);
        m_upContent.SetActive(true);
        m_exited = true;
    } 

    #endregion
}
