/*
 * Buy button for an extra rocket engine. Start shows the next engine price and greys out the price
 * text and coin icon when the player is short of coins. It hides the button once the engine count
 * reaches the rocket maximum. Buying deducts the coins and stores the new engine count. It then
 * rebuilds the rocket's engines with the last used item, rescales the tower and plays the flash,
 * sound and particles. Finally it reruns this Start and the main page's Start to refresh both.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAddPiece : MonoBehaviour {

    public Text m_priceText;
    public Image m_coinIcon;
    public Color m_textDisabledColor;
    public Color m_iconDisabledColor;
    public GameObject m_tutorial;

    #region LIFECYCLE

    public void Start() {
        // The early return keeps Start from reading the price table at an engine count of the
        // maximum or beyond.
        if (SaveData.GetEngineCount() >= Rocket.MaxEngineCount) {
            gameObject.SetActive(false);
            return;
        }
        m_priceText.text = ResourceManager.GetNextPiecePrice().ToString();
        if (!ResourceManager.HasEnoughCoins(ResourceManager.GetNextPiecePrice())) {
            m_priceText.color = m_textDisabledColor;
            m_coinIcon.color = m_iconDisabledColor;
        }
        CheckTutorial();
    }
    #endregion

    private void CheckTutorial() {
        if (m_tutorial == null) { return; }
        int engineCount = SaveData.GetEngineCount();
        m_tutorial.SetActive(false);
        // The hint shows only when the player can afford a piece and still has 5 engines, the
        // default engine count that SaveData gives a new save.
        if (ResourceManager.HasEnoughCoins(ResourceManager.GetNextPiecePrice()) && engineCount == 5) {
            m_tutorial.SetActive(true);
        }
    }

    public void AddPiece() {
        if(!ResourceManager.HasEnoughCoins(ResourceManager.GetNextPiecePrice())) { return; }
        ResourceManager.DeductCoins(ResourceManager.GetNextPiecePrice());
        int engineCount = SaveData.GetEngineCount();
        SaveData.SaveEngineCount(engineCount + 1);
        SingletonBehaviour<ExplosionFlash>.Instance.Flash();
        SingletonBehaviour<Rocket>.Instance.InitializeEngines(SaveData.GetLastUsedCustomizationItem());
        SingletonBehaviour<RocketTower>.Instance.SetScale();
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.rocketConstruct, 1.0f, 1.0f); 
        SingletonBehaviour<RocketEffects>.Instance.PlayConstructParticle();
        // Rerunning Start refreshes the price text and hint for the new engine count, and hides
        // the button once the maximum is reached.
        Start();
        SingletonBehaviour<IngameUIManager>.Instance.MainPage.Start();
        if (m_tutorial != null) {
            m_tutorial.SetActive(false);
        }
    }
}
