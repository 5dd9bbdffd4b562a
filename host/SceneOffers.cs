// The offer and shop part of the island scene: the offer panel in its own closed canvas with its
// 13 layouts, goods tiles, offer list and buttons; the option panel with its shop tab; the sale button.
using System;
using System.Linq;
using System.Reflection;
using Survival.Interface.Game.Offer;
using Survival.Interface.Game.Sales;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class SceneBuilder
{
    static partial void WireOffers()
    {
        var panel = Root<SceneOffer>().OfferPanel;
        KeepOne(panel);
        // Show opens the panel's parent, Hide closes it and the root canvas: a canvas of its own, closed at start.
        var canvas = new GameObject("OfferCanvas");
        canvas.AddComponent<Canvas>();
        canvas.SetActive(false);
        panel.transform.SetParent(canvas.transform, false);
        panel.AncillaryPanel.SetActive(false);

        // One layout per interface variant; each per-layout array gets that layout's own element.
        const int layouts = 13;
        panel.InterfaceVariants = new GameObject[layouts];
        for (int i = 0; i < layouts; i++) panel.InterfaceVariants[i] = Child(panel.transform, "Variant" + i);
        foreach (var f in typeof(PanelOfferBuy).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType.IsArray))
        {
            var et = f.FieldType.GetElementType();
            if (f.Name == nameof(PanelOfferBuy.InterfaceVariants) || f.Name.StartsWith("Offer")) continue;
            if (et == typeof(Sprite))
            {
                int n = f.Name == nameof(PanelOfferBuy.CurrencySprites) ? 3 : 6;
                f.SetValue(panel, Enumerable.Range(0, n).Select(k => Resources.Load<Sprite>("ui/" + f.Name + k)).ToArray());
                continue;
            }
            var arr = Array.CreateInstance(et, layouts);
            for (int i = 0; i < layouts; i++)
            {
                var go = Child(panel.InterfaceVariants[i].transform, f.Name);
                arr.SetValue(et == typeof(GameObject) ? go : (object)go.AddComponent(et), i);
            }
            f.SetValue(panel, arr);
        }
        panel.BtnNext.onClick.AddListener(panel.BtnNextClick);
        panel.BtnPrev.onClick.AddListener(panel.BtnPrevClick);
        foreach (var b in panel.BuyButtons.Concat(panel.WatchButton)) b.onClick.AddListener(panel.BtnBuy);
        var sales = Root<SalesChecker>();
        sales.SalesButton.onClick.AddListener(sales.SalesGroopChoose);
        panel.OfferGoodBoxes = GoodBoxes(panel.transform, "Good");
        panel.OfferCardBoxes = GoodBoxes(panel.InterfaceVariants[10].transform, "Card");

        // The offer list: drag triggers on the scroll, and a row prefab carrying an OfferBox.
        var scroll = panel.OffersScroll;
        scroll.gameObject.AddComponent<ObservableDragTrigger>();
        scroll.gameObject.AddComponent<ObservableEndDragTrigger>();
        var row = Engine.MakePrefab(new GameObject("OfferRow"));
        var box = row.AddComponent<OfferBox>();
        box.OfferImage = Child(row.transform, "Icon").AddComponent<Image>();
        box.SelectedFrame = Child(row.transform, "Frame");
        box.NewBadge = Child(row.transform, "New");
        box.SelectButton = Child(row.transform, "Button").AddComponent<Button>();
        scroll.adapterParams.prefab = row.AddComponent<RectTransform>();
        scroll.adapterParams.scrollRect = scroll.gameObject.AddComponent<ScrollRect>();
        scroll.adapterParams.scrollRect.horizontal = false;

        // The option panel (closed at start) with its shop tab holding the shop panel.
        var option = Root<SceneOption>();
        var group = Child(option.panelOption.transform, "ShopTab");
        option.panelOption.Groups = new[] { group };
        option.panelShop.transform.SetParent(group.transform, false);
        option.panelShop.TypeGroups = Enum.GetNames(typeof(ShopItemType)).Select(n => Child(option.panelShop.transform, n)).ToArray();
        option.panelOption.gameObject.SetActive(false);
    }

    private static OfferGoodBox[] GoodBoxes(Transform owner, string name)
    {
        return Enumerable.Range(0, 6).Select(k =>
        {
            var b = Child(owner, name + k).AddComponent<OfferGoodBox>();
            Wire(b, b.transform, 2);
            return b;
        }).ToArray();
    }

    /// <summary>Every scene field of type T points at the one kept object; the copies the generic wiring made go.</summary>
    private static void KeepOne<T>(T keep) where T : Component
    {
        foreach (var c in roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).Distinct().ToList())
        {
            if (!c) continue;
            foreach (var f in c.GetType().GetFields(Inst).Where(f => f.FieldType == typeof(T)))
            {
                var v = (T)f.GetValue(c);
                if (v == keep) continue;
                if (v && v.transform.parent != null) Object.DestroyImmediate(v.gameObject);
                f.SetValue(c, keep);
            }
        }
    }
}
