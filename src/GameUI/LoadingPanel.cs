/*
 * Shows a loading screen for a fixed three seconds, then sets IsLoadingFinished, tells
 * GameManager, fades out and destroys itself. In development mode it finishes at the end of the
 * first frame and destroys itself without the animation or fade. IsLoadingFinished is static, so
 * it stays readable after the panel is destroyed.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameUI
{
    public class LoadingPanel : MonoBehaviour
    {
        public Image bgColor;
        public TextMeshProUGUI loadingText;
        public Image loadingBarImage;

        public static bool IsLoadingFinished { get;private set; }
        
        private CanvasGroup _canvasGroup;

        // Start is called before the first frame update
        IEnumerator Start()
        {
            this._canvasGroup = this.GetComponent<CanvasGroup>();
            // Fully opaque from the start, and the flag is reset, so a new panel always begins in
            // the loading state.
            this._canvasGroup.alpha = 1;
            IsLoadingFinished = false;
            if (GameManager.Instance.DEVELOPMENT_MODE())
            {
                yield return new WaitForEndOfFrame();
                IsLoadingFinished = true;
                GameManager.Instance.LoadingFinished();
                Destroy(this.gameObject);
                yield break;
            }
            var loadingTextValue = "Loading";
            BasicCoroutineHandler.Instance.UpdateForSeconds(3, (time) =>
            {
                // The dots cycle every 2 seconds in half-second steps. At 1.2 seconds, 1.2 % 2 =
                // 1.2 gives "..".
                var dots = time % 2 < 0.5f ? "" : time % 2 < 1 ? "." : time % 2 < 1.5f ? ".." : "...";
                this.loadingText.text = loadingTextValue + dots;
                this.loadingBarImage.fillAmount = time/3f;
            }, null);
            // The coroutine waits the same three seconds the bar animation runs, so the bar is
            // full before loading is reported done.
            yield return new WaitForSeconds(3);
            IsLoadingFinished = true;
            GameManager.Instance.LoadingFinished();
            BasicCoroutineHandler.Instance.UpdateForSeconds(0.3f, (currentTime) =>
            {
                // Alpha goes from 1 to 0 over 0.3 seconds, and the object is destroyed only in the
                // completion callback after the fade.
                this._canvasGroup.alpha = 1 - (currentTime / 0.3f);
            }, () =>
            {
                Destroy(this.gameObject);
            });
        }
    }
}
