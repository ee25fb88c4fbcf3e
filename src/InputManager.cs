/*
 * Turns the mouse button state into one-frame press and release flags, and on release passes the
 * press and release positions to SwipeInput.CheckSwipe.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {
    public static bool OnDown { get; private set; }
    public static bool OnRelease { get; private set; }

    bool m_wasDown;
    Vector2 m_downPos;

    void Update() {
        var down = Input.GetMouseButton(0);
        OnDown = !m_wasDown && down;
        OnRelease = m_wasDown && !down;
        m_wasDown = down;
        if (OnDown) m_downPos = Input.mousePosition;
        if (OnRelease) SwipeInput.CheckSwipe(m_downPos, Input.mousePosition);
    }

}
