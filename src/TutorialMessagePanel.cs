/*
 * Pops up a tutorial message; pressing its button advances the tutorial track it was shown for and
 * then shrinks the panel away. ShowMessage stores the stage, starts a grow tween and sets the
 * text. OnButtonClick maps the stored stage to the matching step method on the scene's tutorial
 * controller. Hide then tweens the scale to zero and deactivates the object.
 */
using System.Linq.Expressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Survival.Interface.Game.Tutorial;



public class TutorialMessagePanel : MonoBehaviour {
    public Text Message;

    private TutorialStage _stage;

    private void Show() {
        // From() animates from zero up to the current scale. SetUpdate(true) runs the tween on
        // unscaled time, so it still plays while Time.timeScale is zero.
        this.transform.DOScale(Vector3.zero, 0.8f).From().SetEase(Ease.OutExpo).SetUpdate(true).Play();
    }

    private void Hide() {
        this.transform.DOScale(Vector3.zero, 0.2f).SetUpdate(true).Play().OnComplete(() => {
            // The scale goes back to one before deactivation; otherwise the next Show would grow
            // from zero to zero.
            transform.localScale = Vector3.one;
            gameObject.SetActive(false);
        });
    }

    public void ShowMessage(string message, TutorialStage stage = TutorialStage.Main) {
        _stage = stage;
        Show();
        gameObject.SetActive(true);
        Message.text = message;
    }

    public void OnButtonClick() {
        switch (_stage) {
            case TutorialStage.Main:
                SceneTutorial.instance.tutorialController.NextStep();
                break;
            case TutorialStage.Apple:
                SceneTutorial.instance.tutorialController.NextStepQuest();
                break;
            case TutorialStage.Energy:
                SceneTutorial.instance.tutorialController.NextStepEnergy();
                break;
            case TutorialStage.Rope:
                SceneTutorial.instance.tutorialController.NextStepRope();
                break;
            case TutorialStage.Bonfire:
                SceneTutorial.instance.tutorialController.NextStepBonFire();
                break;
            case TutorialStage.Hunt:
                SceneTutorial.instance.tutorialController.NextStepHunt();
                break;
            case TutorialStage.Dino:
                SceneTutorial.instance.tutorialController.NextStepDino();
                break;
        }

        Hide();
    }
}
