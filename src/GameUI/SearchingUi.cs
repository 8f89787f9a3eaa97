/*
 * Shows the matchmaking screen. Show(true) resets the loading bar to zero width, spaces the lobby
 * figures in a centred row, starts SearchPlayers and picks a random tip. Showing also turns on the
 * search platform, and the level's water is hidden while the screen is up. SearchPlayers shows the
 * local player first, then reveals each other active actor after a random delay while the bar
 * grows toward full width. When all are shown, it calls the action stored by StartSearching. That
 * callback runs only if StartSearching was called before the search ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using ToolScripts.Extentions;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class SearchingUi : UiPanelBase
    {
        public TextMeshProUGUI searchingText;
        public TextMeshProUGUI tipText;
        public Image loadingBar;
        private Vector2 _loadingBarSizeDelta;
        public GameObject searchPlatform;

        public List<SearchingPlayer> players;
        public List<GameObject> playerPlatforms;
        public float spaceBetweenCharacters = 0.8f;

        private List<string> _tips;
        private Action _searchCompletedAction;
        public override void Init()
        {
            base.Init();
            this._tips = new List<string>()
            {
                { "Hold to move" },
                {"The last one is eliminated"}
            };
            // The designed width is kept as the bar's full length, and the bar starts at zero
            // width so it can grow during the search.
            var size = this.loadingBar.rectTransform.sizeDelta;
            this._loadingBarSizeDelta = size;
            size = new Vector2(0,size.y);
            this.loadingBar.rectTransform.sizeDelta = size;

        }

        public override void Show(bool value)
        {
            base.Show(value);
            this.searchPlatform.SetActive(value);
            if (value)
            {
                this.loadingBar.rectTransform.sizeDelta = new Vector2(0, this._loadingBarSizeDelta.y);
                // Positions are set before the search starts so the figures are already in place
                // when revealed.
                this.SetActivePlayerPositions();
                this.StartCoroutine(this.SearchPlayers());
                this.tipText.text = this._tips.RandomItem();
            }

            GamePlayManager.Instance.waterGameObject.SetActive(!value);
        }

        public void StartSearching(Action onSearchCompleted)
        {
            this._searchCompletedAction = onSearchCompleted;
        }

        IEnumerator SearchPlayers()
        {
            var allActiveActors = GamePlayManager.Instance.GetActiveActors();
            this.searchingText.text = "Searching for Other Players";
            
            // Slot 0 is always the local player, with the stored nickname and selected character.
            this.players[0].SetPlayer(GameManager.Instance.Nickname);
            this.players[0].actor.SetCharacterType(PlayerController.Instance.SelectedCharacter.characterId);
            this.players[0].actor.SetVisible(true);
            for (int i = 0; i < this.playerPlatforms.Count; i++)
            {
                // One platform is shown per active actor; the rest are hidden.
                this.playerPlatforms[i].gameObject.SetActive(i < allActiveActors.Count);
            }
            
            for (int i = 1; i < this.players.Count; i++)
            {
                this.players[i].gameObject.SetActive(false);
            }

            // Actor i fills figure slot i, so players needs at least as many entries as there are
            // active actors.
            for (int i = 1; i < allActiveActors.Count; i++)
            {
                var randomWait = UnityEngine.Random.Range(0.5f, 0.8f);
                var currentSize = this.loadingBar.rectTransform.sizeDelta;
                // Example with 4 actors: the bar targets 2/4 of full width after the first reveal,
                // then 3/4, then 4/4.
                var destSize = (i + 1) / (float)allActiveActors.Count * this._loadingBarSizeDelta.x;
                // The tween and the wait below draw separate random durations, so a figure can
                // appear before or after the bar reaches its target. Each tween starts from the
                // width current when it begins.
                BasicCoroutineHandler.Instance.UpdateForSeconds(randomWait, (f) =>
                {
                    var lerpSize = Mathf.Lerp(currentSize.x, destSize, f/randomWait);
                    this.loadingBar.rectTransform.sizeDelta = new Vector2(lerpSize, currentSize.y);
                }, null);
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f,0.8f));
                this.players[i].gameObject.SetActive(true);
                this.players[i].SetPlayer(allActiveActors[i].playerData.name);
                this.players[i].actor.SetCharacterType(allActiveActors[i].SelectedCharacter.characterId);
                this.players[i].actor.SetVisible(true);
                // The matching in-game actor is made visible along with its lobby figure.
                allActiveActors[i].SetVisible(true);
                this.searchingText.text += ".";
            }
            yield return new WaitForSeconds(0.8f);
            // A short pause after the last reveal, then the completion callback runs if one was
            // set.
            this._searchCompletedAction?.Invoke();
        }

        private void SetActivePlayerPositions()
        {
            var activeLength = GamePlayManager.Instance.GetActivePlayerCount();
            for (int i = 0; i < activeLength; i++)
            {
                // Active figures are placed at x = 0, spacing, 2 × spacing and so on, keeping
                // their own y and z; inactive figures keep their positions.
                var pos = new Vector3(i*this.spaceBetweenCharacters, this.players[i].transform.localPosition.y,this.players[i].transform.localPosition.z);
                this.players[i].transform.localPosition = pos;
            }

            // Half the span from the first to the last active figure is subtracted from every
            // figure, which centres the row. Example: three figures at 0, 0.8 and 1.6 move to
            // -0.8, 0 and 0.8.
            var zeroPos = this.players[activeLength-1].gameObject.transform.localPosition - this.players[0].gameObject.transform.localPosition;
            zeroPos *= 0.5f;
            foreach (var player in this.players)
            {
                player.transform.localPosition -= zeroPos;
            }

            for (int i = 0; i < this.playerPlatforms.Count; i++)
            {
                // Platforms follow figures by index in world space, so players needs at least as
                // many entries as playerPlatforms.
                this.playerPlatforms[i].transform.position = this.players[i].transform.position;
            }
        }
    }
}
