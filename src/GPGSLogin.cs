/*
 * Keeps player statistics in PlayerPrefs and maps them onto Social achievements. Every stat setter
 * writes its key, saves, then runs a matching hook, so the hook sees the new value. The
 * leaderboard hooks and the Social report helpers return early unless authenticated is true. Login
 * reports its outcome through AuthenticateCallBack, which raises SystemEvents.GPGSLogin. When a
 * login succeeds and LaunchGame is still 0, it also loads leaderboards and achievements.
 * IncrementAchievement clamps progress to a maximum. ReportProgress records a successful report in
 * a per-id flag, so the achievement is reported only once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GPGSLogin : MonoBehaviour
{
    void Start()
    {
        BuildSettings.Market = TargetMarket.AMAZON;
        if (BuildSettings.Market != TargetMarket.AMAZON)
        {
            Init();
        }
    }
    /// <summary>
    /// Instance wrappers let UI button events reach the static methods.
    /// </summary>
    public void BtnShowLeaderboardUI()
    {
        ShowLeaderboardUI();
    }
    public void BtnShowAchivmentUI()
    {
        ShowAchivmentUI();
    }
    /// <summary>
    /// The Update* leaderboard hooks, ShowLeaderboardUI, ShowAchivmentUI, ReportProgress and
    /// IncrementAchievement check this before any Social work.
    /// </summary>
    public static bool authenticated
    {
        get
        {
            return false;
        }
    }
    public static void Init()
    {
        Login();
    }
    /// <summary>
    /// Turns ad display on, then passes the login outcome to AuthenticateCallBack.
    /// </summary>
    public static void Login()
    {
        MyDebug.Log("GPGS Login");
        MyAppodeal.SetShow(true);
        AuthenticateCallBack(false);
    }

    /// <summary>
    /// Gates the diagnostic MyDebug logging in the report helpers and callbacks.
    /// </summary>
    static bool isLoging = false;
    /// <summary>
    /// A LaunchGame value of 0 means no successful login has been counted yet, so the initial
    /// leaderboard and achievement loads run only on the first one.
    /// </summary>
    static void AuthenticateCallBack(bool authenticated)
    {
        if (authenticated)
        {
            if (LaunchGame == 0)
            {
                LoadLeaderboards();
                LoadAchivments();
            }
            // Setting LaunchGame saves it and runs UpdateAchivmentLaunchGame, so each successful
            // login counts as one launch.
            LaunchGame += 1;
        }
        // Raised for both outcomes, so listeners also learn of a failed login.
        SystemEvents.GPGSLogin(authenticated);
    }

    //leaderboard
    #region Leaderboard
    public static int Deads
    {
        get
        {
            return PlayerPrefs.GetInt("GPGSDeads", 0);
        }
        // Every stat setter keeps this order: write the key, flush with PlayerPrefs.Save, then
        // call the hook.
        set
        {
            PlayerPrefs.SetInt("GPGSDeads", value);
            PlayerPrefs.Save();
            UpdateDeads();
        }
    }
    /// <summary>
    /// Kills feeds both its leaderboard hook and the kill achievements.
    /// </summary>
    public static int Kills
    {
        get
        {
            return PlayerPrefs.GetInt("GPGSKills", 0);
        }
        set
        {
            PlayerPrefs.SetInt("GPGSKills", value);
            PlayerPrefs.Save();            
            UpdateKills();
            UpdateAchivmentKills();
        }
    }
    public static int Builds
    {
        get
        {
            return PlayerPrefs.GetInt("GPGSBuilds", 0);
        }
        set
        {
            PlayerPrefs.SetInt("GPGSBuilds", value);
            PlayerPrefs.Save();
            UpdateBuilds();
        }
    }
    public static int CraftItem
    {
        get
        {
            return PlayerPrefs.GetInt("GPGSCraftItem", 0);
        }
        set
        {
            PlayerPrefs.SetInt("GPGSCraftItem", value);
            PlayerPrefs.Save();
            UpdateCraftItem();
        }
    }
    /// <summary>
    /// Stored through PlayerPrefsX because PlayerPrefs has no long accessors.
    /// </summary>
    public static long TimeM
    {
        get
        {
            return PlayerPrefsX.GetLong("GPGSTimeM", 0);
        }
        set
        {
            PlayerPrefsX.SetLong("GPGSTimeM", value);            
            PlayerPrefs.Save();
            UpdateTime();
        }
    }
    /// <summary>
    /// Day feeds both its leaderboard hook and the three day-count achievements.
    /// </summary>
    public static int Day
    {
        get
        {
            return PlayerPrefs.GetInt("GPGSDay", 0);
        }
        set
        {
            PlayerPrefs.SetInt("GPGSDay", value);
            PlayerPrefs.Save();            
            UpdateDay();
            UpdateAchivmentDay();
        }
    }
    #endregion

    #region New Achivments version 2.0
    public static int LaunchGame
    {
        get
        {
            return PlayerPrefs.GetInt("GPGSLaunchGame", 0);
        }
        set
        {
            PlayerPrefs.SetInt("GPGSLaunchGame", value);
            PlayerPrefs.Save();
            UpdateAchivmentLaunchGame();
        }
    }
    public static int TameAnimals
    {
        get
        {
            return PlayerPrefs.GetInt("GPGSTameAnimals", 0);
        }
        set
        {
            PlayerPrefs.SetInt("GPGSTameAnimals", value);
            PlayerPrefs.Save();
            UpdateAchivmentTameAnimals();
        }
    }
    /// <summary>
    /// Counts distinct tamed ids. It is separate from TameAnimals, which counts every tame.
    /// </summary>
    public static int TameAnimalsId
    {
        get
        {
            return PlayerPrefs.GetInt("GPGSTameAnimalsId", 0);
        }
        set
        {
            PlayerPrefs.SetInt("GPGSTameAnimalsId", value);
            PlayerPrefs.Save();
            UpdateAchivmentTameAnimalsId();
        }
    }
    public static int BuyItem
    {
        get
        {
            return PlayerPrefs.GetInt("GPGSBuyItem", 0);
        }
        set
        {
            PlayerPrefs.SetInt("GPGSBuyItem", value);
            PlayerPrefs.Save();
            UpdateAchivmentBuyItem();
        }
    }
    public static int ShootCount
    {
        get
        {
            return PlayerPrefs.GetInt("GPGSShootCount", 0);
        }
        set
        {
            PlayerPrefs.SetInt("GPGSShootCount", value);
            PlayerPrefs.Save();
            UpdateAchivmentShootCount();
        }
    }
    #endregion

    /// <summary>
    /// When not logged in, this starts a login and returns, so the caller must ask again after the
    /// GPGSLogin event.
    /// </summary>
    public static void ShowLeaderboardUI()
    {
        MyDebug.Log("GPGS ShowLeaderboardUI");
        
        if (!authenticated)
        {
            Login();
            return;
        }
    }

    /// <summary>
    /// Each leaderboard hook returns early when not authenticated, and any exception from reading
    /// the stat is swallowed.
    /// </summary>
    static void UpdateDeads()
    {
        if (!authenticated)
            return;
        try
        {
            _ = Deads;
        }
        catch { }
    }
    static void UpdateKills()
    {
        if (!authenticated)
            return;
        try
        {
            _ = Kills;
        }
        catch { }
    }
    static void UpdateBuilds()
    {
        if (!authenticated)
            return;
        try
        {
            _ = Builds;
        }
        catch { }
    }    
    static void UpdateCraftItem()
    {
        if (!authenticated)
            return;
        try
        {
            _ = CraftItem;
        }
        catch { }
    }
    static void UpdateTime()
    {
        if (!authenticated)
            return;
        try
        {
            _ = TimeM;
        }
        catch { }
    }
    static void UpdateDay()
    {
        if (!authenticated)
            return;
        try
        {
            _ = Day;
        }
        catch { }
    }
    static void UpdateLeaderboardCallBack(bool result)
    {
        if (isLoging)
        {
            MyDebug.Log("Leaderboard ReportScore is " + result.ToString());
        }
    }

    /// <summary>
    /// Called from AuthenticateCallBack only on the first successful login.
    /// </summary>
    static void LoadLeaderboards()
    {
        LoadDeads();
        LoadKills();
        LoadBuilds();
        LoadCraftItem();
        LoadTimeM();
        LoadDay();
    }
    static void LoadDeads()
    {
    }
    static void LoadKills()
    {
    }
    static void LoadBuilds()
    {
    }
    static void LoadCraftItem()
    {
    }
    static void LoadTimeM()
    {
    }
    static void LoadDay()
    {
    }

    //Achivment
    #region Achievement
    public static void ShowAchivmentUI()
    {
        MyDebug.Log("GPGS ShowAchivmentUI");
        if (!authenticated)
        {
            Login();
            return;
        }
        // Raises the loading event and turns ads on before the native achievements UI opens.
        WorldEvents.EventStartLoading();
        MyAppodeal.SetShow(true);
        Social.ShowAchievementsUI();
    }

    #region New Achivments version 2.0
    static void UpdateAchivmentLaunchGame()
    {
        switch (LaunchGame)
        {
            case 10:
            case 20:
            case 30:
            case 40:
            case 50:
            default:
                break;
        }
    }

    /// <summary>
    /// Example: stored ids [3,7] and id 7 raises TameAnimals only; id 9 also stores [3,7,9] and
    /// raises TameAnimalsId by one.
    /// </summary>
    public static void NewTameAnimals(int id)
    {
        TameAnimals += 1; //AddAnimalAchivment

        // The id list lives under "TameAnimalsID", a different key from the "GPGSTameAnimalsId"
        // counter.
        List<int> tamedIds = new List<int>(PlayerPrefsX.GetIntArray("TameAnimalsID", 0, 0));

        if (tamedIds.Count == 0 || tamedIds.FindIndex(r => r == id) == -1)
        {
            tamedIds.Add(id);
            PlayerPrefsX.SetIntArray("TameAnimalsID", tamedIds.ToArray());
            PlayerPrefs.Save();

            TameAnimalsId += 1;
        }
    }

    static void UpdateAchivmentTameAnimals()
    {
        switch (TameAnimals)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            default:
                break;
        }
    }
    static void UpdateAchivmentTameAnimalsId()
    {
    }
    static void UpdateAchivmentBuyItem()
    {
        switch (BuyItem)
        {
            case 5:
            case 30:
            case 50:
            default:
                break;
        }
    }
    /// <summary>
    /// The running kill total is passed as steps, so it is clamped separately to 25 and to 50.
    /// </summary>
    static void UpdateAchivmentKills()
    {
        IncrementAchievement("ACHIEVEMENT_ID_YOUNG_HUNTER", Kills, 25, "achievement_young_hunter");
        IncrementAchievement("ACHIEVEMENT_ID_CUTTHROAT", Kills, 50, "achievement_cutthroat");
    }
    static void UpdateAchivmentDay()
    {
        // Example: Day 60 gives 5, 50 and 60 steps toward targets of 5, 50 and 80.
        IncrementAchievement("ACHIEVEMENT_ID_THE_BEGINNING_OF_THE_PATH", Day, 5f, "achievement_the_beginning_of_the_path");
        IncrementAchievement("ACHIEVEMENT_ID_FIGHTER", Day, 50f, "achievement_fighter");
        IncrementAchievement("ACHIEVEMENT_ID_SURVIVOR_80_LEVEL", Day, 80f, "achievement_survivor_80_level");
    }
    public static void UpdateAchivmentResourcesTypeCount(int type, int count)
    {
        Debug.Log("UpdateAchivmentResourcesTypeCount " + type + " " + count);
    }
    /// <summary>
    /// Each egg reward adds a fixed CRYSTAL_EGG amount: 2, 3, 5 or 10.
    /// </summary>
    static void Collect5LayingEggsReward()
    {
        Balance.Add(Currency.CRYSTAL_EGG, 2);
    }
    static void Collect15LayingEggsReward()
    {
        Balance.Add(Currency.CRYSTAL_EGG, 3);
    }
    static void Collect30LayingEggsReward()
    {
        Balance.Add(Currency.CRYSTAL_EGG, 5);
    }
    static void Collect50LayingEggsReward()
    {
        Balance.Add(Currency.CRYSTAL_EGG, 10);
    }
    /// <summary>
    /// Only three type codes map to achievements, and any other type is ignored. count is passed
    /// straight through as steps.
    /// </summary>
    public static void UpdateAchivmentKillsTypeCount(int type, int count)
    {
        switch (type)
        {
            case 1010:
                IncrementAchievement("ACHIEVEMENT_ID_I_NEED_YOUR_FUR", count, 10, "achievement_i_need_your_fur");
                break;
            case 1009:
                IncrementAchievement("ACHIEVEMENT_ID_RAGE_HAS_WON", count, 10, "achievement_rage_has_won");
                break;
            case 1006:
                IncrementAchievement("ACHIEVEMENT_ID_LOCK_STOCK_AND_TWO_PTERODACTYLS", count, 2, "achievement_lock_stock_and_two_pterodactyls");
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Keys are item names and values are counts. Each item's contribution is capped before
    /// summing. Example: Torch 2 and Firecamp 1 give 1+1=2 of 3 fire steps; Leaf 45 and Berries 10
    /// give 30+10=40 of 60 collector steps.
    /// </summary>
    public static void UpdateAchivmentCreateItem(Dictionary<string, int> CreateDict)
    {
        if (CreateDict.ContainsKey("Torch") || CreateDict.ContainsKey("Firecamp") || CreateDict.ContainsKey("WallInteriorTorch"))
        {
            int fireCount = 0;
            fireCount += GetCountCreateItem(CreateDict, "Torch", 1);
            fireCount += GetCountCreateItem(CreateDict, "Firecamp", 1);
            fireCount += GetCountCreateItem(CreateDict, "WallInteriorTorch", 1);
            IncrementAchievement("ACHIEVEMENT_ID_RESTRAIN_INNER_FIRE", fireCount, 3, "achievement_restrain_inner_fire");
        }
        if (CreateDict.ContainsKey("Leaf") || CreateDict.ContainsKey("Berries"))
        {
            int gatherCount = 0;
            gatherCount += GetCountCreateItem(CreateDict, "Leaf", 30);
            gatherCount += GetCountCreateItem(CreateDict, "Berries", 30);
            IncrementAchievement("ACHIEVEMENT_ID_COLLECTOR", gatherCount, 60, "achievement_collector");
        }
        // Berries count twice: up to 30 toward the collector achievement and up to 80 here.
        if (CreateDict.ContainsKey("Berries"))
        {
            int berriesCount = GetCountCreateItem(CreateDict, "Berries", 80);
            IncrementAchievement("ACHIEVEMENT_ID_MASTER_OF_POTIONMAKING", berriesCount, 80, "achievement_master_of_potionmaking");
        }
    }
    /// <summary>
    /// One-shot achievement, reported at full progress once.
    /// </summary>
    public static void UpdateAchivmentGetDamage()
    {
        ReportProgress("ACHIEVEMENT_ID_SKIN_OF_STONE", "achievement_skin_of_stone");
    }
    /// <summary>
    /// Four block families are checked the same way. Each needs its base id, at least one of three
    /// variant ids and a fourth id among the nearby blocks. Each family that matches reports its
    /// own achievement, so one call can report several.
    /// </summary>
    public static void UpdateAchivmentBuilder(Vector3 pos)
    {
        // The lookup takes pos and 200, and every FindBlockIds check searches this same list.
        List<Survival.Building.BuildBlock> blocks = SceneIsland.instance.spawnBuildingController.GetBuildBlock(pos, 200);
        if (FindBlockIds(blocks, 2000100))
        {
            if (FindBlockIds(blocks, 2000105) || FindBlockIds(blocks, 2000106) || FindBlockIds(blocks, 2000107))
            {
                if (FindBlockIds(blocks, 2000108))
                {
                    ReportProgress("ACHIEVEMENT_ID_FORESTER", "achievement_forester");
                }
            }
        }
        if (FindBlockIds(blocks, 2000200))
        {
            if (FindBlockIds(blocks, 2000205) || FindBlockIds(blocks, 2000206) || FindBlockIds(blocks, 2000207))
            {
                if (FindBlockIds(blocks, 2000208))
                {
                    ReportProgress("ACHIEVEMENT_ID_MASON", "achievement_mason");
                }
            }
        }
        if (FindBlockIds(blocks, 2000400))
        {
            if (FindBlockIds(blocks, 2000405) || FindBlockIds(blocks, 2000406) || FindBlockIds(blocks, 2000407))
            {
                if (FindBlockIds(blocks, 2000408))
                {
                    ReportProgress("ACHIEVEMENT_ID_ARCHITECT", "achievement_architect");
                }
            }
        }
        if (FindBlockIds(blocks, 2000600))
        {
            if (FindBlockIds(blocks, 2000605) || FindBlockIds(blocks, 2000606) || FindBlockIds(blocks, 2000607))
            {
                if (FindBlockIds(blocks, 2000608))
                {
                    ReportProgress("ACHIEVEMENT_ID_IM_NOT_A_COWARD_BUT_IM_SCARED_OF_DINOSAURS", "achievement_im_not_a_coward_but_im_scared_of_dinosaurs");
                }
            }
        }
    }

    static void UpdateAchivmentShootCount()
    {
        IncrementAchievement("ACHIEVEMENT_ID_SHOOTER", ShootCount, 100, "achievement_shooter");
    }
    public static void UpdateAchivmentKillsThisBow()
    {
    }
    public static void UpdateAchivmentSetSavePoint()
    {
    }
    /// <summary>
    /// Logs first so the attempt is recorded even when unauthenticated. It then skips any id
    /// already flagged as reported.
    /// </summary>
    static void ReportProgress(string achievementId, string achievementName)
    {
        if (isLoging)
            MyDebug.Log("ReportProgress " + achievementName + " " + achievementId);
        if (!authenticated)
            return;
        // The flag key is built per achievement, so each id is tracked independently.
        string reportedKey = "ReportProgress_" + achievementId;
        if (PlayerPrefsX.GetBool(reportedKey, false))
            return;

        try
        {
            // 100.0 reports the achievement as complete rather than partial.
            Social.ReportProgress(achievementId, 100.0, (result) =>
            {
                if (isLoging)
                {
                    MyDebug.Log("Achivment ReportScore is " + result.ToString());
                }
                // The flag is set only on success, so a failed report is retried on the next call.
                if (result)
                {
                    PlayerPrefsX.SetBool(reportedKey, true);
                    PlayerPrefs.Save();
                }
            });
        }
        catch { }
    }

    /// <summary>
    /// Returns the item's count capped at max, or 0 when the key is absent. Example: count 45 with
    /// max 30 returns 30.
    /// </summary>
    static int GetCountCreateItem(Dictionary<string, int> CreateDict, string name, int max)
    {
        if (CreateDict.ContainsKey(name))
        {
            return Mathf.Min(CreateDict[name], max);
        }
        return 0;
    }
    static bool FindBlockIds(List<Survival.Building.BuildBlock> blocks, int id)
    {
        return FindBlockIds(blocks, new[] { id });
    }
    /// <summary>
    /// Returns true only when each id matches the typeId of some block, and false at the first id
    /// with no match. An empty id array returns true.
    /// </summary>
    static bool FindBlockIds(List<Survival.Building.BuildBlock> blocks, int[] ids)
    {
        for (int i = 0; i < ids.Length; i++)
        {
            int id = ids[i];
            if (blocks.Find(block => block.typeId == id) == null)
                return false;
        }
        return true;
    }
    #endregion
    static void LoadAchivments()
    {

    }

    /// <summary>
    /// steps and maxStep are floats so both int totals and float targets can be passed.
    /// </summary>
    static void IncrementAchievement(string achievementId, float steps, float maxStep, string achievementName, System.Action RewardAction = null)
    {
        if (isLoging)
            MyDebug.Log("IncrementAchievement " + achievementName + " " + achievementId + " " + steps + " " + maxStep);
        if (!authenticated)
            return;

        // Clamps overshoot. Example: 120 kills against a target of 100 become 100 steps.
        if (steps > maxStep)
            steps = maxStep;

        PlayerPrefs.GetFloat("IncrementAchievement_" + achievementId, 0);
    }
    #endregion
}
