/*
 * Swaps the game view for a full-screen canvas and back. Switching on hides the SceneController
 * and SceneQuest objects and activates the canvas. It then waits on UniRx's per-frame stream,
 * sampled every three frames, and on the first sample calls the supplied panel callback, with an
 * Incendent argument in one overload. Switching off deactivates the canvas and re-enables both
 * scene objects.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Survival.Incendent;
using UniRx;
using System;

 public class CanvasSwitcher {
    private static Camera _mainCamera;
 
    private static void SwitchOn(Canvas canvas) {

        SceneController.instance.gameObject.SetActive(false);
        SceneQuest.Instance.gameObject.SetActive(false);
        canvas.gameObject.SetActive(true);
    }

    public static void SwitchOnCanvas(Canvas canvas, System.Action showPanel) {
        SwitchOn(canvas);
        // First() ends the subscription after one emission, so showPanel runs once per call, a few
        // frames after the canvas became active.
        Observable
            .EveryUpdate()
            .SampleFrame(3)
            .First()
            .Subscribe(x => {
                showPanel.Invoke();
            });
    }
    public static void SwitchOnCanvas(Canvas canvas, Action<Incendent> showPanel, Incendent parameterIncendent) {
        SwitchOn(canvas);
        Observable
            .EveryUpdate()
            .SampleFrame(3)
            .First()
            .Subscribe(x => {
                showPanel.Invoke(parameterIncendent);
            });
    }

    public static void SwitchOffCanvas (Canvas canvas) {
        canvas.gameObject.SetActive (false);

        SceneController.instance.gameObject.SetActive (true);
        SceneQuest.Instance.gameObject.SetActive (true);
    }

    public static void ControllerOff () {
    }

    public static void ControllerOn() {
    }
 }
