using UnityEngine;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// The offer part of the game scene: the offer button opens the offer panel, and the reward
    /// tiles open the item info popup.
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

        /// <summary>
        /// The offer button (OfferChecker.OfferButtonObject); it is shown only while there are offers.
        /// </summary>
        public void BtnOfferClick()
        {
            OfferPanel.Show();
        }
    }
}
