using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// One row of the offer list: the offer's icon, a frame while selected and a "new" badge until
    /// looked at. A tap selects the offer in the panel.
    /// </summary>
    public class OfferBox : MonoBehaviour
    {
        public Image OfferImage;
        public GameObject SelectedFrame;
        public GameObject NewBadge;
        public Button SelectButton;

        public BoolReactiveProperty Selected = new BoolReactiveProperty();
        public BoolReactiveProperty Looked = new BoolReactiveProperty();
        public StringReactiveProperty ImagePath = new StringReactiveProperty();
        public string Name;
        public int Index;
        public OfferScroll Scroll;

        void Start()
        {
            // The scroll keeps the rows it has made, so the checker can mark the selected one.
            if (Scroll != null && !Scroll.OfferBoxesList.Contains(this))
                Scroll.OfferBoxesList.Add(this);

            ImagePath.Subscribe(x => { OfferImage.sprite = MyLoad.sprite("icon/" + x); });
            Selected.Subscribe(x => { SelectedFrame.SetActive(x); });
            Looked.Subscribe(x => { NewBadge.SetActive(!x); });
            SelectButton.onClick.AddListener(Click);
        }

        public void Click()
        {
            Scroll.OfferPanel.UpdateSelectedOffer(Name);
        }

        void OnDestroy()
        {
            if (Scroll != null)
                Scroll.OfferBoxesList.Remove(this);
        }
    }
}
