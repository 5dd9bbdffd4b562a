// Stand-in for UniRx.Triggers: components that turn the UI events raised on them (pointer click,
// begin drag, drag, end drag) into observables; they complete on destroy.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>The one stream of pointer events each trigger below keeps.</summary>
    public abstract class ObservablePointerTriggerBase : MonoBehaviour
    {
        private Subject<PointerEventData> subject;
        protected void Raise(PointerEventData eventData) => subject?.OnNext(eventData);
        protected IObservable<PointerEventData> Stream() => subject ?? (subject = new Subject<PointerEventData>());
        private void OnDestroy() => subject?.OnCompleted();
    }

    public class ObservablePointerClickTrigger : ObservablePointerTriggerBase, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData) => Raise(eventData);
        public IObservable<PointerEventData> OnPointerClickAsObservable() => Stream();
    }

    public class ObservableBeginDragTrigger : ObservablePointerTriggerBase, IBeginDragHandler
    {
        public void OnBeginDrag(PointerEventData eventData) => Raise(eventData);
        public IObservable<PointerEventData> OnBeginDragAsObservable() => Stream();
    }

    public class ObservableDragTrigger : ObservablePointerTriggerBase, IDragHandler
    {
        public void OnDrag(PointerEventData eventData) => Raise(eventData);
        public IObservable<PointerEventData> OnDragAsObservable() => Stream();
    }

    public class ObservableEndDragTrigger : ObservablePointerTriggerBase, IEndDragHandler
    {
        public void OnEndDrag(PointerEventData eventData) => Raise(eventData);
        public IObservable<PointerEventData> OnEndDragAsObservable() => Stream();
    }
}
