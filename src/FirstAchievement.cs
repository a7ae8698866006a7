/*
 * Shows the achievement panel once, on the launch where FirstTimePlayReward has just set
 * "fistPlay" to 1, and hides it otherwise.
 */
using UnityEngine;

public class FirstAchievement : MonoBehaviour
{
    public Transform achievementPanel;
    // Use this for initialization
    void Start()
    {
        if (achievementPanel != null)
        {
            achievementPanel.gameObject.SetActive(false);
            if (PlayerPrefs.GetInt("fistPlay") == 1)
            {
                // Moving the flag to 2 stops the panel from showing on later launches.
                PlayerPrefs.SetInt("fistPlay", 2);
                achievementPanel.gameObject.SetActive(true);
            }
        }
    }

    public void CloseAchievementDialog()
    {
        achievementPanel.gameObject.SetActive(false);
    }
}
