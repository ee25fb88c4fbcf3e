/*
 * Runs one flight of the stacked rocket. Awake builds the engine stack from saved settings.
 * StartCountdown leads through CountdownSequence to Launch and IgnitionSequence, which ramps
 * CurrentThrust along a curve and starts the first engine. Each tap calls ThrustBoost, which adds
 * that engine's boost and, through EngineChange, drops the bottom engine and starts the next one.
 * An engine burning out raises MissedBoost, which blows up the whole rocket. FixedUpdate pushes
 * the body along its forward axis by CurrentThrust and, after game over, follows the fall to a
 * parachute or a ground explosion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds the launch ramp settings: ThrustCurve is sampled over 0..1 and scaled by ThrustMax, and
/// ThrustTime is the number of seconds the full ramp takes.
/// </summary>
[Serializable]
public class IgnitionVariables
{
    public AnimationCurve ThrustCurve;
    public float ThrustMax;
    public float ThrustTime;

}

[Serializable]
public class FlyingVariables
{
    //How much time until the current boost engine dies. Is adjusted when boosting.
    public float BoostTime;
    //How much boost one booster is worth.
    public float BoostPerPiece = 150;
}

public class Rocket : SingletonBehaviour<Rocket> {

    public const int MaxEngineCount = 14;

    [SerializeField]
    public IgnitionVariables IgnitionVariables;
    [SerializeField]
    public FlyingVariables FlyingVariables;

    /// <summary>
    /// FixedUpdate multiplies this value by Constants.ForceModifier along the forward axis. The
    /// ignition curve sets it, and each boost then adds to it.
    /// </summary>
    public float CurrentThrust { get; private set; }
    public Rigidbody RB { get; private set; }

    public EngineTop EngineTopPrefab;
    private GameObject m_engineTop;

    public Engine[] EngineSetup;
    public EngineTop EngineTop { get; private set; }
    public List<Engine> Engines { get; private set; }

    public int EnginePiecesLeft { get; private set; }
    private int EngineIndex;

    public Engine Engine { get; private set; }
    public AnimationCurve ScaleCurve;
    public AnimationCurve BoostCurve;

    /// <summary>
    /// InitializeEngines samples this curve once per engine to set that engine's m_scaleTime. The
    /// input runs from 1 for the bottom engine down to 0 for the top one.
    /// </summary>
    public AnimationCurve ScaleTimeCurve;

    public CustomizationItem CurrentItem { get; private set; }
    public bool Alive { get; private set; }

    /// <summary>
    /// Set once the rocket climbs above height 30 outside game over, and never cleared. The
    /// parachute can open only when this is true.
    /// </summary>
    public bool HasReachedParachuteAltitude { get; private set; }

    private bool m_hasGoneThroughClouds;

    public bool HasParachuteOpened { get; private set; }

    /// <summary>
    /// When set, Update calls ThrustBoost by itself as soon as the engine scale drops below
    /// PerfectScale3, so every change lands in the top tier.
    /// </summary>
    public bool m_debugHighscoreTestMode;

    private GameObject m_previousTopModel;

    void OnEnable()
    {
        // Subscribes here and unsubscribes in OnDisable, so a disabled rocket does not react to a
        // burnt-out engine.
        Engine.OnEngineBurntOut += MissedBoost;
    }

    void OnDisable()
    {
        Engine.OnEngineBurntOut -= MissedBoost;
    }

    public override void Awake()
    {
        base.Awake();

        Engines = new List<Engine>();
        RB = GetComponent<Rigidbody>();
        Alive = true;
        // Building the stack in Awake means Engines is filled before any Start runs; RocketEffects
        // and RocketTower read it in their Start.
        InitializeEngines(SaveData.GetLastUsedCustomizationItem());

    }

    /// <summary>
    /// Rebuilds the whole stack for an item. Old engines are destroyed and
    /// SaveData.GetEngineCount() new ones are created from EngineSetup in reverse index order, so
    /// the highest configured index sits at the bottom as Engines[0]. Each new engine is stacked on
    /// the bounds top of the one before it. Colors cycle through item.EngineColors: with 3 colors
    /// and 5 engines they run 0,1,2,0,1 from the bottom. A fresh EngineTop goes above the last
    /// engine.
    /// </summary>
    public void InitializeEngines(CustomizationItem item)
    {
        CurrentItem = item;

        //Destroy all previous engines
        for (int i = 0; i < Engines.Count; i++) Destroy(Engines[i].gameObject);
        // Destroy only takes effect at the end of the frame, so clearing the list here is what
        // keeps the old engines out of the new stack.
        Engines.Clear();

        // Starting at -1 leaves the first engine where it was instantiated. After that, the
        // counter indexes the engine just below the one being placed.
        int pieceCounter = -1;
        int engineCount = SaveData.GetEngineCount();

        int colorIndex = 0;
        
        for (int i = SaveData.GetEngineCount()-1; i >= 0; i--)
        {
            GameObject engineGO = Instantiate(EngineSetup[i].gameObject, Vector3.zero, Quaternion.identity );
            Engine engine = engineGO.GetComponent<Engine>();
            engine.transform.parent = transform;
            Engines.Add(engine);
            engine.SetMaterial(item, item.EngineColors[colorIndex]);

            if (pieceCounter >= 0) engine.transform.position = Engines[pieceCounter].GetBoundsTopPosition();
            pieceCounter++;

            // With 5 engines the inputs are 1, 0.75, 0.5, 0.25 and 0 from bottom to top.
            engine.m_scaleTime = ScaleTimeCurve.Evaluate(1f - (float)pieceCounter / (engineCount - 1));

            colorIndex++;
            if (colorIndex >= item.EngineColors.Length) colorIndex = 0;
        }

        Engine = Engines[0];
        EnginePiecesLeft = Engines.Count;

        if (EngineTop)
        {
            // Destroying the component leaves its GameObject, which the check below removes
            // through m_engineTop.
            Destroy(EngineTop);
            EngineTop = null;
        }
        if (m_engineTop) Destroy(m_engineTop);

        m_engineTop = Instantiate(EngineTopPrefab.gameObject, Vector3.zero, Quaternion.identity);
        EngineTop = m_engineTop.GetComponent<EngineTop>();
        m_engineTop.transform.parent = transform;
        // After the loop, pieceCounter equals Engines.Count - 1, so the top piece sits on the
        // highest engine.
        m_engineTop.transform.position = Engines[pieceCounter].GetBoundsTopPosition();
        EngineTop.ChangeModel(item.TopModel);

    }

    public void StartCountdown()
    {
        SingletonBehaviour<IngameUIManager>.Instance.OnStartCountdown();
        SingletonBehaviour<AchievementManager>.Instance.OnStartCountdown();

        GameManager.SetState(GameState.InCountdown);

        StartCoroutine(CountdownSequence());

    }

    /// <summary>
    /// Timeline: 1 second of waiting, then smoke, camera shake, the tower animation and thrust
    /// audio, then 1.25 seconds later Launch, for 2.25 seconds in total.
    /// </summary>
    IEnumerator CountdownSequence()
    {
        yield return new WaitForSeconds(1f);

        SingletonBehaviour<RocketEffects>.Instance.SetCountdownSmoke(true);
        SingletonBehaviour<CameraFollow>.Instance.Shake(0.15f, 0.985f, 3f);
        SingletonBehaviour<RocketTower>.Instance.OnIgnition();

        SingletonBehaviour<AudioManager>.Instance.StartThrust();

        yield return new WaitForSeconds(1.25f);

        Launch();
    }

    public void Launch()
    {
        GameManager.SetState(GameState.Flying);

        //Initial spin
        RB.angularVelocity = new Vector3(0f, 0f, -0.012f);

        StartCoroutine(IgnitionSequence());
    }

    IEnumerator IgnitionSequence()
    {
        // Taps are blocked for the first half of the ramp. The block lifts when the timer passes
        // 0.5, the same moment the first engine starts; with ThrustTime 2 that is after 1 second.
        UserInput.SetInput(false);

        SingletonBehaviour<RocketEffects>.Instance.SetBasicFlame(true);

        EngineTop.OnLaunch();
        
        bool started = false;
        float timer = 0f;

        // The tutorial marker is shown only for stacks with fewer than 6 engines, above the bottom
        // engine. ThrustBoost and MissedBoost both hide it.
        if (Engines.Count < 6)
        {
            SingletonBehaviour<RocketEffects>.Instance.InstantiateTutorialObj(Engines[0].GetBoundsTopPosition());
        }

        // When the loop ends, CurrentThrust keeps its last sampled value, and later boosts add on
        // top of it.
        while (timer <= 1f)
        {
            CurrentThrust = IgnitionVariables.ThrustCurve.Evaluate(timer) * IgnitionVariables.ThrustMax;
            timer += Time.deltaTime / IgnitionVariables.ThrustTime;

            if (timer >= 0.5f && !started)
            {
                started = true;
                UserInput.SetInput(true);
                Engine.StartSequence(0f);
            }

            if (timer >= 0.75f)
            {
                SingletonBehaviour<RocketEffects>.Instance.SetCountdownSmoke(false);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Handles a tap while flying. It adds the current engine's BoostAmount to CurrentThrust,
    /// freezes the engine's scale, reports that scale to the success indicator and to achievements,
    /// and starts EngineChange to move on to the next engine.
    /// </summary>
    public void ThrustBoost()
    {
        SingletonBehaviour<RocketEffects>.Instance.DeleteTutorial();

        CurrentThrust += Engine.BoostAmount;
        Engine.StopScale();
        SingletonBehaviour<SuccessIndicator>.Instance.ShowCorrectIndicator(Engine.Scale);
        SingletonBehaviour<AchievementManager>.Instance.OnEngineChanged(Engine.Scale);
        StartEngineChange();

        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.changeThruster, 0.7f);
    }

    void MissedBoost()
    {
        //Is equal to exploding

        SingletonBehaviour<RocketEffects>.Instance.DeleteTutorial();

        RB.isKinematic = true;

        // The bottom engine is hidden first, so the isActiveAndEnabled check below skips it and
        // only the engines above it explode.
        Engines[0].gameObject.SetActive(false);

        for (int i = 0; i < Engines.Count; i++)
        {
            if (Engines[i].isActiveAndEnabled)
            {
                Engines[i].Explode();
            }
        }
        EngineTop.Explode();

        SingletonBehaviour<RocketEffects>.Instance.SetBasicFlame(false);
        SingletonBehaviour<RocketEffects>.Instance.RocketExplosion(transform.position);

        UserInput.SetInput(false);

        GameManager.SetState(GameState.GameOver);

        SingletonBehaviour<GameManager>.Instance.GameOver(false);

        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.rocketExplosionBig);
        SingletonBehaviour<AudioManager>.Instance.StopThrust();

        SingletonBehaviour<AchievementManager>.Instance.OnRocketExplosion();
        SingletonBehaviour<IngameUIManager>.Instance.OnRocketExplosion();
    }

    void StartEngineChange()
    {
        StartCoroutine(EngineChange());
    }

    /// <summary>
    /// With one engine or none left, the flight ends through GameOver. Otherwise the engine's scale
    /// at the moment of the tap picks a reward tier and a pause length. The checks run in order, so
    /// the first threshold the scale is below decides; a scale at or above PerfectScale1 plays no
    /// particle and keeps the pause at 0. The spent engine is then used, removed, and the new
    /// Engines[0] starts with that pause.
    /// </summary>
    IEnumerator EngineChange()
    {
        Engine previousEngine = Engine;

        if (Engines.Count <= 1)
        {
            GameOver();
        }
        else
        {
            float pauseTime = 0f;

            if (Engine.Scale < Constants.PerfectScale3)
            {
                SingletonBehaviour<RocketEffects>.Instance.PlayPerfectParticle(RocketEffects.PerfectParticle.Perfect3);
                pauseTime = Constants.PerfectPauseTime3;
            }
            else if (Engine.Scale < Constants.PerfectScale2)
            {
                SingletonBehaviour<RocketEffects>.Instance.PlayPerfectParticle(RocketEffects.PerfectParticle.Perfect2);
                pauseTime = Constants.PerfectPauseTime2;
            }
            else if (Engine.Scale < Constants.PerfectScale1)
            {
                SingletonBehaviour<RocketEffects>.Instance.PlayPerfectParticle(RocketEffects.PerfectParticle.Perfect1);
                pauseTime = Constants.PerfectPauseTime1;
            }

            Engine.Use();
            // previousEngine is the same object as Engine, so this removes the bottom engine and
            // the next one moves to index 0.
            Engines.Remove(previousEngine);
            Engine = Engines[0];
            EnginePiecesLeft--;
            Engine.StartSequence(pauseTime);

            yield return null;
        }

        // Both branches reach this line; the switching branch gets here one frame later because of
        // its yield.
        SingletonBehaviour<RocketEffects>.Instance.SetBasicFlame(true);

    }


    /// <summary>
    /// Ends a flight in which every engine was used. From now on FixedUpdate returns before
    /// applying thrust, so gravity brings the rocket down. The trail, flame, top, highscore marker
    /// and audio switch to the falling phase.
    /// </summary>
    void GameOver()
    {
        GameManager.SetState(GameState.GameOver);
        RB.useGravity = true;
        SingletonBehaviour<RocketEffects>.Instance.StartTrailScale();

        SingletonBehaviour<RocketEffects>.Instance.HideBasicFlame();

        EngineTop.Hide();

        SingletonBehaviour<HighscoreMarker>.Instance.Initialize();

        SingletonBehaviour<AudioManager>.Instance.StartCapsuleFallLoop();
        SingletonBehaviour<AudioManager>.Instance.StartBeepLoop();

        SingletonBehaviour<AudioManager>.Instance.FadeOutThrust();
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.endFlight);
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.endWaitTime);

        UserInput.SetInput(false);
    }

    /// <summary>
    /// Highest whole-number height reached so far. The int cast truncates, so a height of 12.9 is
    /// stored as 12.
    /// </summary>
    private int m_previousScore;

    void FixedUpdate()
    {
        //If the current flight height is larger than the previous one
        m_previousScore = Mathf.Max(m_previousScore, (int)transform.position.y);
        
        // True when the current height is below the recorded peak.
        bool falling = m_previousScore > transform.position.y;

        // After game over only the fall is handled, and the thrust force below is skipped.
        if(GameManager.State == GameState.GameOver)
        {
            if(Alive)
            {
                // Reaching height 0 or below while still Alive ends the fall in an explosion. Both
                // this check and the parachute check set Alive to false, so whichever happens
                // first rules out the other.
                if(transform.position.y <= 0)
                {
                    SingletonBehaviour<RocketEffects>.Instance.GenerateGenericExplosion(transform.position);
                    SingletonBehaviour<AudioManager>.Instance.StopCapsuleFallLoop();
                    Alive = false;
                }
            }

            if(!m_ejectAudioPlayed && HasReachedParachuteAltitude)
            {
                //Parachute open audio
                if(transform.position.y < 130 && falling)
                {
                    // This flag makes the warning sound play only once: on the first descending
                    // physics step below height 130.
                    m_ejectAudioPlayed = true;
                    SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.preParachute);
                }
            }

            if (HasReachedParachuteAltitude)
            {
                // The parachute opens below height 30, but only if the rocket climbed above 30
                // earlier. A rocket that never got that high falls to the ground and explodes.
                if (transform.position.y < 30 && Alive)
                {
                    SingletonBehaviour<RocketEffects>.Instance.OpenParachute();
                    HasParachuteOpened = true;
                    Alive = false;
                    SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.parachuteOpen);
                    SingletonBehaviour<RocketEffects>.Instance.StartTrailReverseScale();
                }
            }
            
            return;
        }

        // This is checked only outside game over, so only the powered climb can set the altitude
        // flag.
        if(transform.position.y > 30)
        {
            HasReachedParachuteAltitude = true;
        }

        // The cloud sound plays once, the first time the rocket rises above height 75.
        if(transform.position.y > 75 && !m_hasGoneThroughClouds)
        {
            m_hasGoneThroughClouds = true;
            SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.goingThroughClouds);
        }

        //Fly

        RB.AddForce(transform.forward.normalized * CurrentThrust * Constants.ForceModifier, ForceMode.Force);
    }

    void Update()
    {
        // This is the automatic boost for the debug mode; it fires only while flying.
        if (Engine.Scale < Constants.PerfectScale3 && GameManager.State == GameState.Flying && m_debugHighscoreTestMode)
        {
            ThrustBoost();
        }
    }

    bool m_ejectAudioPlayed;

    /// <summary>
    /// Returns the midpoint between the bottom and top engines still in the stack. With one engine
    /// left, both ends are the same engine and its position is returned.
    /// </summary>
    public Vector3 GetMiddlePosition()
    {
        int count = Engines.Count - 1;
        Vector3 midPos = (Engines[0].transform.position + Engines[count].transform.position) / 2;
        return midPos;
    }
}
