/*
 * Main menu popup whose Start re-reads saved state to set up the add-piece button, its price tag,
 * the customization icon and highlight, and the no-ads button. Open calls Start again, so the page
 * is refreshed every time it reappears. OnStartCountdown hides these controls for the flight, and
 * the peak and explosion handlers bring back the best score.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainPage : Popup
{
    public BestScoreDisplay m_bestScoreDisplay;

    public GameObject m_addPieceButton;
    public GameObject m_customizationButton;

    public GameObject m_nextPiecePriceContainer;
    public Text m_nextPiecePriceText;
    public Image m_capsuleIcon;

    public GameObject m_buttonNoAds;

    public GameObject m_flickerCustomization;

    public GameObject m_leaderboardsButton;

    public void Start()
    {
        // The price container is hidden first and re-shown only when a piece remains and the
        // player cannot afford it.
        HideNextPieceContainer();

        // Below the engine cap the price text is always updated, and the add button is hidden only
        // when coins fall short; at the cap the add button is hidden.
        if(SaveData.GetEngineCount() < Rocket.MaxEngineCount)
        {
            m_nextPiecePriceText.text = ResourceManager.GetNextPiecePrice().ToString();

            if(!ResourceManager.HasEnoughCoins(ResourceManager.GetNextPiecePrice()))
            {
                m_nextPiecePriceContainer.SetActive(true);
                m_addPieceButton.SetActive(false);
            }
        }
        else
        {
            m_addPieceButton.SetActive(false);
            HideNextPieceContainer();
        }

        UpdateCustomizationIcon();
        UpdateAddPieceButton();
        CheckIAP();
        CheckFlickerings();
    }

    public void CheckIAP()
    {
        if(SaveData.OwnsNoAds())
        {
            // Only ever hides the button; nothing here shows it again.
            m_buttonNoAds.SetActive(false);
        }
    }

    public override void Open()
    {
        base.Open();
        Start();
    }

    private void UpdateAddPieceButton()
    {
        m_addPieceButton.GetComponent<ButtonAddPiece>().Start();
    }

    public void CheckFlickerings()
    {
        m_flickerCustomization.SetActive(false);

        // The customization highlight turns on only when an item is affordable and at least one
        // item is still unowned.
        if(ResourceManager.HasEnoughCoins(ResourceManager.CustomizationItemCost) && !SaveData.HasPlayerGotAllCustomizationItems())
        {
            m_flickerCustomization.SetActive(true);
        }
    }

    public void UpdateCustomizationIcon()
    {
        m_capsuleIcon.sprite = SaveData.GetLastUsedCustomizationItem().Sprite;
    }

    public void HideNextPieceContainer()
    {
        m_nextPiecePriceContainer.SetActive(false);
    }

    public void OnStartCountdown()
    {
        m_buttonNoAds.SetActive(false);
        HideNextPieceContainer();
        m_bestScoreDisplay.Hide();
        m_addPieceButton.SetActive(false);
        m_customizationButton.SetActive(false);
        m_leaderboardsButton.SetActive(false);
    }

    public void OnPeakAchieved()
    {
        m_bestScoreDisplay.Show();
        m_bestScoreDisplay.UpdateScoreText();

    }

    public void OnRocketExplosion()
    {
        m_bestScoreDisplay.Show();
        m_bestScoreDisplay.UpdateScoreText();
    }
}
