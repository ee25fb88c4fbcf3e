/*
 * Owns the rocket's visual effects and keeps them in place. Update moves the flame and trail to
 * the -Z end of the current engine and sizes the thruster to match it. Rocket calls the other
 * methods at each phase: countdown smoke, the basic flame, perfect-tier particles, explosions, the
 * parachute, and trail widening or shrinking at the end. Explosion objects are created up front in
 * two pools (15 engine, 30 generic), and an index hands them out in order. Start reads
 * Rocket.Instance.Engines, so it relies on Rocket's Awake having built them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class FlameEffectVariables
{
    public Transform FlameParent;
    public ParticleSystem ParticleBasicFlame;
    public ParticleSystem ParticleCountdownSmoke;
    public ParticleSystem ParticlePerfect1;
    public ParticleSystem ParticlePerfect2;
    public ParticleSystem ParticlePerfect3;
}

[Serializable]
public class TrailEffectVariables
{
    public Transform TrailParent;
    public TrailRenderer[] Trails;
    public GameObject TrailGlow;

    public void SetTrailVisible(bool enabled)
    {
        TrailParent.gameObject.SetActive(enabled);
    }
}

public class RocketEffects : SingletonBehaviour<RocketEffects> {

    [SerializeField]
    public TrailEffectVariables TrailEffectVariables;
    [SerializeField]
    public FlameEffectVariables FlameEffectVariables;

    public Transform m_iceParticleParent;
    public ParticleSystem m_iceParticles;
    public GameObject m_explosionPrefab;
    public GameObject m_rocketExplosionPrefab;
    
    public GameObject m_rocketPiecePrefab;

    public GameObject m_parachutePrefab;

    public GameObject m_tutorialPrefab;
    private GameObject m_tutorialObject;

    public Transform m_thrusterParent;

    public Transform m_constructParticleParent;
    public ParticleSystem m_constructParticle;

    int m_engineExplosionIndex;
    int m_genericExplosionIndex;

    List<ExplosionEffect> m_engineExplosions = new List<ExplosionEffect>();
    List<ExplosionEffect> m_genericExplosions = new List<ExplosionEffect>();
    Coroutine m_basicFlameScaleRoutine;

    public enum PerfectParticle
    {
        Perfect1,
        Perfect2,
        Perfect3
    }

	void Start () {
        TrailEffectVariables.SetTrailVisible(false);
        // The ice and construct particles sit at the last engine in the list, which
        // InitializeEngines stacks at the top.
        m_iceParticleParent.position = Rocket.Instance.Engines[Rocket.Instance.Engines.Count - 1].transform.position;
        m_constructParticleParent.position = Rocket.Instance.Engines[Rocket.Instance.Engines.Count - 1].transform.position;

        PrewarmEngineExplosions();
        PrewarmGenericExplosions();

    }
	
	// Update is called once per frame
	void Update () {
        EffectPositions();
        UpdateThrusterScale();
	}

    public void UpdateThrusterScale()
    {
        // If no thruster parent is assigned, there is nothing to scale.
        if (!m_thrusterParent) return;

        float tempScale = Rocket.Instance.Engine.ThrusterScale;
        m_thrusterParent.localScale = new Vector3(tempScale, tempScale, tempScale);
    }

    public void InstantiateTutorialObj(Vector3 pos)
    {
        m_tutorialObject = Instantiate(m_tutorialPrefab.gameObject, pos, Quaternion.identity);
        // Parenting the marker to the rocket makes it move with the stack.
        m_tutorialObject.transform.parent = Rocket.Instance.transform;
    }

    public void DeleteTutorial()
    {
        // This only deactivates the marker, and does nothing if no marker was created.
        if(m_tutorialObject)m_tutorialObject.SetActive(false);
    }

    public void SetBasicFlame(bool enabled)
    {
        if(enabled) FlameEffectVariables.ParticleBasicFlame.Play();
        else FlameEffectVariables.ParticleBasicFlame.Stop();

    }

    public void SetCountdownSmoke(bool enabled)
    {
        // The trail becomes visible on both calls, so it appears with the countdown smoke and
        // stays on after the smoke stops.
        TrailEffectVariables.SetTrailVisible(true);

        if (enabled)
        {
            m_iceParticles.Play();
            FlameEffectVariables.ParticleCountdownSmoke.Play();
        }
        else
        {
            m_iceParticles.Stop();
            FlameEffectVariables.ParticleCountdownSmoke.Stop();
        }
    }

    /// <summary>
    /// Places the flame and trail along the engine's local -Z axis. The starting point is the
    /// scaleable's position, and the distance is m_height times the local z scale. For example,
    /// m_height 2 and scale z 0.5 put the point 1 unit along that axis, which follows the engine as
    /// it shrinks.
    /// </summary>
    void EffectPositions()
    {
        // Tracking stops once the rocket is no longer alive or has no current engine.
        if (!Rocket.Instance.Alive || Rocket.Instance.Engine == null) return;

        Transform transform = Rocket.Instance.Engine.m_scaleable;

        float posOffset = Rocket.Instance.Engine.m_height;

        Vector3 line = transform.TransformVector(new Vector3(0, 0, -1));
        // Normalizing strips the scale that TransformVector includes, so only the z scale below
        // sets the distance.
        line.Normalize();

        posOffset = transform.localScale.z * posOffset;

        Vector3 particlePos = transform.position + line * posOffset;

        FlameEffectVariables.FlameParent.position = particlePos;
        TrailEffectVariables.TrailParent.position = particlePos;
    }

    public void RocketExplosion(Vector3 pos)
    {
        m_thrusterParent.gameObject.SetActive(false);
        TrailEffectVariables.TrailGlow.SetActive(false);
        // The blown-out piece is spawned at the explosion point and set up straight away.
        Instantiate(m_rocketPiecePrefab, pos, Quaternion.identity).GetComponent<BlownOutRocketPiece>().Initialize();

        //Shake & Flash..
        SingletonBehaviour<CameraFollow>.Instance.Shake(0.7f, 0.97f, 3f);
        SingletonBehaviour<ExplosionFlash>.Instance.Flash();
    }

    public void GenerateGenericExplosion(Vector3 pos)
    {
        Vector3 tempPos = pos;
        // The height is forced to 0.05, so the explosion always shows at ground level wherever the
        // rocket is.
        tempPos.y = 0.05f;
        var effect = GetGenericExplosion();
        effect.gameObject.SetActive(true);
        effect.Explode(tempPos);

        // The small explosion sound plays only during game over.
        if(GameManager.State == GameState.GameOver)
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.smallExplosion, 0.2f);
        }
    }

    void PrewarmEngineExplosions()
    {
        // Created inactive at Start so that later explosions reuse objects instead of
        // instantiating them.
        int count = 15;
        for(int i = 0; i < count; i++)
        {
            GameObject generic = Instantiate(m_rocketExplosionPrefab, Vector3.zero, Quaternion.identity);
            var effect = generic.GetComponent<ExplosionEffect>();
            m_engineExplosions.Add(effect);
            effect.Initialize();
            generic.SetActive(false);
        }
    }

    ExplosionEffect GetEngineExplosion()
    {
        // Hands out pooled effects in creation order, one per call.
        var explosion = m_engineExplosions[m_engineExplosionIndex];

        m_engineExplosionIndex++;

        return explosion;
    }

    void PrewarmGenericExplosions()
    {
        int count = 30;
        for (int i = 0; i < count; i++)
        {
            GameObject generic = Instantiate(m_explosionPrefab, Vector3.zero, Quaternion.identity);
            var effect = generic.GetComponent<ExplosionEffect>();
            m_genericExplosions.Add(effect);
            effect.Initialize();
            generic.SetActive(false);
        }
    }

    ExplosionEffect GetGenericExplosion()
    {
        var explosion = m_genericExplosions[m_genericExplosionIndex];

        m_genericExplosionIndex++;

        return explosion;
    }

    public void GenerateEngineExplosion(Vector3 pos)
    {
        var effect = GetEngineExplosion();

        effect.gameObject.SetActive(true);
        effect.Explode(pos);
    }

    public void OpenParachute()
    {
        Rocket.Instance.RB.isKinematic = true;
        // Hides the current engine and the flame so only the parachute stays visible. The
        // parachute appears at the bottom engine's position.
        Rocket.Instance.Engine.gameObject.SetActive(false);
        FlameEffectVariables.ParticleBasicFlame.gameObject.SetActive(false);
        Vector3 pos = Rocket.Instance.Engines[0].transform.position;
        Instantiate(m_parachutePrefab, pos, Quaternion.identity);

        SingletonBehaviour<AudioManager>.Instance.StopCapsuleFallLoop();
    }

    public void StartBasicFlameScale(float time)
    {
        // Stopping the running ramp first keeps two ramps from writing startSize at the same time.
        if(m_basicFlameScaleRoutine != null) StopCoroutine(m_basicFlameScaleRoutine);
        m_basicFlameScaleRoutine = StartCoroutine(BasicFlameScale(time));
    }

    IEnumerator BasicFlameScale(float time)
    {
        float timer = 0f;
        // The flame start size grows from 0.1 to 0.9 over time seconds; with 0.5 it reaches full
        // size after half a second.
        while(timer <= 1)
        {
            ParticleSystem.MainModule main = FlameEffectVariables.ParticleBasicFlame.main;
            main.startSize = Mathf.Lerp(0.1f, 0.9f, timer);
            timer += Time.deltaTime / time;
            yield return null;
        }
    }

    public void SetBasicFlameScale(float scale)
    {
        // The ramp is cancelled so it cannot overwrite the fixed size on a later frame.
        if (m_basicFlameScaleRoutine != null) StopCoroutine(m_basicFlameScaleRoutine);
        ParticleSystem.MainModule main = FlameEffectVariables.ParticleBasicFlame.main;
        main.startSize = scale;
    }

    public void HideBasicFlame()
    {
        FlameEffectVariables.ParticleBasicFlame.gameObject.SetActive(false);
    }

    public void PlayPerfectParticle(PerfectParticle type)
    {
        // The basic flame shrinks to 0 while the tier particle plays. It plays for the same
        // PerfectPauseTime that EngineChange gives the next engine.
        SetBasicFlameScale(0f);

        if (type == PerfectParticle.Perfect1) StartCoroutine(PlayParticleThenStop(FlameEffectVariables.ParticlePerfect1, Constants.PerfectPauseTime1));
        else if (type == PerfectParticle.Perfect2) StartCoroutine(PlayParticleThenStop(FlameEffectVariables.ParticlePerfect2, Constants.PerfectPauseTime2));
        else if (type == PerfectParticle.Perfect3) StartCoroutine(PlayParticleThenStop(FlameEffectVariables.ParticlePerfect3, Constants.PerfectPauseTime3));
    }

    IEnumerator PlayParticleThenStop(ParticleSystem ps, float delay)
    {
        ps.Play();
        yield return new WaitForSeconds(delay);
        ps.Stop();
    }

    public void StartTrailScale()
    {
        // The widening rate is 2% of the score per second: a score of 500 gives 10 per second, or
        // about 6.7 over the roughly two-thirds of a second the loop runs.
        StartCoroutine(TrailScale(SingletonBehaviour<GameManager>.Instance.Score * 0.02f));
    }

    public void StartTrailReverseScale()
    {
        // Same rate with the sign reversed, so the trail narrows, and the trail parent is
        // destroyed when the loop ends.
        StartCoroutine(TrailScale(-(SingletonBehaviour<GameManager>.Instance.Score * 0.02f), true));
    }

    IEnumerator TrailScale(float add, bool endAtZero = false)
    {
        float time = 0f;
        while(time <= 1f)
        {
            for (int i = 0; i < TrailEffectVariables.Trails.Length; i++)
            {
                TrailEffectVariables.Trails[i].startWidth += add * Time.deltaTime;
                TrailEffectVariables.Trails[i].endWidth += add * Time.deltaTime;

                // The clamp uses startWidth for both ends, so after the first frame the two widths
                // match and stay within 0..30.
                float clampWidth = Mathf.Clamp(TrailEffectVariables.Trails[i].startWidth, 0f, 30f);
                TrailEffectVariables.Trails[i].startWidth = clampWidth;
                TrailEffectVariables.Trails[i].endWidth = clampWidth;
            }

            // Advancing at 1.5 times the frame time ends the loop after about 0.67 seconds.
            time += Time.deltaTime * 1.5f;
            yield return null;
        }
        if(endAtZero) GameObject.Destroy(TrailEffectVariables.TrailParent.gameObject);
    }

    public void PlayConstructParticle()
    {
        m_constructParticle.Play();
    }
}
