/*
 * Starts the rocket's countdown and the on-screen countdown together, then destroys the button's
 * object so it can't be pressed again.
 */
using UnityEngine;

public class ButtonStartIgnition : MonoBehaviour {

    public void StartIgnition() {
        SingletonBehaviour<Rocket>.Instance.StartCountdown();
        SingletonBehaviour<Countdown>.Instance.StartCountdown();
        Destroy(gameObject);
    }
}
