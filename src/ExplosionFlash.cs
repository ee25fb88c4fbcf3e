using UnityEngine;

/// <summary>
/// Full-screen flash: Flash starts the fade of the ColorFadeEffect on the same object.
/// </summary>
[RequireComponent(typeof(ColorFadeEffect))]
public class ExplosionFlash : SingletonBehaviour<ExplosionFlash> {

    public void Flash() {
        GetComponent<ColorFadeEffect>().StartSequence();
    }
}
