/*
 * Drives the quest button. ToggleScroller and CloseScroller show or hide the PanelQuest list.
 * UpdateQuestScroll counts the current slot's started and completed quests whose QuestPresenter
 * state is neither None nor Time, and shows that count on the badge. StartMenuShakeAnimation
 * wobbles the button.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Incendent
{
    /// <summary>
    /// The quest button on the game screen: opens and closes the quest list, counts the quests
    /// that want the player's attention on its badge, and shakes to draw the eye.
    /// </summary>
    public class MenuQuestContainer : MonoBehaviour
    {
        private const float SHAKE_TIME = 1f;
        private const float SHAKE_ANGLE = 15f;

        public PanelQuest Panel;
        public GameObject Badge;
        public Text BadgeText;

        public void ToggleScroller()
        {
            if (Panel.gameObject.activeSelf)
                CloseScroller();
            else
                Panel.Show();
        }

        public void CloseScroller()
        {
            if (Panel.gameObject.activeSelf)
                Panel.Hide();
        }

        public void UpdateQuestScroll()
        {
            var slot = SaveController.CurrentSlot;
            // Only save slots 0 to 2 are read; any other slot leaves the badge as it was.
            if (slot < 0 || slot > 2) return;
            var user = ParseObjects.instance.CurrentUserIncendents;
            var count = user.Started[slot].Concat(user.Completed[slot])
                .Select(x => QuestPresenter.CheckIndicator(x, Panel.TimerCheck))
                .Count(x => x != QuestIndicatorState.None && x != QuestIndicatorState.Time);
            Badge.SetActive(count > 0);
            BadgeText.text = count.ToString();
        }

        public void StartMenuShakeAnimation()
        {
            // Stopping running coroutines first makes a new shake restart at full angle instead of
            // overlapping a shake already in progress.
            StopAllCoroutines();
            StartCoroutine(Shake());
        }

        IEnumerator Shake()
        {
            // Unscaled time keeps the shake moving even when the game's time scale is 0.
            for (float t = 0; t < SHAKE_TIME; t += UnityEngine.Time.unscaledDeltaTime)
            {
                // The angle is a 40 rad/s sine whose amplitude fades linearly from 15 degrees to
                // 0. At t = 0.5 the peak is 15 × 0.5 = 7.5 degrees.
                var angle = Mathf.Sin(t * 40f) * SHAKE_ANGLE * (1f - t / SHAKE_TIME);
                transform.localRotation = Quaternion.Euler(0f, 0f, angle);
                yield return null;
            }

            // Resets the rotation so the button ends level, whatever angle the last frame left.
            transform.localRotation = Quaternion.identity;
        }
    }
}
