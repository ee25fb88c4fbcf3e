using UnityEngine;

/// <summary>
/// Turns a press and release that InputManager reports into a horizontal swipe. A swipe must cross
/// a fifth of the screen and run more sideways than up or down.
/// </summary>
public static class SwipeInput {

    public enum Direction {
        Left,
        Right
    }

    public static void CheckSwipe(Vector2 downPos, Vector2 upPos) {
        Vector2 delta = upPos - downPos;
        if (Mathf.Abs(delta.x) < Screen.width * 0.2f || Mathf.Abs(delta.x) < Mathf.Abs(delta.y)) {
            return;
        }
        SingletonBehaviour<IngameUIManager>.Instance.OnSwipe(delta.x > 0 ? Direction.Right : Direction.Left);
    }
}
