/*
 * Draws season progress as a row of segments. Empty segments, one per stage, sit under filled
 * segments, one per completed stage, each set in its own horizontal layout. Segment width, gap and
 * left padding come from the background width and the stage count. Game load and season completion
 * rebuild the bars from SeasonManager.CurrentStage. A failed season clears them when
 * SeasonRewardedStatus is set. A completed stage adds one segment that fills along an animation
 * curve. FillAnimRunning is true while that fill runs, and any rebuild through ClearAllBars sets
 * it back to false.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class ProgressBarScript : MonoBehaviour
    {
        public RectTransform emptyBarParent;
        public RectTransform filledBarParent;
        public Image progressBarBg;
        public Sprite progressBarPartSprite;

        private HorizontalLayoutGroup _filledProgressBarLayout;
        private HorizontalLayoutGroup _emptyProgressBarLayout;

        public TextMeshProUGUI currentLevelText;
        public TextMeshProUGUI nextLevelText;
        
        /// <summary>
        /// Invoked once each time a stage fill animation completes.
        /// </summary>
        public Action onFillAnimCompleted;
        
        /// <summary>
        /// The fill lasts 1 / barFillSpeed seconds. At 2 it lasts 0.5 seconds, and the curve is
        /// still sampled from 0 to 1 because time is multiplied by the same speed.
        /// </summary>
        [Range(0.5f,3f)]
        public float barFillSpeed = 1f;

        public bool FillAnimRunning { get; private set; }

        private int _stageCountInSeason;
        private int _completedLevelCount;

        private float _totalBarWidth;
        private float _barWidth;
        private float _gapBetweenBars;
        private readonly List<RectTransform> _activeBars = new List<RectTransform>();
        private readonly List<RectTransform> _activeEmptyBars = new List<RectTransform>();

        private bool _checkForStageAndSeasonAfterAnim = false;
        
        public AnimationCurve fillBarAnimationCurve;

        private void Awake()
        {
            this._filledProgressBarLayout = this.filledBarParent.GetComponent<HorizontalLayoutGroup>();
            this._emptyProgressBarLayout = this.emptyBarParent.GetComponent<HorizontalLayoutGroup>();
        }

        void Start()
        {
            // The background width is read once here; SetStageCountInSeason uses it for all
            // segment sizing.
            this._totalBarWidth = this.progressBarBg.rectTransform.sizeDelta.x;
            // These subscriptions are paired with the removals in OnDestroy.
            GameManager.OnGameInitialized += OnGameLoaded;
            SeasonManager.Instance.OnSeasonCompleted += OnSeasonCompleted;
            SeasonManager.Instance.OnSeasonFailed += OnSeasonFailed;
            SeasonManager.Instance.OnStageCompleted += OnStageCompleted;
        }

        private void OnGameLoaded()
        {
            this.SetStageCountInSeason(SeasonManager.StageCountInCurrentSeason);
            this.SetCompletedLevelCount(SeasonManager.CurrentStage);
            this.UpdateSeasonTexts();
        }

        private void OnDestroy()
        {
            GameManager.OnGameInitialized -= OnGameLoaded;
            SeasonManager.Instance.OnSeasonCompleted -= OnSeasonCompleted;
            SeasonManager.Instance.OnSeasonFailed -= OnSeasonFailed;
            SeasonManager.Instance.OnStageCompleted -= OnStageCompleted;
        }

        private void OnSeasonCompleted(int season)
        {
            this.SetStageCountInSeason(SeasonManager.StageCountInCurrentSeason);
            this.SetCompletedLevelCount(SeasonManager.CurrentStage);
            this.UpdateSeasonTexts();
        }

        private void OnStageCompleted(int stage)
        {
            this.IncreaseCompletedStageCount();
        }

        private void OnSeasonFailed(int season)
        {
            if (FirebaseController.SeasonRewardedStatus)
            {
                this.ClearAllBars();
            }
        }
        private void SetCompletedLevelCount(int value)
        {
            // Rebuilds from scratch with every completed stage drawn as a full segment and no
            // animation running.
            this.FillAnimRunning = false;
            this._completedLevelCount = value;
            this.ClearAllBars();
            for (int i = 0; i < this._completedLevelCount; i++)
            {
                this.CreateNewBarPart(true).fillAmount = 1;
            }
        }
        public void SetStageCountInSeason(int value)
        {
            // An unchanged count returns early, so repeated calls with the same value do not
            // rebuild the bars.
            if (value == this._stageCountInSeason) return;
            this._stageCountInSeason = value;
            // The segment share grows by 0.025 per stage. Example: width 1000 and 4 stages give a
            // 250 slot, bar 250 × 0.85 = 212.5 and gap 37.5.
            this._barWidth = (_totalBarWidth / _stageCountInSeason) * (0.75f + (_stageCountInSeason * 0.025f));
            this._gapBetweenBars = (_totalBarWidth / _stageCountInSeason) * 0.15f;

            // The leftover width plus one gap, halved, becomes the left padding, which leaves an
            // equal margin on the right and centres the row. In the 4-stage example the leftover
            // is 0 and the padding is 18.
            var actualBarsWidth = _totalBarWidth - (this._barWidth+this._gapBetweenBars)*_stageCountInSeason;
            this._filledProgressBarLayout.padding = this._emptyProgressBarLayout.padding = new RectOffset((int) ((this._gapBetweenBars+actualBarsWidth)*0.5f),0,0,0);
            this._filledProgressBarLayout.spacing = this._emptyProgressBarLayout.spacing = this._gapBetweenBars;

            // The filled count is taken before ClearAllBars empties _activeBars, so the same
            // number of full segments is recreated at the new width.
            var barCount = this._activeBars.Count;
            this.ClearAllBars();
            
            for (int i = 0; i < barCount; i++)
            {
                this.CreateNewBarPart(true).fillAmount = 1;
            }
        }

        public Vector2 GetCurrentBarPosition()
        {
            if (this._activeBars.Count <= 0)
            {
                // With no filled segment, the marker goes to the start of the row: half the
                // background width left of this transform plus the left padding. The offset is
                // scaled by 1/100, as in the other branch.
                return (Vector2)this.transform.position + Vector2.right * (((-this.progressBarBg.rectTransform.sizeDelta.x * 0.5f) + this._emptyProgressBarLayout.padding.left)/100);
            }

            // Segments pivot on their right edge, so this is the end of the last filled segment;
            // half a gap further puts the marker midway to the next segment.
            return (Vector2) this._activeBars[_activeBars.Count-1].position + Vector2.right * (this._gapBetweenBars/2) / 100;
        }
        public void IncreaseCompletedStageCount()
        {
            // CurrentStage already counts the new stage here. With CurrentStage 3, two full
            // segments are rebuilt and a third is added at fill 0 to animate.
            if (SeasonManager.CurrentStage > 0)
            {
                this.ClearAllBars();
                for (int i = 0; i < SeasonManager.CurrentStage-1; i++)
                {
                    this.CreateNewBarPart(true);
                }
            }

            var yeniBar = this.CreateNewBarPart(true);
            yeniBar.fillAmount = 0;
            this.FillAnimRunning = true;
            BasicCoroutineHandler.Instance.UpdateForSeconds(1f/this.barFillSpeed, (time) =>
            {
                // ClearAllBars resets this flag, so a rebuild during the animation stops further
                // writes to the replaced segment.
                if (!this.FillAnimRunning) return;
                yeniBar.fillAmount = this.fillBarAnimationCurve.Evaluate(time*this.barFillSpeed);
            }, () =>
            {
                this.FillAnimRunning = false;
                this.onFillAnimCompleted?.Invoke();
                if (this._checkForStageAndSeasonAfterAnim)
                {
                    this.CheckForStageAndSeasonData();
                }
            });
        }

        private void CheckForStageAndSeasonData()
        {
            this.ClearAllBars();
            for (int i = 0; i < SeasonManager.CurrentStage; i++)
            {
                this.CreateNewBarPart(true);
            }
            
            this.UpdateSeasonTexts();
            this._checkForStageAndSeasonAfterAnim = false;
        }
        /// <summary>
        /// Resets the animation flag and recreates every empty segment, one per stage. It also
        /// refreshes the season texts, so callers get updated numbers as a side effect.
        /// </summary>
        private void ClearAllBars()
        {
            this.FillAnimRunning = false;
            foreach (Transform child in this.filledBarParent.transform)
            {
                // Destroy takes effect at the end of the frame, so the children can be iterated
                // while they are queued for removal.
                Destroy(child.gameObject);
            }
            foreach (Transform child in this.emptyBarParent.transform)
            {
                Destroy(child.gameObject);
            }
            
            // These new empty segments are added after the destroy loops, so they are not removed
            // by them.
            for (int i = 0; i < this._stageCountInSeason; i++)
            {
                this.CreateNewBarPart(false).fillAmount = 1;
            }
            this._activeBars.Clear();
            this._activeEmptyBars.Clear();
            this.UpdateSeasonTexts();
        }

        private void UpdateSeasonTexts()
        {
            // The two labels show the current season and the one after it.
            this.currentLevelText.text = string.Format("{0}",SeasonManager.CurrentSeason);
            this.nextLevelText.text = string.Format("{0}",SeasonManager.CurrentSeason+1);
        }
        
        private Image CreateNewBarPart(bool filledBar)
        {
            var newBarPart = new GameObject("ProgressBarPart" + this._activeBars.Count,new Type[]{typeof(Image)}).GetComponent<RectTransform>();
            newBarPart.SetParent(filledBar ? this.filledBarParent : this.emptyBarParent,false);
            // The right-edge pivot is what lets GetCurrentBarPosition use a segment's position as
            // its end point.
            newBarPart.pivot = new Vector2(1,0.5f);
            if(filledBar) this._activeBars.Add(newBarPart);
            else this._activeEmptyBars.Add(newBarPart);
            var newBarImage = newBarPart.GetComponent<Image>();
            newBarImage.sprite = this.progressBarPartSprite;
            // SetNativeSize takes the height from the sprite; the width is then overridden with
            // the computed segment width.
            newBarImage.SetNativeSize();
            newBarImage.rectTransform.sizeDelta = new Vector2(this._barWidth,newBarImage.rectTransform.sizeDelta.y);
            newBarImage.color = filledBar ? new Color32(253,152,39,255) : new Color32(161,191,208,255);
            // A horizontal fill from the left origin grows the segment left to right as fillAmount
            // rises from 0 to 1.
            newBarImage.type = Image.Type.Filled;
            newBarImage.fillMethod = Image.FillMethod.Horizontal;
            newBarImage.fillOrigin = 0;

            return newBarImage;
        }
    }
}
