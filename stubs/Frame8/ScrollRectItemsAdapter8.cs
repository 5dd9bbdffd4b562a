// Stand-in for frame8's scroll adapter (ScrollRectItemsAdapter8, BaseParams, BaseItemViewsHolder):
// keeps one views holder per item, each filled through the game's InitOrUpdateItemViewHolder
// (which creates its root from the item prefab), laid out in the scroll rect's content along the
// scroll axis with the game's item sizes. ScrollTo / SmoothScrollTo move nothing (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.Logic.Misc.Other.Extensions { internal static class NamespaceMarker { } }

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
    [Serializable]
    public class BaseParams
    {
        public ScrollRect scrollRect;
    }

    public class BaseItemViewsHolder
    {
        public RectTransform root;
        public int itemIndex;
        public virtual void CollectViews() { }
    }

    public abstract class ScrollRectItemsAdapter8<TParams, TItemViewsHolder> : IDisposable
        where TParams : BaseParams
        where TItemViewsHolder : BaseItemViewsHolder, new()
    {
        protected TParams _Params;
        private readonly List<TItemViewsHolder> holders = new List<TItemViewsHolder>();

        public virtual void Init(TParams parameters) { _Params = parameters; }

        /// <summary>One holder per item: existing ones are refilled, new ones created, extra ones destroyed.</summary>
        public virtual void ChangeItemCountTo(int itemsCount)
        {
            for (int i = 0; i < itemsCount; i++)
            {
                if (i == holders.Count) holders.Add(new TItemViewsHolder());
                holders[i].itemIndex = i;
                InitOrUpdateItemViewHolder(holders[i]);
            }
            for (int i = holders.Count - 1; i >= itemsCount; i--)
            {
                if (holders[i].root != null) UnityEngine.Object.Destroy(holders[i].root.gameObject);
                holders.RemoveAt(i);
            }
            NotifyScrollViewSizeChanged();
        }

        /// <summary>Lays the items out one after another in the content (down, or right for a horizontal list).</summary>
        public void NotifyScrollViewSizeChanged()
        {
            var content = _Params?.scrollRect != null ? _Params.scrollRect.content : null;
            bool horizontal = _Params?.scrollRect != null && _Params.scrollRect.horizontal;
            float offset = 0;
            foreach (var h in holders)
            {
                if (h.root == null) continue;
                if (content != null && h.root.parent != content) h.root.SetParent(content, false);
                h.root.anchoredPosition = horizontal ? new Vector2(offset, 0) : new Vector2(0, -offset);
                offset += horizontal ? GetItemWidth(h.itemIndex) : GetItemHeight(h.itemIndex);
            }
        }

        public void ScrollTo(int itemIndex) { }

        public void SmoothScrollTo(int itemIndex, float duration = .75f) => ScrollTo(itemIndex);

        public virtual void Dispose() { holders.Clear(); }

        protected static T Instantiate<T>(T original) where T : UnityEngine.Object => UnityEngine.Object.Instantiate(original);

        protected abstract float GetItemHeight(int index);
        protected abstract float GetItemWidth(int index);
        protected abstract void InitOrUpdateItemViewHolder(TItemViewsHolder newOrRecycled);
    }
}
