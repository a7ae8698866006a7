/*
 * Grants a one-time coin bonus on first run and marks that run by setting "fistPlay" to 1.
 */
using UnityEngine;

public class FirstTimePlayReward : MonoBehaviour
{
    public int reward = 30000;
    // Use this for initialization
    void Start()
    {
        if (!PlayerPrefs.HasKey("fistPlay"))
        {
            PlayerPrefs.SetInt("fistPlay", 1);
            // A missing TotalCoins key reads as 0.
            PlayerPrefs.SetInt("TotalCoins", PlayerPrefs.GetInt("TotalCoins") + reward);
        }
    }
}
