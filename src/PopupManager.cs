/*
 * Keeps a stack of popups so that only the top one is shown. Opening while another popup is up
 * closes the top one and waits, through the acting flag that Popup sets, for its animation to end.
 * It then pushes and opens the new one; popSelf first drops the old top from the stack. Closing
 * the top popup pops it and reopens the one below once the close finishes. Requests made while a
 * popup animates are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupManager : SingletonBehaviour<PopupManager> {

    #region VARIABLES

    private Stack m_popups;
    private bool m_popupActing;

    #endregion

    private void Start() {
        m_popups = new Stack();
    }

    public void OpenPopup(Popup popup, bool popSelf = false) {
        if(m_popupActing) { return; }
        bool pushPopup = true;
        // Example: with A on the stack, OpenPopup(B) closes A, and ClosePreviousRoutine pushes and
        // opens B when A's close ends, leaving A under B.
        if(m_popups.Count > 0) {
            pushPopup = false;
            ClosePrevious(popup);
            if (popSelf) {
                m_popups.Pop();
            }
        } 
        if(!pushPopup) { return; }
        PushPopup(popup);
    }

    private void PushPopup(Popup popup) {
        m_popups.Push(popup);
        popup.Open();
    }

    public void CloseTopPopup() {
        if (m_popups.Count <= 0 || m_popupActing) { return; }
        Popup popupToClose = (Popup)m_popups.Peek();
        popupToClose.Close();
        m_popups.Pop();
        if (m_popups.Count > 0) {
            OpenPrevious();
        }
    }

    private void OpenPrevious() {
        Popup previousPopupToOpen = (Popup)m_popups.Peek();
        StartCoroutine(OpenPreviousRoutine(previousPopupToOpen));   
    }

    /// <summary>
    /// Closes the visible popup and empties the stack without opening anything in its place.
    /// </summary>
    public void ClearPopupStack() {
        ClosePrevious();
        m_popups.Clear();
    }

    private void ClosePrevious(Popup newPopup = null) {
        if (m_popups.Count <= 0) { return; }
        Popup popupToClose = (Popup)m_popups.Peek();
        popupToClose.Close();
        if(newPopup) {
            StartCoroutine(ClosePreviousRoutine(newPopup)); 
        }
    }

    private IEnumerator OpenPreviousRoutine(Popup popup) {
        while (m_popupActing) { yield return null; }
        popup.Open();
    }

    private IEnumerator ClosePreviousRoutine(Popup popup) {
        while (m_popupActing) { yield return null; }
        PushPopup(popup);
    }

    public void SetPopupActing(bool state) {
        m_popupActing = state;
    }
}
