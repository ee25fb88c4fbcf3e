/*
 * Turns taps into boosts: while the game is flying and input is enabled, each press calls
 * ThrustBoost on the Rocket on the same object. InputEnabled is static, so Rocket can block and
 * reopen taps during ignition and at game over.
 */
using UnityEngine;

public class UserInput : MonoBehaviour
{
    public static bool InputEnabled { get; private set; }

    private Rocket m_rocket;

    // Use this for initialization
    void Start()
    {
        SetInput(true);

        m_rocket = GetComponent<Rocket>();
    }

    // Update is called once per frame
    void Update()
    {
        if (InputManager.OnDown)
        {
            if (GameManager.State == GameState.Flying && InputEnabled)
            {
                m_rocket.ThrustBoost();
            }
            else if(GameManager.State == GameState.GameOver && InputEnabled)
            {

            }
        }
    }
    
    public static void SetInput(bool enabled)
    {
        InputEnabled = enabled;
    }

}
