using UnityEngine;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// The offer part of the game scene: the offer panel, and the item info popup of the reward tiles.
    /// </summary>
    public class SceneOffer : MonoBehaviour
    {
        public static SceneOffer Instance;

        public PanelOfferBuy OfferPanel;
        public PanelRewardItemInfo RewardItemInfo;

        void Awake()
        {
            Instance = this;
        }
    }
}
