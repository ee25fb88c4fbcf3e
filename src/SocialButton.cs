/*
 * Button whose inspector-set m_type chooses whether Open shows SocialManager's leaderboard or
 * achievements UI.
 */
using UnityEngine;

public class SocialButton : MonoBehaviour
{
	public enum Type
	{
		Leaderboard,
		Achievements
	};

	public Type m_type;

    public void Open()
    {
		if(m_type == Type.Leaderboard)
		{
			SocialManager.ShowLeaderboardUI();
		}
		else if(m_type == Type.Achievements)
		{
			SocialManager.ShowAchievementsUI();
		}
    }
}
