/*
 * Exposes gacha sound effects as parameterless public methods, each passing one AudioManager clip
 * with fixed settings: scroll tick and stop at 0.6, win at 0.65.
 */
using UnityEngine;

public class GachaAudioProxy : MonoBehaviour
{
    public void PlayAudio()
    {
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.gachaScrollTick, 0.6f, 1f);
    }

    public void PlayEnd()
    {
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.stopGacha, 0.6f, 1f);
    }

    public void PlayReward()
    {
        SingletonBehaviour<AudioManager>.Instance.PlaySFX(SingletonBehaviour<AudioManager>.Instance.Clips.gachaWin, 0.65f, 1f);
    }
}
