/*
 * Makes its Button open the popup set in the inspector through PopupManager, which closes any
 * current popup first and ignores clicks during animations.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PopupOpenButton : MonoBehaviour {

    [Header("Drag any Popup from the scene here:")]
    public Popup m_popup;

    #region LIFECYCLE

	private void Start () {
        GetComponent<Button>().onClick.AddListener(OpenPopup);
    }

    private void OpenPopup() {
        SingletonBehaviour<PopupManager>.Instance.OpenPopup(m_popup);
    }

    #endregion
}
