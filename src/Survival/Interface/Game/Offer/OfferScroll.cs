/*
 * Drives a recycling offer list built on ScrollRectItemsAdapter8. UpdateOffers replaces the model
 * list and resizes the adapter, and InitOrUpdateItemViewHolder copies each OfferModel into the
 * OfferBox of the row at that index. Awake creates the adapter, and Start waits three frames
 * before calling Init and then asking PanelOfferBuy to refresh. Drag events switch the panel's
 * next and previous button flashing. Positions in adapterParams.data are the item indices used
 * throughout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Offer
{
    public class OfferScroll : MonoBehaviour
    {
        /// <summary>
        /// Plain data for one row. Every field is copied onto the row's OfferBox each time the row
        /// is bound.
        /// </summary>
        public class OfferModel
        {
            public string ImagePath;
            public bool Looked;
            public string Name;
            public bool Selected;
            public int Index;
        }


        /// <summary>
        /// prefab is both the row template and the source of every item's size. data is read by
        /// item index.
        /// </summary>
        [System.Serializable]
        public class MyParams : BaseParams
        {
            public RectTransform prefab;
            public List<OfferScroll.OfferModel> data = new List<OfferScroll.OfferModel>();
        }

        public List<OfferBox> OfferBoxesList = new List<OfferBox>();

        public MyParams adapterParams;
        public Text countText;
        /// <summary>
        /// Created in Awake, so UpdateOffers and ScrollTo must not run before Awake.
        /// </summary>
        private MyScrollRectAdapter _Adapter;
        public PanelOfferBuy OfferPanel;

        UniRx.Triggers.ObservableEndDragTrigger _endDragTrigger;
        UniRx.Triggers.ObservableDragTrigger _dragTrigger;




        /// <summary>
        /// Links a pooled row root to its OfferBox component.
        /// </summary>
        public class OfferViewsHolder : BaseItemViewsHolder
        {
            public OfferBox OfferPrefab;

            public override void CollectViews()
            {
                base.CollectViews();

                OfferPrefab = root.GetComponent<OfferBox>();
            }
        }

        public class MyScrollRectAdapter : ScrollRectItemsAdapter8<MyParams, OfferViewsHolder>
        {
            public OfferScroll Scroll;

            /// <summary>
            /// One entry per item, all equal to the prefab's width or height. Both size getters
            /// read it.
            /// </summary>
            private float[] sizes;

            protected override float GetItemHeight(int index)
            {
                return sizes[index];
            }

            protected override float GetItemWidth(int index)
            {
                return sizes[index];
            }

            /// <summary>
            /// Returns without change while _Params is null. The array is reallocated only when the
            /// count differs but is refilled every time. For example, a horizontal scroll with a
            /// 200-wide prefab and 3 items gives {200, 200, 200}. Sizes are set before the base
            /// call so each new index has a size.
            /// </summary>
            public override void ChangeItemCountTo(int itemsCount)
            {
                if (_Params == null)
                    return;

                if (sizes == null || sizes.Length != itemsCount)
                    sizes = new float[itemsCount];

                if (_Params.scrollRect.horizontal)
                {
                    for (int i = 0; i < itemsCount; i++)
                        sizes[i] = _Params.prefab.rect.width;
                }
                else
                {
                    for (int i = 0; i < itemsCount; i++)
                        sizes[i] = _Params.prefab.rect.height;
                }

                base.ChangeItemCountTo(itemsCount);
            }

            protected override void InitOrUpdateItemViewHolder(OfferViewsHolder newOrRecycled)
            {
                // A new holder has no root. The prefab is cloned, activated and its views
                // collected once, and recycled holders skip this.
                if (newOrRecycled.root == null)
                {
                    newOrRecycled.root = Object.Instantiate(_Params.prefab.gameObject).transform as RectTransform;
                    newOrRecycled.root.gameObject.SetActive(true);
                    newOrRecycled.CollectViews();
                }

                // Every OfferBox field is overwritten from the model, so a recycled row keeps
                // nothing from its previous item.
                var data = _Params.data[newOrRecycled.itemIndex];
                // The root is named after its index, for example "[3]".
                newOrRecycled.root.name = "[" + newOrRecycled.itemIndex + "]";


                newOrRecycled.OfferPrefab.ImagePath.Value = data.ImagePath;
                newOrRecycled.OfferPrefab.Looked.Value = data.Looked;
                newOrRecycled.OfferPrefab.Name = data.Name;
                newOrRecycled.OfferPrefab.Index = data.Index;
                newOrRecycled.OfferPrefab.Scroll = Scroll;

                newOrRecycled.OfferPrefab.Selected.Value = data.Selected;

            }
        }


        /// <summary>
        /// Both triggers must sit on this same GameObject, or Start fails when it subscribes to
        /// them.
        /// </summary>
        void Awake()
        {
            _endDragTrigger = GetComponent<UniRx.Triggers.ObservableEndDragTrigger>();
            _dragTrigger = GetComponent<UniRx.Triggers.ObservableDragTrigger>();
            _Adapter = new MyScrollRectAdapter();
            _Adapter.Scroll = this;
        }

        void Start()
        {
            StartCoroutine(DelayedInit());
            _endDragTrigger.OnEndDragAsObservable().SampleFrame(1).Subscribe(x =>
            {
            });

            // Samples drag events every fifth frame. When not dragging, both buttons stop. A
            // positive y delta flashes next and stops previous, and any other delta, zero
            // included, flashes previous.
            _dragTrigger.OnDragAsObservable().SampleFrame(5).Subscribe(x =>
            {
                if (!x.dragging)
                {
                    OfferPanel.ScrollNextButtonStopFlash();
                    OfferPanel.ScrollPrevButtonStopFlash();
                    return;
                }

                if (x.delta.y > 0)
                {
                    OfferPanel.ScrollNextButtonFlashing();
                    OfferPanel.ScrollPrevButtonStopFlash();
                }
                else
                {
                    OfferPanel.ScrollPrevButtonFlashing();
                    OfferPanel.ScrollNextButtonStopFlash();
                }



            });
        }

        /// <summary>
        /// position counts from one, so position 1 scrolls to item 0; duration is not used.
        /// </summary>
        public void ScrollTo(int position, float duration)
        {
            _Adapter.ScrollTo(position - 1);
        }

        void OnDestroy()
        {
            if (_Adapter != null)
                _Adapter.Dispose();
        }

        IEnumerator DelayedInit()
        {
            // Init runs only after three frames have passed. The panel is asked to refresh only
            // after Init has run.
            yield return null;
            yield return null;
            yield return null;
            _Adapter.Init(adapterParams);
            OfferPanel.UpdateOfferScroll();
        }

        public void UpdateOffers(List<OfferModel> data)
        {
            // Clearing before the swap also empties the old list for anyone else holding it. After
            // the swap the adapter shares the caller's list object. If Init has not run yet,
            // _Params is null and the resize returns without effect.
            adapterParams.data.Clear();
            adapterParams.data = data;
            _Adapter.ChangeItemCountTo(data.Count);
            
        }

        public void test()
        {
            _Adapter.SmoothScrollTo(122345);
        }

        public void test2()
        {
            _Adapter.NotifyScrollViewSizeChanged();
        }

    }
}
