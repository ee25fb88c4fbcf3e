/*
 * Holds one AudioClip reference per sound. The [Serializable] attribute lets Unity show these
 * fields as a nested group in the Inspector of any component that declares an AudioClipList field,
 * and a clip left unassigned there stays null.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's sound effects, set in the Inspector and read through AudioManager.Clips.
/// </summary>
[Serializable]
public class AudioClipList {
	public AudioClip buttonClick;
	public AudioClip buttonGachaActivate;
	public AudioClip changeThruster;
	public AudioClip countDown01;
	public AudioClip countDown02;
	public AudioClip countDown03;
	public AudioClip endFlight;
	public AudioClip endWaitTime;
	public AudioClip gachaScrollTick;
	public AudioClip gachaWin;
	public AudioClip goingThroughClouds;
	public AudioClip newHighscore;
	public AudioClip normalScore;
	public AudioClip parachuteOpen;
	public AudioClip perfect01;
	public AudioClip perfect02;
	public AudioClip perfect03;
	public AudioClip perfectHit;
	public AudioClip preParachute;
	public AudioClip rocketConstruct;
	public AudioClip rocketExplosionBig;
	public AudioClip smallExplosion;
	public AudioClip stopGacha;
}
