/*
 * Makes its Button close the top popup in PopupManager's stack when clicked; the manager ignores
 * the click while a popup is animating.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PopupCloseButton : MonoBehaviour {

    #region LIFECYCLE

	private void Start () {
        GetComponent<Button>().onClick.AddListener(Close);
	}

	private void Close() {
        SingletonBehaviour<PopupManager>.Instance.CloseTopPopup();
	}

    #endregion
}
