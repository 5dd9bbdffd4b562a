using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// A reward tile that shows an icon and an "x"-prefixed amount.
    /// </summary>
    public class OfferRewardBox : MonoBehaviour
    {
        /// <summary>
        /// Картинка с товаром
        /// </summary>
        public Image GoodImage;

        /// <summary>
        /// Количество предложенного товара
        /// </summary>
        public Text GoodAmount;

        /// <summary>
        /// Путь к реквизиту пути
        /// </summary>
        public StringReactiveProperty ImagePath = new StringReactiveProperty();
        /// <summary>
        /// Колиество реквизита
        /// </summary>
        public IntReactiveProperty Amount = new IntReactiveProperty();

        void Start()
        {
            Amount.SubscribeToText(GoodAmount, x => "x" + x);

            ImagePath.Subscribe(x =>
            {
                // The path is built from the ImagePath property itself and not from the pushed
                // value x.
                GoodImage.sprite = MyLoad.sprite("icon/" + ImagePath);
            });

        }
    }
}
