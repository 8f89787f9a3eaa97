/*
 * Sends game events to both Firebase Analytics and GameAnalytics under the same name. There are
 * level win and loss events named after the level's obstacle ids, and a free-gold completion
 * event.
 */
using UnityEngine;
using Firebase.Analytics;
using GameAnalyticsSDK;

public class AnalyticsManager : MonoBehaviour {
	public static AnalyticsManager instance;

	void Awake() {
		// Each Awake overwrites instance, so the last manager to wake is the one used;
		// GameAnalytics is initialized on every Awake.
		instance = this;
		GameAnalytics.Initialize();
	}

    public void SendWinEvent(int mapID)
    {
        DataScripts.Level l = GameManager.Instance.GetLevelWithID(mapID);
        // Builds the name from the level's obstacle ids: ids 3 and 7 give "_3_7_" and the event
        // "Map_3_7_Win". An empty list gives "Map__Win", and a map id with no level sends nothing.
        string obstacles = "_";
        if (l != null)
        {
            for (int i = 0; i < l.obstacleIds.Count; i++)
            {
                if (i == l.obstacleIds.Count - 1)
                {
                    obstacles += l.obstacleIds[i];
                }
                else
                {
                    obstacles += l.obstacleIds[i] + "_";
                }
            }
            obstacles += "_";

        }

        else
        {
            return;
        }
        Debug.Log("Analytic Game Win Map " + obstacles);
        FirebaseAnalytics.LogEvent("Map" + obstacles + "Win");
		GameAnalytics.NewDesignEvent("Map" + obstacles + "Win");
    }

	public void SendLoseEvent(int mapID)
    {
        // Same naming as SendWinEvent, with "Lose" at the end.
        DataScripts.Level l = GameManager.Instance.GetLevelWithID(mapID);
        string obstacles = "_";
        if (l != null)
        {
            for (int i = 0; i < l.obstacleIds.Count; i++)
            {
                if (i == l.obstacleIds.Count - 1)
                {
                    obstacles += l.obstacleIds[i];
                }
                else
                {
                    obstacles += l.obstacleIds[i] + "_";
                }
            }
            obstacles += "_";

        }

        else
        {
            return;
        }
        Debug.Log("Analytic Game Lose Map " + obstacles);
        FirebaseAnalytics.LogEvent("Map" + obstacles + "Lose");

        GameAnalytics.NewDesignEvent("Map" + obstacles + "Lose");
    }

	public void FreeGoldButtonCompleted()
    {
        Debug.Log("Analytic FreeGoldButtonCompleted");
        FirebaseAnalytics.LogEvent("FreeGoldButtonCompleted");
        GameAnalytics.NewDesignEvent("FreeGoldButtonCompleted");
    }
}
