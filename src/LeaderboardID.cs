/*
 * Maps each leaderboard enum value to a platform ID string by its integer value, so PlatformIDs
 * must list its entries in enum order.
 */
using UnityEngine;

public static class LeaderboardID {

    public enum ID {
        Highscore
    }

    public static readonly string[] PlatformIDs = {                       
	    "YOUR_LEADERBOARD_ID"                                       
    };
	
	public static string GetPlatformID (LeaderboardID.ID id) {
		return PlatformIDs[(int)id];
	}
}
