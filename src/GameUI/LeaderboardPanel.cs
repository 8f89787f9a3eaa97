/*
 * Sizes and fills the end-of-level leaderboard. SetBoardCount first turns on one row per active
 * player and grows the board's height to fit those rows. LevelFinished then gives finished players
 * ranks 1, 2, 3 and so on in finishing order, with their names. It marks the remaining active rows
 * with "?". The order of calls matters because the number of unfinished rows is read back from
 * which rows are active in the hierarchy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    [Serializable]
    public class LeaderboardPanel
    {
        public List<LeaderboardItem> leaderBoardItems = new List<LeaderboardItem>();
        public RectTransform leaderBoard;
        public VerticalLayoutGroup leaderBoardLayout;
        
        public void LevelFinished()
        {
            this.SetBoardCount();
            var finishedPlayers = GamePlayManager.Instance.GetFinishedPlayers();
            for (var i = 0; i < finishedPlayers.Count; i++)
            {
                var rank = i + 1;
                // leaderBoardItems needs at least one entry per finished player; the local
                // player's row gets the player colours.
                this.leaderBoardItems[i].SetItem(rank,finishedPlayers[i].playerData.name,finishedPlayers[i].IsPlayer);
            }
            // Example: 5 active rows and 3 finished players leave 2 rows, ranks 4 and 5, which
            // show "?".
            var unFinishedPlayerCount = this.GetActiveLeaderBoardsCount() - finishedPlayers.Count;
            for (int i = finishedPlayers.Count; i < finishedPlayers.Count + unFinishedPlayerCount; i++)
            {
                var rank = i + 1;
                this.leaderBoardItems[i].SetItem(rank,"?");
            }

        }

        private void SetBoardCount()
        {
            // The height is 60, plus the top padding, plus spacing between active rows, plus each
            // active row's height. For 4 rows of height 80 with spacing 10, that is 60 + top + 30
            // + 320.
            var firstPadding = 60f;
            firstPadding += this.leaderBoardLayout.padding.top;
            var activeLeaderBoardCount = GamePlayManager.Instance.GetActivePlayerCount();
            firstPadding += (activeLeaderBoardCount -1) * this.leaderBoardLayout.spacing;
            for (int i = 0; i < this.leaderBoardItems.Count; i++)
            {
                // Rows past the active player count are hidden; GetActiveLeaderBoardsCount relies
                // on this.
                this.leaderBoardItems[i].gameObject.SetActive(i<activeLeaderBoardCount);
                if (i < activeLeaderBoardCount)
                {
                    firstPadding += this.leaderBoardItems[i].GetComponent<RectTransform>().sizeDelta.y;
                }
            }
            this.leaderBoard.sizeDelta = new Vector2(leaderBoard.sizeDelta.x, firstPadding);
        }

        private int GetActiveLeaderBoardsCount()
        {
            // activeInHierarchy also requires every parent to be active, so this counts 0 while
            // the board itself is hidden.
            return this.leaderBoardItems.FindAll(l => l.gameObject.activeInHierarchy).Count;
        }
    }
}
