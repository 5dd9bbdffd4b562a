/*
 * Shows the quest list as a recycled scroll view built on ScrollRectItemsAdapter8. Awake creates
 * the adapter, and a short unscaled timer after Start initializes it with adapterParams and asks
 * QuestPanel to refill the list. UpdateQuests swaps in a new list of QuestModel and resizes the
 * item count. The adapter then creates or reuses QuestBox views and copies each model into them.
 * Begin and end drag events toggle IncendentChecker.InDrag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Survival.Incendent;
using Survival.Quest;
using UniRx;
using UniRx.Triggers;

namespace Survival.Incendent
{
    public class QuestMainScroll :
        MonoBehaviour
    {
        #region Params

        // These fields are exposed and are to be set through the inspector
        
        #region SimpleScroll

        public Text countText;
        public MyParams adapterParams;

        #endregion

        #endregion

        #region non-exposed params

        MyScrollRectAdapter
            _Adapter; // our adapter, that needs to be initialized once with needed params, then it'll take care of the scroll updates when needed

        public PanelQuest QuestPanel;

        // we're using component caching to minimize Unity's slow api access
        ObservableEndDragTrigger _endDragTrigger;
        private ObservableDragTrigger _dragTrigger;
        
        public List<QuestBox> QuestBoxesList = new List<QuestBox>();


        #endregion

        #region MonoBehaviour Callbacks

        // Here, we initialize our scroll view
        void Awake()
        {
            _endDragTrigger = GetComponent<ObservableEndDragTrigger>();
            _dragTrigger = GetComponent<ObservableDragTrigger>();

            _Adapter = new MyScrollRectAdapter();
            _Adapter.Scroll = this;
        }

        private void Start()
        {
            // FromTicks(3) is 0.3 microseconds, so initialization and the first refill run on the
            // first scheduler tick after Start rather than inside it.
            Observable.Timer(TimeSpan.FromTicks(3), Scheduler.MainThreadIgnoreTimeScale).Subscribe(x =>
            {
                DelayedInit();
            });

            this.GetComponent<ObservableBeginDragTrigger>().OnBeginDragAsObservable().Subscribe(x =>
            {
                // InDrag stays true from the first drag event until the drag ends.
                QuestPanel.IncendentChecker.InDrag = true;    
            });
            
            this.GetComponent<ObservableEndDragTrigger>().OnEndDragAsObservable().Subscribe(x =>
            {
                QuestPanel.IncendentChecker.InDrag = false;    
            });
        }

        /// <summary>
        /// num is counted from 1, so ScrollTo(1, ...) goes to item 0.
        /// </summary>
        public void ScrollTo(int num, float duration, System.Action onComplete = null)
        {
           _Adapter.ScrollTo(num-1);
        }
        

        #endregion

        void OnDestroy()
        {
            if (_Adapter != null)
                _Adapter.Dispose();
        }

        private void DelayedInit()
        {
            _Adapter.Init(adapterParams);

            QuestPanel.UpdateQuestScroll();
        }

        /// <summary>
        /// The list passed in is stored by reference and its Count becomes the new item count, so
        /// each view reads its model from it by item index.
        /// </summary>
        public void UpdateQuests(List<QuestModel> data)
        {
            // We have to make sure It all gets initialized and set up.
            adapterParams.data.Clear();
            adapterParams.data = data;
            _Adapter.ChangeItemCountTo(data.Count);
        }

        /// <summary>
        /// One row of the list. RewardImages must not be null, since each view update reads its
        /// Count.
        /// </summary>
        public class QuestModel
        {
            public string Name;
            public string ImagePath;
            public string Caption;
            public int Index;
            public List<string> RewardImages;
            public float Progress;
            public Incendent Incendent;
            public QuestIndicatorState IndicatorState;
        }

        
        public void test()
        {
            _Adapter.SmoothScrollTo(122345, 1f);
        }

        public void test2()
        {
            _Adapter.NotifyScrollViewSizeChanged();
        }


        #region MyParams

        [Serializable]
        public class MyParams : BaseParams
        {
            public RectTransform prefab;

            public List<QuestModel> data = new List<QuestModel>();
        }

        #endregion

        #region MyScrollRectAdapter

        /// <summary>
        /// CollectViews caches the QuestBox on the holder's root so updates need not look it up
        /// each time.
        /// </summary>
        public class QuestViewsHolder : BaseItemViewsHolder
        {
            public QuestBox QuestPrefab;
            
            public override void CollectViews()
            {
                base.CollectViews();

                QuestPrefab = root.GetComponent<QuestBox>();
            }
        }


        // Adapter that manages LayoutElements scroll views
        public class MyScrollRectAdapter :
            ScrollRectItemsAdapter8<MyParams, QuestViewsHolder>
        {
            public QuestMainScroll Scroll;

            /// <summary>
            /// Holds one extent per item, set in ChangeItemCountTo; both size overrides below read
            /// it.
            /// </summary>
            float[] sizes; // width for horizontal scroll view, height for vertical one

            /// <inheritdoc />
            public MyScrollRectAdapter()
            {
            }

            protected override float GetItemHeight(int index) => sizes[index];

            protected override float GetItemWidth(int index) => sizes[index];

            /// <summary>
            /// The array is reallocated only when the count changes. Every item gets the prefab's
            /// width when scrolling horizontally and its height otherwise, so 10 quests with a 120
            /// high prefab in a vertical list give ten entries of 120. When _Params is still null
            /// it returns after sizing, without calling the base.
            /// </summary>
            public override void ChangeItemCountTo(int itemsCount)
            {
                if (sizes == null || sizes.Length != itemsCount)
                    sizes = new float[itemsCount];
                if (_Params == null)
                    return;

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

                // Now calling the base implementation, which will take care of creating/removing items etc.
                base.ChangeItemCountTo(itemsCount);
            }

            protected override void InitOrUpdateItemViewHolder(QuestViewsHolder newOrRecycled)
            {
                // A holder without a root is new and gets a fresh prefab copy. A recycled holder
                // keeps its root and only gets new values below.
                if (newOrRecycled.root == null) // it's a new one. So we need to instantiate the UI prefab and assign references and listeners
                {
                    {
                        // Instantiate an UI wrapper from _Params.prefab
                        newOrRecycled.root = GameObject.Instantiate(_Params.prefab.gameObject).transform as RectTransform;
                        newOrRecycled.root.gameObject.SetActive(true);
                        newOrRecycled.CollectViews();
                    }
                }

                var model = _Params.data[newOrRecycled.itemIndex];

                newOrRecycled.root.name = "[" + model.Name + "]";
                newOrRecycled.QuestPrefab.ImagePath.Value = model.ImagePath;
                newOrRecycled.QuestPrefab.Name.Value = model.Caption;
                newOrRecycled.QuestPrefab.Index = model.Index;
                newOrRecycled.QuestPrefab.Scroll = Scroll;
                newOrRecycled.QuestPrefab.Progress.Value = model.Progress;
                newOrRecycled.QuestPrefab.Incendent = model.Incendent;

                // SetValueAndForceNotify fires subscribers even when a recycled view already held
                // the same state.
                if (newOrRecycled.QuestPrefab.IndicatorState == null)
                    newOrRecycled.QuestPrefab.IndicatorState = new ReactiveProperty<QuestIndicatorState>();
                
                newOrRecycled.QuestPrefab.IndicatorState.SetValueAndForceNotify(model.IndicatorState);

                // Slots beyond the model's rewards are cleared; with four slots and two rewards,
                // slots 2 and 3 get an empty path.
                for (int i = 0; i < newOrRecycled.QuestPrefab.RewardImagePaths.Length; i++)
                {
                    if (i < model.RewardImages.Count)
                        newOrRecycled.QuestPrefab.RewardImagePaths[i].Value = model.RewardImages[i];
                    else
                        newOrRecycled.QuestPrefab.RewardImagePaths[i].Value = string.Empty;
                }
            }
        }

        #endregion
    }
}
