// Stand-in for UniRx.Triggers: components that turn the UI event interfaces the engine raises on
// them (pointer click, begin drag, drag, end drag) into observables; they complete on destroy.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerClickTrigger : MonoBehaviour, IPointerClickHandler
    {
        private Subject<PointerEventData> onPointerClick;
        public void OnPointerClick(PointerEventData eventData) => onPointerClick?.OnNext(eventData);
        public IObservable<PointerEventData> OnPointerClickAsObservable() => onPointerClick ?? (onPointerClick = new Subject<PointerEventData>());
        private void OnDestroy() => onPointerClick?.OnCompleted();
    }

    public class ObservableBeginDragTrigger : MonoBehaviour, IBeginDragHandler
    {
        private Subject<PointerEventData> onBeginDrag;
        public void OnBeginDrag(PointerEventData eventData) => onBeginDrag?.OnNext(eventData);
        public IObservable<PointerEventData> OnBeginDragAsObservable() => onBeginDrag ?? (onBeginDrag = new Subject<PointerEventData>());
        private void OnDestroy() => onBeginDrag?.OnCompleted();
    }

    public class ObservableDragTrigger : MonoBehaviour, IDragHandler
    {
        private Subject<PointerEventData> onDrag;
        public void OnDrag(PointerEventData eventData) => onDrag?.OnNext(eventData);
        public IObservable<PointerEventData> OnDragAsObservable() => onDrag ?? (onDrag = new Subject<PointerEventData>());
        private void OnDestroy() => onDrag?.OnCompleted();
    }

    public class ObservableEndDragTrigger : MonoBehaviour, IEndDragHandler
    {
        private Subject<PointerEventData> onEndDrag;
        public void OnEndDrag(PointerEventData eventData) => onEndDrag?.OnNext(eventData);
        public IObservable<PointerEventData> OnEndDragAsObservable() => onEndDrag ?? (onEndDrag = new Subject<PointerEventData>());
        private void OnDestroy() => onEndDrag?.OnCompleted();
    }
}
