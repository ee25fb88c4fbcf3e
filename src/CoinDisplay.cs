/*
 * Shows the coin total and animates changes to it. While enabled, it listens to
 * ResourceManager.OnCoinAmountChanged. Each change restarts a counting coroutine that runs from
 * the last target total to the newly saved total. For gains, a "+amount" label appears for two
 * seconds before both numbers tween over about half a second, and the label hides one second
 * later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CoinDisplay : MonoBehaviour {

    public GameObject m_visuals;
    public Text m_amountText;
    public Text m_addAmountText;

    /// <summary>
    /// Last target total. The next animation starts from this value even when the previous count
    /// was cut short.
    /// </summary>
    private float oldCount;

    private Coroutine m_countRoutine;

    #region LIFECYCLE

    private void Start () {
        m_amountText.text = SaveData.GetCoinAmount().ToString();
        oldCount = SaveData.GetCoinAmount();
        m_addAmountText.gameObject.SetActive(false);
	}

    public void Hide() {
        m_visuals.SetActive(false);
    }

    public void Show() {
        m_visuals.SetActive(true);
    }

    #endregion

    #region EVENTS

    private void OnEnable() {
        ResourceManager.OnCoinAmountChanged += AddToAmount; 
    }

    private void OnDisable() {
        ResourceManager.OnCoinAmountChanged -= AddToAmount;
    }

    #endregion

    private void AddToAmount(int add) {
        if(m_countRoutine != null) {
            StopCoroutine(m_countRoutine);
        }
        float newAmount = SaveData.GetCoinAmount();
        m_countRoutine = StartCoroutine(CountSequence(oldCount, newAmount, add));
        oldCount = newAmount;
    }

    private IEnumerator CountSequence(float start, float end, int add) {
        if(add > 0) {
            m_addAmountText.gameObject.SetActive(true);
            m_addAmountText.text = "+" + add.ToString();
            yield return new WaitForSeconds(2.0f);
        }
        float time = 0f;
        // Example: from 100 to 150 with add 50, at time 0.5 the display shows 125 and the label
        // shows +25.
        while(time < 1f) {
            float count = Mathf.Lerp(start, end, time);
            m_amountText.text = ((int)count).ToString();
            float addCount = Mathf.Lerp(add, 0, time);
            m_addAmountText.text = "+" + ((int)addCount).ToString();
            // Doubling deltaTime makes the tween last about half a second.
            time += Time.deltaTime * 2;
            yield return new WaitForEndOfFrame();
        }
        m_amountText.text = ((int)end).ToString();
        m_addAmountText.text = "+0";
        yield return new WaitForSeconds(1.0f);
        m_addAmountText.gameObject.SetActive(false);
    }
}
