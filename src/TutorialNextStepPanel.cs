/*
 * A next-step button panel that slides to a given anchored position and, when pressed, advances
 * the tutorial track it was shown for. Show stores the stage, activates the object and tweens its
 * anchor over 0.4 seconds on unscaled time. NextStep dispatches on the stored stage to the same
 * tutorial-controller methods as TutorialMessagePanel, but it does not hide the panel itself.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using Survival.Interface.Game.Tutorial;



public class TutorialNextStepPanel : MonoBehaviour {
    private TutorialStage _stage;
    public RectTransform RectTransform;

    private CompositeDisposable _disposables = new CompositeDisposable();

    private void Start() {
    }

    private void OnEnable() {

    }

    private void OnDisable() {
        // Clear disposes the collected subscriptions and leaves the container reusable after the
        // next enable.
        _disposables.Clear();
    }

    public void Show(Vector2 position, TutorialStage stage) {
        _stage = stage;
        gameObject.SetActive(true);
        RectTransform.DOAnchorPos(position, 0.4f).SetEase(Ease.InOutExpo).SetUpdate(true).Play();
    }

    public void Hide() {
        // Kills tweens whose target is this transform before deactivating. The anchor tween from
        // Show targets the RectTransform field, so it is stopped only when that field is this
        // object's own transform.
        transform.DOKill();
        gameObject.SetActive(false);
    }

    public void NextStep() {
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
    }
}
