/*
 * Saves the game through SaveManager in two ways: right away when an offer is bought or the
 * balance changes, and from a timer coroutine once enough time has passed since the last save.
 * Load records the current time as the last save and calls Init, which subscribes the event
 * handlers and starts the timer. OnDisable unsubscribes and stops the coroutine. OnEnable runs
 * Init again only if Load has already run, so nothing listens or ticks before Load. The timer and
 * ActionSave skip saving while the player is in a menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoSave : MonoBehaviour
{
    /// <summary>
    /// MIN_TIME is both the timer's polling interval in seconds and the minimum gap ActionSave
    /// requires; MAX_TIME is the gap after which the timer saves.
    /// </summary>
    private const float MIN_TIME = 60;
    private const float MAX_TIME = 120;
    public SaveManager saveManager;
    
    /// <summary>
    /// Time of the most recent save in getTimeSec units, set by Load and Save; both throttles
    /// subtract it from the current time.
    /// </summary>
    private long lastSave;
    /// <summary>
    /// True once Init has subscribed, which also tells OnEnable whether Load has happened.
    /// </summary>
    private bool isInit = false;
    private void Init()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        Events.instance.AddListener<EventTameNewPet>(ActionTameNewPet);
        Events.instance.AddListener<EventItemUpdateCount>(ActionItemUpdateCount);
        Events.instance.AddListener<EventItemUpdateDurability>(ActionItemUpdateDurability);
        Events.instance.AddListener<EventItemDelete>(ActionItemDelete);
        Events.instance.AddListener<EventItemEqip>(ActionItemEqip);
        Events.instance.AddListener<EventCompleteQuest>(ActionCompleteQuest);
        Events.instance.AddListener<EventClaimQuest>(ActionClaimQuest);
        Events.instance.AddListener<EventOfferBuy>(ActionOfferBuy);
        Events.instance.AddListener<EventTamePetDie>(ActionPetTameDie);
        Events.instance.AddListener<EventTamePetResurrect>(ActionPetTameResurrect);
        Events.instance.AddListener<EventUpdateBalance>(ActionUpdateBalance);
        StartCoroutine(TimerSave());
    }

    /// <summary>
    /// A re-enable after Load adds the listeners back and starts the timer again.
    /// </summary>
    private void OnEnable()
    {
        if (isInit)
        {
            // Cleared first because Init returns early while isInit is true.
            isInit = false;
            Init();
        }
    }

    /// <summary>
    /// The listeners are removed and the timer stopped here; OnEnable restores both.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
        Events.instance.RemoveListener<EventTameNewPet>(ActionTameNewPet);
        Events.instance.RemoveListener<EventItemUpdateCount>(ActionItemUpdateCount);
        Events.instance.RemoveListener<EventItemUpdateDurability>(ActionItemUpdateDurability);
        Events.instance.RemoveListener<EventItemDelete>(ActionItemDelete);
        Events.instance.RemoveListener<EventItemEqip>(ActionItemEqip);
        Events.instance.RemoveListener<EventCompleteQuest>(ActionCompleteQuest);
        Events.instance.RemoveListener<EventClaimQuest>(ActionClaimQuest);
        Events.instance.RemoveListener<EventOfferBuy>(ActionOfferBuy);
        Events.instance.RemoveListener<EventTamePetDie>(ActionPetTameDie);
        Events.instance.RemoveListener<EventTamePetResurrect>(ActionPetTameResurrect);
        Events.instance.RemoveListener<EventUpdateBalance>(ActionUpdateBalance);

    }


    private void ActionTameNewPet(EventTameNewPet arg)
    {
    }

    private void ActionItemUpdateCount(EventItemUpdateCount arg)
    {
    }

    private void ActionCompleteQuest(EventCompleteQuest arg)
    {
    }

    private void ActionClaimQuest(EventClaimQuest arg)
    {
    }

    /// <summary>
    /// Purchases save immediately and bypass the MIN_TIME and MAX_TIME checks.
    /// </summary>
    private void ActionOfferBuy(EventOfferBuy arg)
    {
        long time = BelnoFen.Utility.MyUtils.getTimeSec();
        Save(time);
    }

    private void ActionPetTameDie(EventTamePetDie arg)
    {
    }
    private void ActionPetTameResurrect(EventTamePetResurrect arg)
    {
    }

    private void ActionItemUpdateDurability(EventItemUpdateDurability arg)
    {
    }

    private void ActionItemDelete(EventItemDelete arg)
    {
    }

    private void ActionItemEqip(EventItemEqip arg)
    {
    }

    /// <summary>
    /// Every balance change saves at once with no minimum gap, which also restarts the timer's
    /// count.
    /// </summary>
    private void ActionUpdateBalance(EventUpdateBalance arg)
    {
        MyDebug.Log("Balance Save");
        long time = BelnoFen.Utility.MyUtils.getTimeSec();
        Save(time);
    }

    public void Load()
    {
        lastSave = BelnoFen.Utility.MyUtils.getTimeSec();
        Init();
    }
    private void Save(long time)
    {
        // lastSave is stamped before SaveGame runs, so the timer measures from the start of this
        // save.
        lastSave = time;
        saveManager.SaveGame(null, false);

    }
    private void ActionSave()
    {
        if (MyPlayer.instance.inMenu)
        {
            return;
        }
        long time = BelnoFen.Utility.MyUtils.getTimeSec();
        // Example: with lastSave at 100, a call at 130 gives 30 < 60 and returns; at 160 the gap
        // is 60 and it saves.
        if (time - lastSave < MIN_TIME)
        {
            return;
        }
        Debug.Log("ActionSave");

        Save(time);
    }

    /// <summary>
    /// The first check runs as soon as the coroutine starts, then every 60 seconds. If a save
    /// happened at 10, checks at 60 and 120 see gaps of 50 and 110, and the save comes at 180, so a
    /// timed save can lag MAX_TIME by up to one interval.
    /// </summary>
    private IEnumerator TimerSave()
    {
        while (true)
        {
            if (!MyPlayer.instance.inMenu)
            {
                long time = BelnoFen.Utility.MyUtils.getTimeSec();
                if (time - lastSave >= MAX_TIME)
                {
                    Debug.Log("TimerSave");
                    Save(time);
                }
            }
            yield return new WaitForSeconds(MIN_TIME);
        }
    }
}
