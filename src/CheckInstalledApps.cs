/*
 * Wraps the native isFBInstalled function and returns its integer result unchanged.
 */
using UnityEngine;
using System.Runtime.InteropServices;


class CheckInstalledApps  {
	[DllImport("__Internal")]
	private static extern int isFBInstalled();

	public static int FBAppInstalled() {

		return isFBInstalled ();
	}
}
