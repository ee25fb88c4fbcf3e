/*
 * Endlessly scrolls one randomly picked child Text, with a copy of it placed one text-height
 * below. Initialize must be called to pick the child and start the Scroll coroutine. Update feeds
 * in the mouse-button state, which speeds scrolling fivefold while held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollingLoopingText : MonoBehaviour
{
    RectTransform m_text;
    GameObject m_clone;

    public float m_scrollSpeed;

    bool m_holding;
    Coroutine m_scrollRoutine;

    Text m_childText;

    public void Initialize()
    {
        // Re-initializing hides the previously picked child and removes its clone before a new
        // pick.
        if(m_childText)
        {
            m_childText.gameObject.SetActive(false);
        }

        if(m_clone)
        {
            // Detaching before Destroy takes the clone out of the hierarchy at once, since Destroy
            // only runs at the end of the frame; otherwise the Instantiate below could copy the
            // old clone along with a re-picked child.
            m_clone.transform.SetParent(null);
            Destroy(m_clone.gameObject);
        }

        int childPos = Random.Range(0, transform.childCount);
        m_childText = transform.GetChild(childPos).GetComponent<Text>();
        m_childText.gameObject.SetActive(true);
        m_text = m_childText.GetComponent<RectTransform>();
        m_clone = Instantiate(m_text.gameObject);

        RectTransform c = m_clone.GetComponent<RectTransform>();
        c.SetParent(m_text);
        c.position = m_text.position;
        c.anchoredPosition = new Vector2(0, -m_text.rect.height);
        c.anchorMin = new Vector2(0.5f, 0.5f);
        c.localScale = Vector3.one;

        // Any running Scroll is stopped, so only one coroutine moves the text.
        if(m_scrollRoutine != null)
        {
            StopCoroutine(m_scrollRoutine);
        }
    
        m_scrollRoutine = StartCoroutine(Scroll());
    }

    private void Update()
    {
        m_holding = Input.GetMouseButton(0);
    }

    private IEnumerator Scroll()
    {
        float height = m_text.rect.height;

        Vector3 startPos = m_text.anchoredPosition;
        float scrollPos = 0;

        while(true)
        {
            // Y wraps within (-height, 0]: with height 100 and scrollPos 250, y is -50.
            m_text.anchoredPosition = new Vector3(startPos.x, -scrollPos % height);

            if(m_holding)
            {
                scrollPos += m_scrollSpeed * Time.deltaTime * 5;
            }
            else
            {
                scrollPos += m_scrollSpeed * Time.deltaTime;
            }    

            yield return null;
        }
    }
}
