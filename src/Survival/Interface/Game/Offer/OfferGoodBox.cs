/*
 * Shows one good of an offer. SetBox takes the action at index i, decides whether the amount badge
 * is shown, and writes an icon key and an amount into reactive properties. Start subscribes those
 * properties to the text, image and badge once; a UniRx ReactiveProperty sends its current value
 * on subscribe, so values set before Start still reach the UI. Any child button opens the shared
 * reward info panel with the last values SetBox wrote.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Offer
{
    public class OfferGoodBox : MonoBehaviour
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
        /// Ссылка на объект с количеством товара
        /// </summary>
        public GameObject GoodAmountTableGameObject;

        /// <summary>
        /// Путь к реквизиту пути
        /// </summary>
        public StringReactiveProperty ImagePath = new StringReactiveProperty();
        /// <summary>
        /// Колиество реквизита
        /// </summary>
        public IntReactiveProperty Amount = new IntReactiveProperty();

        /// <summary>
        /// False when the good is one of the offer's simple rewards, which hides the amount table.
        /// </summary>
        public BoolReactiveProperty AmountBoxVisible = new BoolReactiveProperty();

        public OfferGoodBox() {
        }

        /// <summary>
        /// True when any element of actArr has the same name as shopAct. Matching is by name only,
        /// not by reference.
        /// </summary>
        private bool CheckSimpleReward<T>(T[] actArr, T shopAct) where T: ShopTemplateAction
		{
            var matches = actArr.AsEnumerable().Where(q => q.name == shopAct.name);
            return matches.Any();
		}   

        /// <summary>
        /// i must be a valid index into offerGoods. The object is activated first, even when the
        /// good has none of the three known types.
        /// </summary>
        public void SetBox(Offer selectedOffer, List<ShopTemplateAction> offerGoods, int i)
        {
            gameObject.SetActive(true);

            ShopTemplateActionsItems itemsSimpleRewards;
            ShopTemplateActionsMoney moneySimpleRewards;
            ShopTemplateActionsPet petSimpleRewards;

            // Checks run pet, then money, then items. A good that casts to a type but is not in
            // that type's simple reward list falls through to the next check. For example, a money
            // action whose name is in SimpleRewards.Money hides the badge, and one that is not
            // shows it.
            if (CastHelper.Cast(offerGoods[i], out petSimpleRewards) && CheckSimpleReward(selectedOffer.SimpleRewards.Pet, petSimpleRewards))
                AmountBoxVisible.Value = false;
            else if (CastHelper.Cast(offerGoods[i], out moneySimpleRewards) && CheckSimpleReward(selectedOffer.SimpleRewards.Money, moneySimpleRewards))
                AmountBoxVisible.Value = false;
            else if (CastHelper.Cast(offerGoods[i], out itemsSimpleRewards) && CheckSimpleReward(selectedOffer.SimpleRewards.Items, itemsSimpleRewards))
                AmountBoxVisible.Value = false;
            else
                AmountBoxVisible.Value = true;
       
            // Money uses its currency value as the icon key, while items and pets use their name.
            // If no cast succeeds, ImagePath keeps its previous value.
            ShopTemplateActionsMoney itemMoney;
            if (CastHelper.Cast(offerGoods[i], out itemMoney))
                ImagePath.Value = itemMoney.currency.ToString();
            else
            {
                ShopTemplateActionsItems itemItems;
                if (CastHelper.Cast(offerGoods[i], out itemItems))
                    ImagePath.Value = itemItems.name;
                else
                {
                    ShopTemplateActionsPet itemPet;
                    if (CastHelper.Cast(offerGoods[i], out itemPet))
                        ImagePath.Value = itemPet.name;
                }
            }

            // Pets always count as one, and items and money take their amount field. Any other
            // action type leaves Amount unchanged.
            if (offerGoods[i] is ShopTemplateActionsPet)
            {
                Amount.Value = 1;
                return;
            }

            if (offerGoods[i] is ShopTemplateActionsItems)
            {
                var good = (ShopTemplateActionsItems)offerGoods[i];
                Amount.Value = good.amount;
                return;
            }
            if (offerGoods[i] is ShopTemplateActionsMoney)
            {
                var good = (ShopTemplateActionsMoney)offerGoods[i];
                Amount.Value = good.amount;
                return;
            }



        }

        void Start()
        {
            // The amount is shown with an "x" prefix, so 5 becomes "x5".
            Amount
               .SubscribeToText(GoodAmount, x => "x" + x);

            ImagePath.Subscribe(x =>
            {

                // Each new key loads a sprite through MyLoad.sprite under the "icon/" prefix.
                GoodImage.sprite = MyLoad.sprite("icon/" + x);

            });
            AmountBoxVisible.Subscribe(x =>
            {

                GoodAmountTableGameObject.SetActive(x);

            });
            // GetComponentsInChildren also returns a Button on this object itself, so every button
            // found opens the same info view.
            Button[] btns = GetComponentsInChildren<Button>();
            foreach(Button btn in btns)
            {
                btn.onClick.AddListener(() => { ClickInfo(); });
            }
        }

        public void ClickInfo()
        {;
            // Reads the current property values, so the panel shows what the last SetBox call
            // wrote.
            SceneOffer.Instance.RewardItemInfo.Show(ImagePath.Value, Amount.Value);

        }
    }
}
