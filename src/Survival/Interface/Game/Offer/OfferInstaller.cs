/*
 * Registers the serialized RewardPanel and GoToShop scene instances in the Zenject container so
 * other bindings can receive them by injection.
 */
using UnityEngine;
using Zenject;

namespace Survival.Interface.Game.Offer
{
    public class OfferInstaller : MonoInstaller<OfferInstaller>
    {
        [SerializeField]
        private RewardPanel _rewardPanel;
        [SerializeField]
        private GoToShop _goToShop;
        public override void InstallBindings()
        {
            Container.BindInstance(_rewardPanel);
            Container.BindInstance(_goToShop);
        }
    }
}
