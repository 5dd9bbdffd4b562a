/*
 * Shows a quest's conditions in a recycling scroll list built on ScrollRectItemsAdapter8, with one
 * ConditionModel per row and a ConditionBox on each row's root. Awake creates the adapter and
 * links it back to this component. Start waits three frames, initializes the adapter with
 * adapterParams and asks QuestPanel to fill the list through UpdateConditionScroll. UpdateQuests
 * replaces the model list and resizes the adapter, which then binds each visible row from the
 * model at its index.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using UnityEngine;
using RotaryHeart.Lib.SerializableDictionary;
using Survival;
using Survival.Interface.Game.Tutorial;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

namespace Survival.Incendent
{
    public class QuestConditionsScroll : MonoBehaviour
    {
        /// <summary>
        /// Adapter settings: the row prefab, whose rect gives every row's size, and the models that
        /// rows are bound from.
        /// </summary>
        [Serializable]
        public class MyParams : BaseParams
        {
            public RectTransform prefab;
            public List<ConditionModel> data = new List<ConditionModel>();
        }
        public class ConditionModel
        {
            public string ImagePath;
            public int Index;
            public CheckConditionVisualState CheckState;
            public string MainText;
            public string ConditionCount;
            public int Cost;
            public Currency Currency;
            public Action Action;
        }

        public MyParams adapterParams;
        QuestConditionsScroll.MyScrollRectAdapter _Adapter;
        public QuestInfoPanel QuestPanel;
        ObservableEndDragTrigger _endDragTrigger;
        ObservableDragTrigger _dragTrigger;

        public List<ConditionBox> ConditionBoxesList = new List<ConditionBox>();
        public Text countText;

        void Awake()
        {
            _endDragTrigger = GetComponent<ObservableEndDragTrigger>();
            _dragTrigger = GetComponent<ObservableDragTrigger>();
            _Adapter = new QuestConditionsScroll.MyScrollRectAdapter();
            _Adapter.Scroll = this;
        }

        void Start()
        {
            StartCoroutine(DelayedInit());
        }

        public void ScrollTo(int num, float duration)
        {
            // Converts a 1-based condition number to the adapter's 0-based index: num 1 scrolls to
            // item 0.
            _Adapter.ScrollTo(num-1);
        }
        IEnumerator DelayedInit()
        {
            // Init runs only on the fourth frame; until then ChangeItemCountTo sees no params and
            // only resizes the size table.
            yield return null;
            yield return null;
            yield return null;
            _Adapter.Init(adapterParams);
            QuestPanel.UpdateConditionScroll();
        }
        void OnDestroy() { if (_Adapter != null)_Adapter.Dispose(); }

        public void UpdateQuests(List<ConditionModel> data)
        {
            // Clears the previous list before replacing it, unless the caller passes that same
            // list back.
            if (adapterParams.data != data) adapterParams.data.Clear();
            adapterParams.data = data;
            // The adapter reads rows from adapterParams.data, so the list must be assigned before
            // the count changes.
            _Adapter.ChangeItemCountTo(data.Count);
        }

        public void test()
        {
            _Adapter.SmoothScrollTo(122345, 1f);
        }

        public void test2()
        {
            // Asks the adapter to recompute its layout after the scroll view's size has changed.
            _Adapter.NotifyScrollViewSizeChanged();
        }
        public class QuestViewsHolder : BaseItemViewsHolder
        {
            public ConditionBox ConditionPrefab;

            public override void CollectViews()
            {
                base.CollectViews();
                // Each row prefab must carry a ConditionBox on its root, because binding writes
                // every model field into it.
                ConditionPrefab = root.GetComponent<ConditionBox>();
            }
        }
        public class MyScrollRectAdapter : ScrollRectItemsAdapter8<MyParams,QuestViewsHolder>
        {
            public QuestConditionsScroll Scroll;
            /// <summary>
            /// One size per item, all equal to the prefab's width or height depending on scroll
            /// direction; the height and width getters both return this value.
            /// </summary>
            float[] sizes;

            protected override float GetItemHeight(int index)
            {
                return sizes[index];
            }

            protected override float GetItemWidth(int index)
            {
                return sizes[index];
            }


            public override void ChangeItemCountTo(int itemsCount)
            {
                // The array is reallocated only when the count changes, but every entry is
                // refilled on each call.
                if (sizes == null || sizes.Length != itemsCount)
                    sizes = new float[itemsCount];

                // Before Init the params are not set, so only the size table is prepared and the
                // base item count is left unchanged.
                if (_Params == null)
                    return;

                if (_Params.scrollRect.horizontal)
                    for (int i = 0; i < itemsCount; ++i)
                        sizes[i] = _Params.prefab.rect.width;
                else
                    for (int i = 0; i < itemsCount; ++i)
                        sizes[i] = _Params.prefab.rect.height;

                base.ChangeItemCountTo(itemsCount);
            }

            protected override void InitOrUpdateItemViewHolder(QuestViewsHolder newOrRecycled)
            {
                // A holder without a root is new: the prefab is cloned, activated and its views
                // collected. Recycled holders skip this step and are only rebound.
                if (newOrRecycled.root == null)
                {
                    newOrRecycled.root = Instantiate(_Params.prefab.gameObject).transform as RectTransform;
                    newOrRecycled.root.gameObject.SetActive(true);
                    newOrRecycled.CollectViews();
                }
                ConditionModel model = _Params.data[newOrRecycled.itemIndex];
                // Names the row after its text, wrapped in brackets, so rows can be told apart in
                // the scene hierarchy.
                newOrRecycled.root.name = "[" + model.MainText + "]";
                // Each bind gives the box a new Currency property rather than setting the value of
                // the existing one.
                newOrRecycled.ConditionPrefab.Currency = new ReactiveProperty<Currency>();
                newOrRecycled.ConditionPrefab.Currency.Value = model.Currency;
                newOrRecycled.ConditionPrefab.ImagePath.Value = model.ImagePath;
                newOrRecycled.ConditionPrefab.Index = model.Index;
                newOrRecycled.ConditionPrefab.Scroll = Scroll;
                newOrRecycled.ConditionPrefab.Action = model.Action;
                newOrRecycled.ConditionPrefab.CheckState.Value = model.CheckState;
                newOrRecycled.ConditionPrefab.ConditionCount.Value = model.ConditionCount;
                newOrRecycled.ConditionPrefab.Cost.Value = model.Cost;
                newOrRecycled.ConditionPrefab.MainText.Value = model.MainText;
            }
        }
    }
}
