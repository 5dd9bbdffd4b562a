/*
 * Keeps the HUD bars for player HP, food and pet HP in step with the stats, refreshing them on
 * enable and on each matching update event. A bar below half shows an add button; pressing it uses
 * a matching inventory item if one exists, else opens a panel offering a rewarded video,
 * remembering which bar asked. The video callbacks add the chosen stat's full maximum. A single
 * instance is published for other code to reach.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlidersController : MonoBehaviour
{
	/// <summary>
	/// Fill ratio below which an add button is shown; HP 40 of MAX_HP 100 gives 0.4, so the HP
	/// button appears.
	/// </summary>
	private const float CRITICAL_VALUE = 0.5f;
	private const float TIME_WAIT = 0.25f;

	public float sliderHight;

	public Image HPBar;
	public Image FoodBar;
	public Image petHPBar;

	public GameObject HPAddButton;
	public GameObject FoodAddButton;
	public GameObject petHPAddButton;
	public GameObject petHPPad;

	public GameObject panelAddStat;
	public RectTransform panelBtnAboveSlider;

	/// <summary>
	/// Which bar opened the reward panel; BtnAddStatYes picks the video placement from it.
	/// </summary>
	private enumSelectSlider selectSlider;
	private bool BtnAboveSliderPosIsInit;
	/// <summary>
	/// Anchored position of panelBtnAboveSlider captured on the first pet-HP update and used as the
	/// base for every later shift.
	/// </summary>
	private Vector2 BtnAboveSliderPos = Vector2.zero;

	public static SlidersController Instance;

	private void Awake()
	{
		Instance = this;
	}

	private void OnEnable()
	{
		// Subscribes and refreshes at once so the bars are right as soon as the panel appears;
		// OnDisable removes the same three listeners.
		Events.instance.AddListener<EventUpdateHP>(UpdateHPListener);
		Events.instance.AddListener<EventUpdateFood>(UpdateFoodListener);
		Events.instance.AddListener<EventTamePetUpdateHP>(TamePetUpdateHPListener);
		UpdateHP();
		UpdateFood();
		UpdatePetHP();
	}

	private void OnDisable()
	{
		Events.instance.RemoveListener<EventUpdateHP>(UpdateHPListener);
		Events.instance.RemoveListener<EventUpdateFood>(UpdateFoodListener);
		Events.instance.RemoveListener<EventTamePetUpdateHP>(TamePetUpdateHPListener);
	}

	private void UpdateHPListener(EventUpdateHP arg)
	{
		UpdateHP();
	}

	private void UpdateFoodListener(EventUpdateFood arg)
	{
		UpdateFood();
	}

	private void TamePetUpdateHPListener(EventTamePetUpdateHP arg)
	{
		UpdatePetHP();
	}

	private void UpdateHP()
	{
		float fill = MyPlayer.instance.stats.GetStatValue(StatEnum.HP) / MyPlayer.instance.stats.GetStatValue(StatEnum.MAX_HP);
		HPBar.fillAmount = fill;
		HPAddButton.SetActive(fill < CRITICAL_VALUE);
	}

	private void UpdateFood()
	{
		float fill = MyPlayer.instance.stats.GetStatValue(StatEnum.FOOD) / MyPlayer.instance.stats.GetStatValue(StatEnum.MAX_FOOD);
		FoodBar.fillAmount = fill;
		FoodAddButton.SetActive(fill < CRITICAL_VALUE);
	}

	private void UpdatePetHP()
	{
		// The pet counts as present only with HP above zero; without one the pet bar's pad is
		// hidden.
		bool petExist = MyPlayer.instance.pet.HP > 0;
		petHPPad.SetActive(petExist);
		float fill = MyPlayer.instance.pet.HP / MyPlayer.instance.pet.MAX_HP;
		petHPBar.fillAmount = fill;
		petHPAddButton.SetActive(fill < CRITICAL_VALUE);

		if (panelBtnAboveSlider != null)
		{
			Vector2 BtnAboveSliderPosNew = panelBtnAboveSlider.anchoredPosition;

			if (!BtnAboveSliderPosIsInit)
			{
				BtnAboveSliderPosIsInit = true;
				BtnAboveSliderPos = BtnAboveSliderPosNew;
			}

			// Without a pet the panel is raised by sliderHight from the recorded base, so base y
			// 100 with sliderHight 40 gives 140; with a pet it returns to 100.
			BtnAboveSliderPosNew.y = !petExist ? BtnAboveSliderPos.y + sliderHight : BtnAboveSliderPos.y;
			panelBtnAboveSlider.anchoredPosition = BtnAboveSliderPosNew;
		}
	}

	public void AddHPButton()
	{
		// Clicks are ignored while the button is hidden, that is while the bar is at or above
		// half.
		if (!HPAddButton.activeSelf)
			return;

		PlayerItemsTemplate item = MyPlayer.instance.items.GetItemWithStat(StatEnum.HP);
		if (item != null)
			MyPlayer.instance.UseItem(item);
		else
			ShowPanelAddStatFromReward(enumSelectSlider.HP);
	}

	public void AddFoodButton()
	{
		if (!FoodAddButton.activeSelf)
			return;

		// cannot use food if tutorial have not passed
		if (MyPlayer.instance.tutorial.EnergyQuestTutorialStep < TutorialElement.TutorialStep.BerServiceQuest_2_Finished)
			return;

		PlayerItemsTemplate item = MyPlayer.instance.items.GetItemWithStat(StatEnum.FOOD);
		if (item != null)
			MyPlayer.instance.UseItem(item);
		else
			ShowPanelAddStatFromReward(enumSelectSlider.FOOD);
	}

	public void AddPetHPButton()
	{
		if (!petHPAddButton.activeSelf) return;

		// Pet healing looks up the same HP item as the player button but applies it through
		// UseItemPet.
		PlayerItemsTemplate item = MyPlayer.instance.items.GetItemWithStat(StatEnum.HP);
		if (item != null)
			MyPlayer.instance.UseItemPet(item);
		else
			ShowPanelAddStatFromReward(enumSelectSlider.DINO_HP);
	}

	private void ShowPanelAddStatFromReward(enumSelectSlider clickSlider)
	{
		selectSlider = clickSlider;
		panelAddStat.SetActive(true);
	}

	/// <summary>
	/// Called after the rewarded video; closes the panel and adds MAX_HP worth of HP.
	/// </summary>
	public void RewardVideoAddHp()
	{
		BtnAddStatNo();
		MyPlayer.instance.AddHP(MyPlayer.instance.stats.GetStatValue(StatEnum.MAX_HP), false);
	}

	public void RewardVideoAddFood()
	{
		BtnAddStatNo();
		MyPlayer.instance.AddFood(MyPlayer.instance.stats.GetStatValue(StatEnum.MAX_FOOD));
	}

	public void RewardVideoAddDinoHp()
	{
		BtnAddStatNo();
		MyPlayer.instance.pet.AddHP(MyPlayer.instance.pet.MAX_HP);
	}

	public void BtnAddStatYes()
	{
		// Only the placement for the selected bar is tried; if its video is shown the panel
		// closes, otherwise the not-loaded event is raised.
		if (selectSlider == enumSelectSlider.HP && MyAppodeal.showRewardedVideo("Add_HP"))
		{
			panelAddStat.SetActive(false);
			return;
		}

		if (selectSlider == enumSelectSlider.FOOD && MyAppodeal.showRewardedVideo("Add_Food"))
		{
			panelAddStat.SetActive(false);
			return;
		}

		if (selectSlider == enumSelectSlider.DINO_HP && MyAppodeal.showRewardedVideo("Add_Dino_HP"))
		{
			panelAddStat.SetActive(false);
			return;
		}

		WorldEvents.VideoNotLoad();
	}

	public void BtnAddStatNo()
	{
		panelAddStat.SetActive(false);
	}

	private enum enumSelectSlider
	{
		HP,
		FOOD,
		DINO_HP
	}
}
