// Scenes.cs: builds the "Init" and "Menu" scenes and the "LoadingScreen" resource, wired as the editor's inspector would.
using System;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes and prefabs in code, filling the same serialized fields the game
/// scripts read, with placeholder art: silent audio clips, 1×1 sprites, plain materials and
/// animation clips that have a name and length but no curves.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Gray tints disabled price text and icons; Clear is white with zero alpha, the end colour of
    /// the fades, so they fade out instead of darkening to black.
    /// </summary>
    static readonly Color Gray = new Color(.5f, .5f, .5f), Clear = new Color(1f, 1f, 1f, 0f);

    public static void Register()
    {
        // The Init scene holds only the three startup manager objects.
        EngineHost.RegisterScene("Init", () =>
        {
            Go("Initializer").AddComponent<Initializer>();
            Go("SocialManager").AddComponent<SocialManager>();
            Go("IAPManager").AddComponent<IAPManager>();
        });
        EngineHost.RegisterScene("Menu", BuildMenu);
        // LoadingScreen is not placed in any scene; it is built as a prefab and registered as a
        // resource under the same name.
        var loading = EngineHost.CreatePrefab("LoadingScreen");
        // Its Image starts as fully transparent black, and the fade lasts half a second.
        Add<LoadingScreen>(loading, l => { l.m_fadeTime = .5f; l.m_image = Add<Image>(loading, i => i.color = new Color(0f, 0f, 0f, 0f)); });
        EngineHost.RegisterResource("LoadingScreen", loading);
    }

    static void BuildMenu()
    {
        // Managers (InputManager first, so its Update runs before the rocket's)
        Go("InputManager").AddComponent<InputManager>();
        Go("GameManager").AddComponent<GameManager>();
        Go("ResourceManager").AddComponent<ResourceManager>();
        Go("AchievementManager").AddComponent<AchievementManager>();
        Go("PopupManager").AddComponent<PopupManager>();
        Go("CommonShortcutKeys").AddComponent<CommonShortcutKeys>();
        Go("InitializerIngame").AddComponent<InitializerIngame>();

        // Audio: four sources and every named clip
        var audio = Go("AudioManager");
        Add<AudioManager>(audio, m =>
        {
            m.Clips = new AudioClipList();
            // Reflection fills every public field of AudioClipList with a half-second silent clip
            // named after the field (22050 samples at 44100 Hz), so a new field there needs no
            // change here.
            foreach (var f in typeof(AudioClipList).GetFields()) f.SetValue(m.Clips, Sound(f.Name, .5f));
            // Thrust and capsule-fall sources get 10-second clips; the sfx and perfect sources
            // start with no clip.
            m.m_thrustSource = Source("ThrustSource", audio, Sound("rocketThrust", 10f));
            m.m_sfxSource = Source("SfxSource", audio, null);
            m.m_capsuleFallSource = Source("CapsuleFallSource", audio, Sound("capsuleFall", 10f));
            m.m_perfectSource = Source("PerfectSource", audio, null);
        });

        // Customization items (Default first)
        var custom = Go("RocketCustomization");
        // Items keep this array order, with Default at index 0; each call also builds a capsule
        // prefab painted in that item's trim colour, and only Neon gets a launch sound.
        var items = new[]
        {
            Item(custom, "Default", "NEW RECORD!", "KABOOM!", Color.white, new Color(.8f, .1f, .1f), null),
            Item(custom, "Retro", "RETRO RECORD!", "RETRO RUBBLE!", new Color(.9f, .8f, .5f), new Color(.3f, .5f, .3f), null),
            Item(custom, "Candy", "SWEETEST FLIGHT!", "SUGAR CRASH!", new Color(1f, .6f, .8f), new Color(.6f, .9f, 1f), null),
            Item(custom, "Military", "MISSION RECORD!", "MISSION FAILED!", new Color(.3f, .4f, .2f), new Color(.2f, .2f, .2f), null),
            Item(custom, "Gold", "GOLDEN RECORD!", "GOLD DUST!", new Color(1f, .8f, .2f), new Color(.9f, .9f, .9f), null),
            Item(custom, "Neon", "NEON HIGH!", "SHORT CIRCUIT!", new Color(.2f, 1f, .6f), new Color(.8f, .2f, 1f), Sound("neonLaunch", 1.5f)),
        };
        Add<RocketCustomization>(custom, c => c.Items = items);

        // Rocket: 14 stage prefabs and the top
        var trail = EngineHost.CreatePrefab("BlownOutTrail");
        // One non-looping two-second trail prefab is shared by every stage and by the top.
        Particles(trail, false, 2f);
        // A single white material serves as the perfect material of every stage.
        var perfect = Paint(Color.white);
        // There is one stage prefab per slot of Rocket.MaxEngineCount, named Engine1, Engine2 and
        // onward.
        var setup = new Engine[Rocket.MaxEngineCount];
        for (int i = 0; i < setup.Length; i++)
        {
            var engine = EngineHost.CreatePrefab("Engine" + (i + 1));
            var body = Go("Stage", engine.transform);
            // The body child sits half a unit up and is turned -90° about X; m_scaleable points at
            // this child, not at the prefab root.
            body.transform.localPosition = new Vector3(0f, .5f, 0f);
            body.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            Cube(body, Color.white);
            // The top and every stage get the same trail prefab.
            setup[i] = Add<Engine>(engine, e => { e.m_scaleable = body.transform; e.m_perfectMaterial = perfect; e.m_blownOutTrailPrefab = trail; });
        }
        var top = EngineHost.CreatePrefab("EngineTop");
        Cube(top, Color.white);
        var topParent = Go("TopModelParent", top.transform);
        // The top model parent carries a one-second TopSpin clip on a legacy Animation.
        Anim(topParent, Clip("TopSpin", 1f));
        var engineTop = Add<EngineTop>(top, t => { t.m_topModelParent = topParent.transform; t.m_blownOutTrailPrefab = trail; });

        var rocket = Go("Rocket");
        rocket.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
        // The rocket's Rigidbody has gravity off, while rocket pieces and parachutes get gravity
        // on.
        Body(rocket, false);
        Add<Rocket>(rocket, r =>
        {
            r.IgnitionVariables = new IgnitionVariables { ThrustCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f), ThrustMax = 60f, ThrustTime = 2f };
            r.FlyingVariables = new FlyingVariables { BoostPerPiece = 100f };
            r.EngineTopPrefab = engineTop;
            r.EngineSetup = setup;
            r.ScaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            r.BoostCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            // Unlike the 0→1 curves above, this curve runs from 2 at time 0 to 3 at time 1, so at
            // 0.5 it evaluates to 2.5.
            r.ScaleTimeCurve = AnimationCurve.Linear(0f, 2f, 1f, 3f);
        });
        rocket.AddComponent<UserInput>();

        // Rocket effects and their prefabs
        var piece = EngineHost.CreatePrefab("RocketPiece");
        Body(piece, true);
        var pieceTrail = Go("PieceTrail", piece.transform);
        pieceTrail.AddComponent<TrailRenderer>();
        // The sparks are a one-second non-looping system carrying a DestroyParticleAfterFinish
        // component.
        Particles(Go("PieceSparks", piece.transform), false, 1f).gameObject.AddComponent<DestroyParticleAfterFinish>();
        Add<BlownOutRocketPiece>(piece, b => b.m_trailParent = pieceTrail.transform);

        var shadow = EngineHost.CreatePrefab("ParachuteShadow");
        shadow.AddComponent<SpriteRenderer>();
        var chute = EngineHost.CreatePrefab("Parachute");
        Body(chute, true);
        // The parachute carries its own AudioSource with a five-second flutter clip.
        Add<AudioSource>(chute, s => s.clip = Sound("parachuteFlutter", 5f));
        var enginePos = Go("EnginePos", chute.transform);
        // EnginePos sits one unit below the parachute's origin.
        enginePos.transform.localPosition = new Vector3(0f, -1f, 0f);
        Add<Parachute>(chute, p =>
        {
            // Keyframes built from time and value have zero tangents, so the curve swings smoothly
            // from -1 up to 1 at 0.5 and back to -1 at 1.
            p.m_rotateCurve = new AnimationCurve(new Keyframe(0f, -1f), new Keyframe(.5f, 1f), new Keyframe(1f, -1f));
            p.m_rotateMultiplier = 10f;
            p.m_rotateTime = 2f;
            // The land clip lasts half a second.
            p.m_animator = Anim(chute, Clip("ParachuteLand", .5f));
            p.m_enginePos = enginePos.transform;
            p.m_shadowPrefab = shadow;
        });

        var hint = EngineHost.CreatePrefab("TapHint");
        Label("TapHintText", hint.transform, "TAP just before the stage burns out!");

        var fx = Go("RocketEffects");
        var flame = Go("FlameParent", fx.transform);
        var trails = Go("TrailParent", fx.transform);
        var ice = Go("IceParticleParent", fx.transform);
        var construct = Go("ConstructParticleParent", fx.transform);
        Add<RocketEffects>(fx, r =>
        {
            r.TrailEffectVariables = new TrailEffectVariables
            {
                TrailParent = trails.transform,
                Trails = new[] { Go("Trail", trails.transform).AddComponent<TrailRenderer>() },
                TrailGlow = Go("TrailGlow", trails.transform),
            };
            r.FlameEffectVariables = new FlameEffectVariables
            {
                FlameParent = flame.transform,
                ParticleBasicFlame = Particles(Go("BasicFlame", flame.transform), true, 1f),
                ParticleCountdownSmoke = Particles(Go("CountdownSmoke", flame.transform), true, 1f),
                ParticlePerfect1 = Particles(Go("Perfect1Particles", flame.transform), true, 1f),
                ParticlePerfect2 = Particles(Go("Perfect2Particles", flame.transform), true, 1f),
                ParticlePerfect3 = Particles(Go("Perfect3Particles", flame.transform), true, 1f),
            };
            r.m_thrusterParent = Go("Thruster", flame.transform).transform;
            r.m_iceParticleParent = ice.transform;
            r.m_iceParticles = Particles(Go("IceParticles", ice.transform), true, 1f);
            r.m_constructParticleParent = construct.transform;
            r.m_constructParticle = Particles(Go("ConstructParticles", construct.transform), false, 1f);
            // Both explosion prefabs come from Explosion: a one-second fire system and a
            // two-second smoke system, neither looping.
            r.m_explosionPrefab = Explosion("Explosion");
            r.m_rocketExplosionPrefab = Explosion("EngineExplosion");
            r.m_rocketPiecePrefab = piece;
            r.m_parachutePrefab = chute;
            r.m_tutorialPrefab = hint;
        });

        // World: tower, camera, marker, environments, screenshot camera
        var tower = Go("RocketTower");
        // The tower stands 1.5 units to the side of the rocket's origin.
        tower.transform.position = new Vector3(1.5f, 0f, 0f);
        Add<RocketTower>(tower, t => t.m_animator = Anim(tower, Clip("TowerIgnition", 1.25f)));
        var cam = Go("MainCamera");
        // The camera starts 3 units up and 22 units back; CameraFollow's damping differs on each
        // axis and for rotation.
        cam.transform.position = new Vector3(0f, 3f, -22f);
        cam.AddComponent<Camera>();
        Add<CameraFollow>(cam, c => { c.m_moveDampingX = 3f; c.m_moveDampingY = 4f; c.m_moveDampingZ = 2f; c.m_rotateDamping = 3f; });
        var marker = Go("HighscoreMarker");
        // The marker's trail is a TrailRenderer on the marker object itself.
        Add<HighscoreMarker>(marker, h => { h.m_speed = 15f; h.m_trail = marker.AddComponent<TrailRenderer>(); });
        var env = Go("Environments");
        // The three environments are children of Environments, in day, dusk, night order.
        Add<EnvironmentManager>(env, e => e.m_environments = new[] { Go("EnvironmentDay", env.transform), Go("EnvironmentDusk", env.transform), Go("EnvironmentNight", env.transform) });
        var share = Go("SharePlatform");
        // The screenshot camera is a second Camera on a child of SharePlatform.
        Add<SharePlatform>(share, s => s.m_screenshotCamera = Go("ScreenshotCamera", share.transform).AddComponent<Camera>());

        // UI: top buttons and coins
        var canvas = UI("Canvas", null).transform;
        canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); // a screen-space canvas is centred on the screen
        var ui = canvas.gameObject.AddComponent<IngameUIManager>();
        var topButtons = UI("TopButtons", canvas);
        ui.TopButtons = Add<GenericContainer>(topButtons, g =>
        {
            g.m_appearAnim = Clip("TopButtonsAppear", .3f);
            g.m_disappearClip = Clip("TopButtonsDisappear", .3f);
            // Both clips go on one legacy Animation; the appear clip is passed first, so Anim
            // makes it the default clip.
            g.m_animator = Anim(topButtons, g.m_appearAnim, g.m_disappearClip);
        });
        // Btn stores each action as a persistent listener on onClick, so it is serialized like a
        // listener wired in the inspector.
        Btn("SettingsButton", topButtons.transform, ui.OpenSettings);
        Btn("TutorialButton", topButtons.transform, ui.OpenTutorial);
        SocialBtn("AchievementsButton", topButtons.transform, SocialButton.Type.Achievements);
        var coins = UI("CoinDisplay", canvas);
        var coinVisuals = UI("CoinVisuals", coins.transform);
        // The amount text and the "+0" add text both live under the visuals object.
        ui.CoinDisplay = Add<CoinDisplay>(coins, c => { c.m_visuals = coinVisuals; c.m_amountText = Label("CoinText", coinVisuals.transform, "0"); c.m_addAmountText = Label("CoinAddText", coinVisuals.transform, "+0"); });

        // Main page
        var main = Page<MainPage>("MainPage", canvas, true);
        // Page names the content child by stripping "Page" and adding "Content", so here it is
        // "MainContent"; it starts active because open is true.
        var mc = main.m_content.transform;
        ui.MainPage = main;
        var best = UI("BestScore", mc);
        var bestContent = UI("BestScoreContent", best.transform);
        main.m_bestScoreDisplay = Add<BestScoreDisplay>(best, b => { b.m_content = bestContent; b.m_scoreText = Label("BestScoreText", bestContent.transform, "0"); });
        main.m_capsuleIcon = Picture("CapsuleIcon", mc);
        var start = Btn("StartButton", mc);
        // The start button's listener is a component added to the button itself.
        Listen(start, start.AddComponent<ButtonStartIgnition>().StartIgnition);
        var addPiece = Btn("AddPieceButton", mc);
        // Add returns the ButtonAddPiece after its fields are set, so its AddPiece method can be
        // wired in the same expression.
        Listen(addPiece, Add<ButtonAddPiece>(addPiece, b =>
        {
            b.m_priceText = Label("PriceText", addPiece.transform, "0");
            b.m_coinIcon = Picture("PriceCoinIcon", addPiece.transform);
            b.m_textDisabledColor = Gray;
            b.m_iconDisabledColor = Gray;
            // The add-piece hint label starts inactive.
            b.m_tutorial = Label("AddPieceHint", addPiece.transform, "Add a stage!", false).gameObject;
        }).AddPiece);
        main.m_addPieceButton = addPiece;
        // The next-piece price container starts inactive, and its text is built inside it.
        main.m_nextPiecePriceContainer = UI("NextPiecePrice", mc, false);
        main.m_nextPiecePriceText = Label("NextPiecePriceText", main.m_nextPiecePriceContainer.transform, "0");
        main.m_customizationButton = Btn("CustomizationButton", mc, ui.OpenCustomizationPage);
        main.m_flickerCustomization = Label("CustomizationFlicker", main.m_customizationButton.transform, "New look available!", false).gameObject;
        main.m_buttonNoAds = Btn("NoAdsButton", mc);
        main.m_leaderboardsButton = SocialBtn("LeaderboardButton", mc, SocialButton.Type.Leaderboard);
        // Both the iOS and the Android icon are created; PlatformDependentIcon holds both.
        Add<PlatformDependentIcon>(main.m_leaderboardsButton, p =>
        {
            p.m_contentIOS = Picture("GameCenterIcon", main.m_leaderboardsButton.transform).gameObject;
            p.m_contentAndroid = Picture("PlayGamesIcon", main.m_leaderboardsButton.transform).gameObject;
        });

        // Score, countdown and hit rating
        Add<ScoreDisplay>(UI("ScoreDisplay", canvas), s => s.m_text = Label("ScoreText", s.transform, "0"));
        var countdown = UI("Countdown", canvas);
        var countdownContainer = UI("CountdownContainer", countdown.transform);
        var tapToStart = Label("TapToStartText", countdown.transform, "TAP START TO LAUNCH");
        // The tap-to-start text fades from white to transparent over 0.8 seconds and ping-pongs,
        // starting when enabled; only this Text is faded, with no images.
        Fade(tapToStart.gameObject, Color.white, Clear, .8f, true, new Image[0], new[] { tapToStart });
        Add<Countdown>(countdown, c => { c.m_countDownContainer = countdownContainer; c.m_countdownText = Label("CountdownText", countdownContainer.transform, "3"); c.m_tapToStart = tapToStart; });
        var indicator = UI("SuccessIndicator", canvas);
        var ic = UI("IndicatorContent", indicator.transform).transform;
        // The five rating labels all start inactive; the appear clip lasts 0.2 seconds and the
        // disappear clip 0.1 seconds.
        Add<SuccessIndicator>(indicator, s =>
        {
            s.m_appearAnim = Clip("IndicatorAppear", .2f);
            s.m_disappearAnim = Clip("IndicatorDisappear", .1f);
            s.m_animator = Anim(indicator, s.m_appearAnim, s.m_disappearAnim);
            s.m_content = ic.gameObject;
            s.m_textPoor = Label("PoorText", ic, "POOR", false).gameObject;
            s.m_textGood = Label("GoodText", ic, "GOOD", false).gameObject;
            s.m_textPerfect1 = Label("Perfect1Text", ic, "PERFECT!", false).gameObject;
            s.m_textPerfect2 = Label("Perfect2Text", ic, "PERFECT!!", false).gameObject;
            s.m_textPerfect3 = Label("Perfect3Text", ic, "PERFECT!!!", false).gameObject;
        });

        // Customization page and its slot prefab
        var cp = Page<CustomizationPage>("CustomizationPage", canvas, false);
        // The content child is "CustomizationContent" and starts inactive.
        var cc = cp.m_content.transform;
        ui.CustomizationPage = cp;
        var scroll = UI("ItemScroll", cc);
        cp.m_scrollRect = scroll.AddComponent<ScrollRect>();
        cp.m_buttonParent = UI("ItemGrid", scroll.transform).transform;
        var slot = EngineHost.CreatePrefab("ItemSlot");
        var slotButton = slot.AddComponent<Button>();
        slot.AddComponent<ButtonClickAudio>();
        // The slot prefab's onClick calls AssignItem on the CustomizationButton of that same
        // prefab, stored as a persistent listener.
        UnityEventTools.AddPersistentListener(slotButton.onClick, Add<CustomizationButton>(slot, c =>
        {
            c.m_iconImage = Picture("SlotIcon", slot.transform);
            c.m_unlockedContent = Label("SlotOwned", slot.transform, "OWNED").gameObject;
            c.m_lockedContent = Label("SlotLocked", slot.transform, "LOCKED").gameObject;
            c.m_selectedHighlighter = Label("SlotSelected", slot.transform, "SELECTED").gameObject;
        }).AssignItem);
        cp.m_buttonPrefab = slot;
        Btn("CustomizationBackButton", cc, ui.CloseCustomizationPage);
        Btn("GachaButton", cc, ui.OpenGachaPage);

        // Prize wheel page
        var gp = UI("GachaPage", canvas);
        // The gacha page is built without Page: its content and clips go into GachaPage's own
        // fields.
        var gacha = gp.AddComponent<GachaPage>();
        ui.GachaPage = gacha;
        // The gacha content starts inactive.
        var gc = UI("GachaContent", gp.transform, false).transform;
        gacha.m_content = gc.gameObject;
        gacha.m_animClipAppear = Clip("GachaAppear", .3f);
        gacha.m_animClipDisappear = Clip("GachaDisappear", .3f);
        gacha.m_animator = Anim(gp, gacha.m_animClipAppear, gacha.m_animClipDisappear);
        // The gacha page holds the main camera's GameObject.
        gacha.m_camera = cam;
        var scrollText = UI("ScrollTextContent", gc);
        var looping = UI("LoopingText", scrollText.transform);
        foreach (var line in new[] { "Hold and release to draw a new look", "Every draw is a look you do not own yet", "400 coins a draw" })
            Label("LoopingLine", looping.transform, line, false).GetComponent<RectTransform>().sizeDelta = new Vector2(800f, 100f);
        gacha.m_loopingText = Add<ScrollingLoopingText>(looping, l => l.m_scrollSpeed = 60f);
        gacha.m_scrollTextContent = scrollText;
        var prizes = UI("PrizesContent", gc, false).transform;
        gacha.m_scrollPrizesContent = prizes.gameObject;
        gacha.m_gachaItems = new GachaScrollItem[4];
        // Four wheel slots are created, plus a separate PrizeSlot for the prize actually drawn.
        for (int i = 0; i < gacha.m_gachaItems.Length; i++) gacha.m_gachaItems[i] = ScrollItem("WheelSlot", prizes);
        gacha.m_actualGachaItem = ScrollItem("PrizeSlot", prizes);
        var wheel = UI("PrizeWheel", prizes);
        wheel.AddComponent<GachaAudioProxy>();
        var spin = Clip("PrizeSpin", 3.2f);
        // The 3.2-second spin clip calls PlayAudio seven times with gaps widening from 0.2 to 0.5
        // seconds, then PlayEnd at 2.6 and PlayReward at 3.0; legacy animation events call methods
        // by name on components of the animated object, here the wheel with its GachaAudioProxy.
        foreach (var t in new[] { .1f, .3f, .5f, .8f, 1.1f, 1.5f, 2f }) spin.AddEvent(new AnimationEvent { time = t, functionName = "PlayAudio" });
        spin.AddEvent(new AnimationEvent { time = 2.6f, functionName = "PlayEnd" });
        spin.AddEvent(new AnimationEvent { time = 3f, functionName = "PlayReward" });
        gacha.m_prizeAnimator = Anim(wheel, spin);
        gacha.m_rewardParticle = Particles(Go("RewardParticles", prizes), false, 1.5f);
        var buy = Btn("BuyGachaButton", gc);
        gacha.m_buyButton = Add<ButtonBuyGacha>(buy, b =>
        {
            // The price text sits inside the "up" content.
            var up = Label("BuyUp", buy.transform, "HOLD AND RELEASE TO DRAW");
            b.m_upContent = up.gameObject;
            b.m_priceTexts = new[] { Label("GachaPriceText", up.transform, "0") };
            // The down, not-available and all-out contents are the buy button's other states.
            b.m_downContent = Label("BuyDown", buy.transform, "RELEASE TO DRAW").gameObject;
            b.m_notAvailableContent = Label("NotEnoughCoins", buy.transform, "NOT ENOUGH COINS").gameObject;
            b.m_allOutContent = Label("AllItemsOwned", buy.transform, "ALL LOOKS OWNED").gameObject;
        });
        gacha.m_closeButton = Btn("GachaCloseButton", gc, gacha.Close);

        // Settings page
        var sp = Page<SettingsPage>("SettingsPage", canvas, false);
        var sc = sp.m_content.transform;
        ui.SettingsPage = sp;
        sp.m_buttonsContent = UI("SettingsButtons", sc);
        // The audio button calls ToggleAudio; the ToggleButton on the same object holds the on and
        // off labels.
        var audioButton = Btn("AudioButton", sp.m_buttonsContent.transform, sp.ToggleAudio);
        sp.m_audioButton = Add<ToggleButton>(audioButton, t =>
        {
            t.m_onContent = Label("AudioOnText", audioButton.transform, "SOUND ON").gameObject;
            t.m_offContent = Label("AudioOffText", audioButton.transform, "SOUND OFF").gameObject;
        });
        Btn("RateButton", sp.m_buttonsContent.transform, sp.RateThisApp);
        Btn("RestoreButton", sp.m_buttonsContent.transform, sp.RestorePurchases);
        // The three restore status labels start inactive, outside the buttons container.
        sp.m_restoreContent = Label("RestoringText", sc, "Restoring purchases...", false).gameObject;
        sp.m_restoredContent = Label("RestoredText", sc, "Purchases restored!", false).gameObject;
        sp.m_restoreFailedContent = Label("RestoreFailedText", sc, "Restore failed.", false).gameObject;
        Btn("SettingsCloseButton", sc, sp.Close);

        // Game over page
        var over = Page<GameOverPage>("GameOverPage", canvas, false);
        // The content child is "GameOverContent" and starts inactive.
        var oc = over.m_content.transform;
        ui.GameOverPage = over;
        over.m_topic = Label("TopicText", oc, "");
        // Only the retry button's Transform is stored.
        over.m_retryButton = Btn("RetryButton", oc, over.Restart).transform;
        over.m_rewardButton = Btn("RewardButton", oc, over.ShowRewardedVideo);
        over.m_rewardText = Label("RewardText", over.m_rewardButton.transform, "0");
        // The ad result container starts inactive and holds its own close button.
        over.m_adResultContent = UI("AdResult", oc, false);
        over.m_adResultText = Label("AdResultText", over.m_adResultContent.transform, "");
        Btn("CloseAdResultButton", over.m_adResultContent.transform, over.CloseAdResult);
        var menu = Btn("MenuButton", oc);
        // The menu button uses ButtonRestart.Restart, separate from the retry button's
        // GameOverPage.Restart.
        Listen(menu, menu.AddComponent<ButtonRestart>().Restart);
        Btn("ShareButton", oc, ui.ShareScreenshot);
        Btn("FacebookButton", oc, over.OpenFacebook);

        // Popups: no ads, tutorial, quit
        var noAds = Page<Popup>("NoAdsPopup", canvas, false);
        // "NoAdsPopup" loses "Popup", so the content is "NoAdsContent".
        Label("NoAdsText", noAds.m_content.transform, "Remove all ads?");
        Btn("BuyNoAdsButton", noAds.m_content.transform, ui.PurchaseNoAds);
        // This close button works through a PopupCloseButton component rather than a listener.
        Btn("NoAdsCloseButton", noAds.m_content.transform).AddComponent<PopupCloseButton>();
        // The main page's no-ads button opens this popup through PopupOpenButton.
        Add<PopupOpenButton>(main.m_buttonNoAds, p => p.m_popup = noAds);
        var tutorial = Page<Popup>("TutorialPage", canvas, false);
        Label("TutorialText", tutorial.m_content.transform, "Tap START. Then tap to drop each stage just before it burns out: the later, the stronger.");
        Btn("TutorialCloseButton", tutorial.m_content.transform, tutorial.Close);
        ui.TutorialPage = tutorial;
        var quit = Page<QuitDialog>("QuitDialog", canvas, false);
        Label("QuitText", quit.m_content.transform, "Quit the game?");
        Btn("QuitYesButton", quit.m_content.transform, quit.Exit);
        // "No" gets two persistent listeners, added in this order: close the dialog, then restore
        // the default back-button action.
        Btn("QuitNoButton", quit.m_content.transform, quit.Close, ui.SetDefaultBackButtonAction);
        ui.QuitDialog = quit;

        // Full-screen flash
        var flash = UI("ExplosionFlash", canvas);
        // The flash is sized to the full screen as measured when the scene is built.
        flash.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        // The flash fades from white to clear over half a second, once, whenever enabled; the
        // Image created here is the only graphic it fades.
        Fade(flash, Color.white, Clear, .5f, false, new[] { flash.AddComponent<Image>() }, new Text[0]);
        flash.AddComponent<ExplosionFlash>();
    }

    // Helpers: objects, components and placeholder art
    static GameObject Go(string name, Transform parent = null, bool active = true, bool ui = false)
    {
        // Passing RectTransform to the constructor gives UI objects a RectTransform in place of
        // the plain Transform.
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
        {
            // SetParent keeps the world position by default, so local position, rotation and scale
            // are reset afterwards to put the child exactly on its parent's origin.
            go.transform.SetParent(parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
        }
        if (!active) go.SetActive(false);
        return go;
    }

    static GameObject UI(string name, Transform parent, bool active = true) => Go(name, parent, active, true);

    /// <summary>
    /// Adds the component, runs the setter on it and returns it, so a configured component can be
    /// passed on in one expression.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> set) where T : Component
    {
        var c = go.AddComponent<T>();
        set(c);
        return c;
    }

    static Text Label(string name, Transform parent, string text, bool active = true) => Add<Text>(UI(name, parent, active), t => t.text = text);

    /// <summary>
    /// The placeholder sprite takes the object's name.
    /// </summary>
    static Image Picture(string name, Transform parent) => Add<Image>(UI(name, parent), i => i.sprite = Icon(name));

    /// <summary>
    /// Every button gets a Button and a ButtonClickAudio; calls may be empty, leaving onClick with
    /// no listener.
    /// </summary>
    static GameObject Btn(string name, Transform parent, params UnityAction[] calls)
    {
        var go = UI(name, parent);
        go.AddComponent<Button>();
        go.AddComponent<ButtonClickAudio>();
        Listen(go, calls);
        return go;
    }

    static void Listen(GameObject button, params UnityAction[] calls)
    {
        // Each call becomes a persistent listener in the serialized onClick event.
        foreach (var call in calls) UnityEventTools.AddPersistentListener(button.GetComponent<Button>().onClick, call);
    }

    static GameObject SocialBtn(string name, Transform parent, SocialButton.Type type)
    {
        var go = Btn(name, parent);
        // The SocialButton is added first, and its Open method is then wired to the button.
        Listen(go, Add<SocialButton>(go, s => s.m_type = type).Open);
        return go;
    }

    static T Page<T>(string name, Transform parent, bool open) where T : Popup
    {
        var go = UI(name, parent);
        return Add<T>(go, p =>
        {
            // "Page", "Popup" and "Dialog" are removed wherever they appear before "Content" is
            // appended: "SettingsPage" gives "SettingsContent", "QuitDialog" gives "QuitContent";
            // the content is active only when open is true.
            p.m_content = UI(name.Replace("Page", "").Replace("Popup", "").Replace("Dialog", "") + "Content", go.transform, open);
            // Every popup gets its own pair of new 0.25-second clips with the shared names
            // PopupAppear and PopupDisappear.
            p.m_animator = Anim(go, Clip("PopupAppear", .25f), Clip("PopupDisappear", .25f));
        });
    }

    static CustomizationItem Item(GameObject parent, string name, string record, string explode, Color main, Color trim, AudioClip launch)
    {
        // Each item's capsule prefab is named "Capsule" plus the item name and painted in the trim
        // colour.
        var model = EngineHost.CreatePrefab("Capsule" + name);
        Cube(model, trim);
        return Add<CustomizationItem>(Go("Item" + name, parent.transform), i =>
        {
            i.Name = name;
            i.TopModel = model;
            // Engine colours alternate main, trim, main.
            i.EngineColors = new[] { main, trim, main };
            i.AttachColor = trim;
            i.Material = Paint(main);
            i.Sprite = Icon("Icon" + name);
            i.CustomLaunchAudio = launch;
            i.NewHighscoreText = record;
            i.ExplodeText = explode;
        });
    }

    static GachaScrollItem ScrollItem(string name, Transform parent)
    {
        var go = UI(name, parent);
        // The slot's Image sits on the same object as its GachaScrollItem.
        return Add<GachaScrollItem>(go, g => g.m_image = go.AddComponent<Image>());
    }

    static GameObject Explosion(string name)
    {
        var prefab = EngineHost.CreatePrefab(name);
        Particles(Go("Fire", prefab.transform), false, 1f);
        Particles(Go("Smoke", prefab.transform), false, 2f);
        prefab.AddComponent<ExplosionEffect>();
        return prefab;
    }

    static void Fade(GameObject go, Color from, Color to, float time, bool pingPong, Image[] images, Text[] texts) => Add<ColorFadeEffect>(go, f =>
    {
        // Sprite renderers are never faded here: the array is always empty.
        f.m_sprites = new SpriteRenderer[0];
        f.m_images = images;
        f.m_texts = texts;
        f.m_startColor = from;
        f.m_endColor = to;
        f.m_fadeTime = time;
        f.m_pingPong = pingPong;
        f.m_startOnEnable = true;
    });

    static Animation Anim(GameObject go, params AnimationClip[] clips)
    {
        var a = go.AddComponent<Animation>();
        // Each clip is added under its own name; at least one clip is needed, because clips[0]
        // throws on an empty array.
        foreach (var c in clips) a.AddClip(c, c.name);
        a.clip = clips[0];
        return a;
    }

    /// <summary>
    /// Legacy clips are the kind the legacy Animation component plays; the length is set directly
    /// because the clip has no curves.
    /// </summary>
    static AnimationClip Clip(string name, float length) => new AnimationClip { name = name, legacy = true, length = length };

    /// <summary>
    /// The sample count is 44100 per second of mono audio: 0.5 seconds gives 22050 samples and 10
    /// seconds gives 441000.
    /// </summary>
    static AudioClip Sound(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    static AudioSource Source(string name, GameObject parent, AudioClip clip) => Add<AudioSource>(Go(name, parent.transform), s => s.clip = clip);

    static ParticleSystem Particles(GameObject go, bool loop, float duration)
    {
        var ps = go.AddComponent<ParticleSystem>();
        // The main module is a struct, but its setters write straight through to the particle
        // system, so the local copy does not need to be assigned back.
        var main = ps.main;
        main.loop = loop;
        main.duration = duration;
        return ps;
    }

    static Rigidbody Body(GameObject go, bool gravity) => Add<Rigidbody>(go, r => r.useGravity = gravity);

    static Material Paint(Color color) => new Material(Shader.Find("Standard")) { color = color };

    /// <summary>
    /// Each call builds a new material of the given colour for the renderer.
    /// </summary>
    static void Cube(GameObject go, Color color) => go.AddComponent<MeshRenderer>().material = Paint(color);

    static Sprite Icon(string name)
    {
        // A blank 1×1 texture with the pivot at the bottom-left corner.
        var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        s.name = name;
        return s;
    }
}
