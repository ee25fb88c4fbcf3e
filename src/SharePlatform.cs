/*
 * Captures the screen and shares it with a caption. TakeScreenshot waits the given delay, enables
 * m_screenshotCamera and runs Capture, which reads the finished frame into the Screenshot texture
 * and sets m_screenshotReady; the routine polls that flag each frame and then disables the camera
 * again. Share picks a caption by how the run ended and hands it to ShareToPlatform, which writes
 * Screenshot as a PNG and opens the Android share chooser. Screenshot must already hold a capture
 * before Share is called.
 */
using UnityEngine;
using System.Collections;

public class SharePlatform : SingletonBehaviour<SharePlatform>
{
    /// <summary>
    /// Kept inactive from Start on, except during a capture.
    /// </summary>
    public Camera m_screenshotCamera;

    private bool m_screenshotReady;

    // urls
    string m_gameiOSURL = "https://itunes.apple.com/app/space-frontier/idYOUR_APP_ID";

	/// <summary>
	/// Reused between captures: created on the first capture and resized when the screen size
	/// changes.
	/// </summary>
	public Texture2D Screenshot { get; private set; }

	private void Start()
    {
        m_screenshotCamera.gameObject.SetActive(false);
    }

    public void TakeScreenshot(float delayBeforeScreenshot)
    {
        StartCoroutine(ScreenshotRoutine(delayBeforeScreenshot));
    }

    private IEnumerator ScreenshotRoutine(float delayBeforeScreenshot)
    {
        yield return new WaitForSeconds(delayBeforeScreenshot);
        m_screenshotCamera.gameObject.SetActive(true);
        // Cleared before Capture, so a true left by a previous capture cannot end the wait early.
        m_screenshotReady = false;
        Capture();

        while(!m_screenshotReady)
        {
            yield return null;
        }

        m_screenshotCamera.gameObject.SetActive(false);
    }

    private void Capture()
    {
        StartCoroutine(
            Capture(
                new Rect(
                    0,
                    0,
                    Screen.width,
                    Screen.height),
                0, 0)
                );
    }

    /// <summary>
    /// source is the screen rect to read and destX/destY its offset in the texture, so the texture
    /// is sized to cover both; a 1080x1920 screen at offset 0,0 gives a 1080x1920 texture.
    /// </summary>
    private IEnumerator Capture(Rect source, int destX, int destY)
    {
        // We should only read the screen sfter all rendering is complete
        yield return new WaitForEndOfFrame();

        int texWidth = destX + Mathf.RoundToInt(source.width);
        int texHeight = destY + Mathf.RoundToInt(source.height);

        // Create or resize the texture to the capture size, RGB24 format
        if(Screenshot == null)
        {
            Screenshot = new Texture2D(texWidth, texHeight, TextureFormat.RGB24, false);
        }
        else if(Screenshot.width != texWidth || Screenshot.height != texHeight)
        {
            Screenshot.Resize(texWidth, texHeight);
        }

        yield return new WaitForEndOfFrame();           // Needed in order to read the screen pixels.

        // Read screen contents into the texture
        Screenshot.ReadPixels(source, destX, destY, false);
        // Apply uploads the changed pixels to the GPU copy of the texture.
        Screenshot.Apply();

        // Set only after ReadPixels and Apply, which is what ScreenshotRoutine waits for.
        m_screenshotReady = true;
    }

    public void ShareToPlatform(string text)
    {
        // Appends the store link to the caption before it goes into the share intent.
        text += " https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME";

        var bytes = Screenshot.EncodeToPNG();
        // FileMode.Create replaces any previous screenshot file at the same path.
        var file = System.IO.File.Open(Application.persistentDataPath + "/rocket-screenshot.png", System.IO.FileMode.Create, System.IO.FileAccess.Write);
        file.Write(bytes, 0, bytes.Length);
        file.Close();

        // Android
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file:///" + Application.persistentDataPath + "/rocket-screenshot.png");
        intentObject.Call<AndroidJavaObject>("setType", "image/*");

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Space Frontier");               
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share");

        currentActivity.Call("startActivity", chooser);
    }

    /// <summary>
    /// Explosions get the explosion captions, new records get the record captions, and landings
    /// without a record get the no-record captions.
    /// </summary>
    public void Share()
    {
        string text = string.Empty;

        if(SingletonBehaviour<GameManager>.Instance.EndReason == GameManager.EndSituation.Explosion)
        {
            text = RandomExplosionText();
        }
        else if(SingletonBehaviour<GameManager>.Instance.EndReason == GameManager.EndSituation.NewRecord)
        {
            text = RandomNewRecordText();
        }
        else
        {
            text = RandomNoRecordText();
        }

        text += " #SpaceFrontier";
        ShareToPlatform(text);
    }

    public string RandomNewRecordText()
    {
        string[] records = new string[]

        {
            "Altitude gained, it seems like a new record! Look! Awesome!",
            "Flight altitude record achieved! Astronaut or Taikonaut? We share the news.",
            "Jean-François Pilâtre de Rozier salute a hero! It\'s easier with rockets.",
            "Launch gained huge combustion chamber pressures! Good flight mastering.",
            "The thrust-to-weight ratio was perfect. This is a milestone to our country.",
            "The combustion chambers of the D-1180 unit made a NEW RECORD!",
            "Payload delivered. Now we wait for a pizza. PARTY!! THAT WAS A RECORD!"
        };

        // Random.Range with int bounds excludes the maximum, so this yields an index from 0 to
        // Length - 1, for example 0 to 6 for seven captions.
        int random = Random.Range(0, records.Length);

        return records[random];
    }

    public string RandomExplosionText()
    {
        string[] texts = new string[]
        {
            "Malfunction from my retina to hand. Too slow. Let\'s play again!",
            "This was rocket with too much nitrogen. But it was this hero\'s fault.",
            "Separate fuel and oxidiser components were calculated wrong.",
            "Too low pressure was provided to the nozzle. It choked. Kaboom.",
            "Rocket had too few degrees of freedom. Part change too late.",
            "Impulse varied with pressure, a quantity was not easy to calculate. Bang.",
            "Next time we use Bolls-Boyce/Secma Race 593 turbojet with reheat."
        };

        int random = Random.Range(0, texts.Length);

        return texts[random];
    }

    public string RandomNoRecordText()
    {
        string[] texts = new string[]
        {
            "Survived, but we need records, not results!",
            "Rocket looks good. Look how cool it is. It\'s... hmm.. what?",
            "Congress is advocating for the initiation of next launch.Tomorrow.",
            "Time flies like s ripple in a gravitional wave.Normal launch.",
            "Tobias Grenn, you were the first.Forgotten hero.We remember you.",
            "Let\'s all tweet this. If we get 1 million tweets we add moon #TOMOON",
            "Phew! Gladly rocket is intact.",
            "Propellant mass part is the portion of a vehicle\'s mass that don\'t go up.",
            "Nowdays you can get to space.Just have guts and money.Or this game.",
            "See, I did it!Look ma no hands!What.Sorry I felt a sleep.",
            "Time the paradox.",
            "Galilean moons.There are four of those.Maybe we should visit them?",
            "Place of a body moving in a given elliptic trajectory at anytime.Newton?"
        };

        // Index from 0 to 12 for these thirteen captions.
        int random = Random.Range(0, texts.Length);

        return texts[random];
    }
}
