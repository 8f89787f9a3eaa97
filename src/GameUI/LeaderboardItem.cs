/*
 * Fills one leaderboard row from a rank and a name. Rank 1 shows a crown. The rank equal to the
 * active player count shows a skull. Every other rank shows its number. The background and name
 * colours pick the last-place pair first, then the local-player pair, then the default pair. A
 * last-place row also draws a strike-through that animates from empty to full.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class LeaderboardItem : MonoBehaviour
    {
        public TextMeshProUGUI rankText;
        public TextMeshProUGUI playerNameText;
        public Image crownImage;
        public Image skullImage;
        public Image strikeThrough;

        public Color playerBgColor;
        public Color defaultBgColor;
        public Color lastPlayerBgColor;
        
        public Color playerNameColor;
        public Color defaultNameColor;
        public Color lastPlayerNameColor;

        private Image _bgImage;

        private void Awake()
        {
            // The row's own Image is the background that SetItem tints, so Awake has to run before
            // the first SetItem call.
            this._bgImage = this.GetComponent<Image>();
        }

        public void SetItem(int rank,string username,bool isMyPlayer = false)
        {
            var isSkull = rank == GamePlayManager.Instance.GetActivePlayerCount();
            // Reset on every call so a reused row does not keep a strike-through drawn by an
            // earlier last-place result.
            this.strikeThrough.fillAmount = 0;
            this.rankText.text = string.Format("{0}.",rank);
            this.playerNameText.text = username;
            this.crownImage.gameObject.SetActive(rank == 1);
            this.skullImage.gameObject.SetActive(isSkull);
            // The number is hidden whenever the crown or the skull takes its place, so only one of
            // the three shows at a time.
            this.rankText.gameObject.SetActive(rank != 1 && isSkull == false);
            this._bgImage.color = isSkull ? this.lastPlayerBgColor : isMyPlayer ? this.playerBgColor :  this.defaultBgColor;
            this.playerNameText.color = isSkull ? this.lastPlayerNameColor : isMyPlayer ? this.playerNameColor : defaultNameColor;
            if (isSkull)
            {
                this.DrawStrikeThrough();
            }
        }

        private void DrawStrikeThrough()
        {
            BasicCoroutineHandler.Instance.UpdateForSeconds(0.5f, (currentTime) =>
            {
                // Doubling the elapsed time maps the half-second run onto a fill of 0 to 1; at
                // 0.25 seconds the line is half drawn.
                this.strikeThrough.fillAmount = currentTime * 2;
            }, null);
        }
    }
}
