/*
 * Switches the on-screen controls between move mode and build mode and forwards button presses to
 * the player controller. isBuild decides which of the BtnMove and BtnBuild groups is active and
 * which sprite the build button shows. Every change goes through the private SetActionBtn, which
 * also advances tutorial steps and raises UpdateAimCircle. This object's own listener answers that
 * event by showing or hiding the aim marker. The run indicator is kept in step with the player's
 * food, and several buttons open admin, news, roulette and screenshot panels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;

public class JoystickController : MonoBehaviour
{
    public BuildScript buildScript;

    public GameObject goAim;

    public GameObject[] BtnMove;
    public GameObject[] BtnBuild;

    public Image btn_build;
    public Sprite btn_build_on;
    public Sprite btn_build_off;

    public bool isBuild = false;

    public GameObject speedEnabled;

    private void OnEnable()
    {
        Events.instance.AddListener<EventUpdateSpeedBtn>(UpdateSpeedBtnListener);
        Events.instance.AddListener<EventUpdateAimCircle>(ShowAimCircleListener);

        // Each enable starts in move mode. Through SetActionBtn this also raises the tutorial and
        // aim events.
        SetActionBtn(false);  
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<EventUpdateSpeedBtn>(UpdateSpeedBtnListener);
        Events.instance.RemoveListener<EventUpdateAimCircle>(ShowAimCircleListener);

        Resources.UnloadUnusedAssets();
    }

    void UpdateSpeedBtnListener(EventUpdateSpeedBtn arg)
    {
        UpdateSpeedImage();
    }

    void ShowAimCircleListener(EventUpdateAimCircle arg)
    {
        if (goAim != null)
        {
            // The aim marker is shown in build mode, or when a shooting weapon is equipped.
            goAim.SetActive(isBuild || MyPlayer.instance.items.ShootingWeaponIsEqiped());
        }
    }

    public void SwithActionBtn()
    {
        isBuild = !isBuild;
        SetActionBtn();
    }

    public void SetActionBtn(bool value)
    {
        isBuild = value;
        SetActionBtn();
    }

    /// <summary>
    /// Unlike SetActionBtn(false), this returns early when build mode is already off, so the
    /// tutorial and aim events are not raised again.
    /// </summary>
    public void SetBuildOff()
    {
        if (!isBuild)
        {
            return;
        }

        isBuild = false;
        SetActionBtn();
    }

    void SetActionBtn()
    {
        if (btn_build != null)
        {
            btn_build.sprite = !isBuild ? btn_build_on : btn_build_off;
        }

        foreach (GameObject o in BtnMove)
        {
            o.SetActive(!isBuild);
        }

        foreach (GameObject o in BtnBuild)
        {
            o.SetActive(isBuild);
        }

        // Runs on every mode change while tutorialQuest is false, including the reset on enable.
        if (!MyPlayer.instance.tutorial.tutorialQuest)
        {
            Debug.Log("TutorialNextStep");
            WorldEvents.TutorialNextStep();
        }

        // The bonfire tutorial moves on only when it is at the BuildMode or CloseBuildingMode
        // step.
        if (MyPlayer.instance.tutorial.BonfireQuestTutorialStep == Survival.Interface.Game.Tutorial.BonfireQuestTutorialStep.BuildMode || MyPlayer.instance.tutorial.BonfireQuestTutorialStep == Survival.Interface.Game.Tutorial.BonfireQuestTutorialStep.CloseBuildingMode)
        {
            SceneTutorial.instance.tutorialController.NextStepBonFire();
        }

        // Raised last so the aim listener sees the new isBuild value.
        WorldEvents.UpdateAimCircle();
    }

    public void JumpButtonClick()
    {
        UserControlPerson.instance.JumpClick();
    }

    public void AttackButtonClick()
    {
        UserControlPerson.instance.m_Character.AttackButtonClick();
    }

    public void SpeedButtonSwith()
    {
        UserControlPerson.instance.RunClick();
    }

    public void SwitchAnimator()
    {
        UserControlPerson.instance.SwitchAnimator();

        if (!MyPlayer.instance.tutorial.tutorialQuest)
        {
            WorldEvents.TutorialNextStep();
        }
    }

    /// <summary>
    /// Runs on EventUpdateSpeedBtn, and does nothing if UserControlPerson.instance is null. While
    /// running with food at or below zero, running is cleared and the indicator is hidden.
    /// Otherwise the indicator simply follows isRunning.
    /// </summary>
    public void UpdateSpeedImage()
    {        
        if (UserControlPerson.instance != null)
        {
            if (UserControlPerson.instance.isRunning)
            {
                var food = MyPlayer.instance.stats.GetStatValue(StatEnum.FOOD);

                if (food <= 0)
                {
                    UserControlPerson.instance.isRunning = false;
                    PlayerMoveSound.instance.SetIsWalk(false);
                    speedEnabled.SetActive(false);
                }
                else
                {
                    speedEnabled.SetActive(true);
                }
            }
            else
            {
                speedEnabled.SetActive(false);
            }
        }
    }

    public void TakeScreenShot()
    {
        SceneOther.instance.panelShare.StartShareScreenShot();
    }

    public void OpenRouletteEgg()
    {
        // The roulette canvas is the Canvas at the root of the panel's hierarchy. The panel's Show
        // runs as the callback passed to SwitchOnCanvas.
        CanvasSwitcher.SwitchOnCanvas(SceneRoulette.instance.panelRoulette.transform.root.GetComponent<Canvas>(),
            () =>
            {
                SceneRoulette.instance.panelRoulette.Show();
            });
    }

    public void ShowPanelAdmin()
    {
        SceneOther.instance.panelAdmin.Show();
    }

    public void ShowNewsPanel()
    {
        CanvasSwitcher.SwitchOnCanvas(SceneNews.instance.NewsPanel.transform.root.GetComponent<Canvas>(),
            () =>
            {
                SceneNews.instance.NewsPanel.Show();
            });
    }
}
