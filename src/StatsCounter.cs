/*
 * Ticks survival stats once per second while play is active: food drains, an empty food bar drains
 * HP instead, and underwater oxygen drains until empty, after which HP drops faster. Ticks are
 * skipped in the menu and until the tutorial quest flag is set.
 */
using UnityEngine;

public class StatsCounter : MonoBehaviour
{

	private const float WAIT_TIME = 1;
	public float FoodPerSec = -0.33f;
	public float HungryPerSec = -1f;
	public float OxygenPerSec = -1f;
	public float OxygenHungryPerSec = -5f;

	private void Start()
	{
		// Invoked by method name every WAIT_TIME seconds, so renaming UpdateStats stops the ticks
		// without a compile error.
		InvokeRepeating("UpdateStats", WAIT_TIME, WAIT_TIME);
	}

	private void UpdateStats()
	{
		if (MyPlayer.instance.inMenu)
			return;

		if (!MyPlayer.instance.tutorial.tutorialQuest)
			return;

		if (MyPlayer.instance.stats.GetStatValue(StatEnum.FOOD) <= 0)
		{
			MyPlayer.instance.AddHP(HungryPerSec * WAIT_TIME, true);
		}
		else if (MyPlayer.instance.tutorial.EnergyQuestTutorialStep < TutorialElement.TutorialStep.BerServiceQuest_2_Finished)
		{
			// cannot lost food if tutorial have not passed but if more 25%
			float ratio = MyPlayer.instance.stats.GetStatValue(StatEnum.FOOD) / MyPlayer.instance.stats.GetStatValue(StatEnum.MAX_FOOD);
			// Before that tutorial step, food drains only above 25 percent: with MAX_FOOD 100 and
			// food 26 it goes 25.67, 25.34, 25.01, 24.68 and then stops.
			if (ratio > 0.25)
				MyPlayer.instance.AddFood(FoodPerSec * WAIT_TIME);
		}
		else
		{
			MyPlayer.instance.AddFood(FoodPerSec * WAIT_TIME);
		}

		// Oxygen is only drained here; nothing in this method refills it out of water.
		if (UserControlPerson.instance.m_Character.inWater)
		{
			if (MyPlayer.instance.stats.GetStatValue(StatEnum.OXYGEN) <= 0)
			{
				SceneController.instance.UnderwaterPanel.DoPulseBack();
				MyPlayer.instance.AddHP(OxygenHungryPerSec * WAIT_TIME, true);
			}
			else
			{
				MyPlayer.instance.AddOxygen(OxygenPerSec * WAIT_TIME);
			}
		}
	}
}
