/*
 * Declares the XML shapes of sales. Sale holds the timing and weight common to all of them. The
 * four sealed subclasses add either per-good entries (a bonus amount or a new cost per shop name)
 * or per-category entries (a cost or quantity coefficient). XmlInclude lets a Sale-typed array
 * such as SalesCollection.AutoSales hold the subclasses, told apart by xsi:type using their
 * XmlType names.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Survival.Save;
using UnityEngine;

namespace Survival.Interface.Game.Sales
{
	[XmlType("action")]
	[XmlInclude(typeof(CategoryBonusSale))]
	[XmlInclude(typeof(GroupBonusGoodSale))]
	[XmlInclude(typeof(CategoryDiscountSale))]
	[XmlInclude(typeof(GroupDiscountGoodSale))]
	public class Sale
	{
		[XmlAttribute("start_time")]
		public DateTime StartTime;

		[XmlAttribute("duration")]
		public float Duration;

		[XmlAttribute("name")]
		public string Name;

		[XmlAttribute("weight")]
		public float Weight;

		[XmlAttribute("active_now")]
		public bool ActiveNow;
	}

	[XmlType("group_bonus")]
	public sealed class GroupBonusGoodSale : Sale
	{
		/// <summary>
		/// Entries sit inside a &lt;list&gt; element, each written as &lt;bonus&gt;; the discount
		/// group below uses &lt;discount&gt;.
		/// </summary>
		[XmlArray("list"), XmlArrayItem("bonus")]
		public SoleBonusGoodSale[] SaleGoods;
	}

	[XmlType("group_discount")]
	public sealed class GroupDiscountGoodSale : Sale
	{
		[XmlArray("list"), XmlArrayItem("discount")]
		public SoleDiscountGoodSale[] SaleGoods;
	}

	[XmlType("category_discount")]
    public sealed class CategoryDiscountSale : Sale
	{
		/// <summary>
		/// With no XmlArrayItem, each entry's element name comes from the item type's XmlType,
		/// which is discount here and bonus in CategoryBonusSale.
		/// </summary>
		[XmlArray("list")]
        public CategoryDiscountSaleParams[] CategoriesSale;
	}

	[XmlType("category_bonus")]
    public sealed class CategoryBonusSale : Sale
	{
		[XmlArray("list")]
        public CategoryBonusSaleParams[] CategoriesSale;
	}

    public class CategorySaleParams
    {
		[XmlAttribute("category")]
        public ShopCategory SaleCategory;
    }

	[XmlType("discount")]
    public sealed class CategoryDiscountSaleParams : CategorySaleParams
    {
		[XmlAttribute("cost")]
		public float SaleCostCoef;
     }	

	[XmlType("bonus")]
    public sealed class CategoryBonusSaleParams : CategorySaleParams
	{
		[XmlAttribute("quantity")]
        public float SaleQuantityCoef;
	}

    public class SoleGoodSale
	{
		[XmlAttribute("shop_name")]
		public string ShopName;
    }

	[XmlType("sole_bonus")]
    public sealed class SoleBonusGoodSale : SoleGoodSale
	{
		[XmlAttribute("amount")]
		public int AddItemsAmount;
    }

	[XmlType("sole_discount")]
    public sealed class SoleDiscountGoodSale : SoleGoodSale
	{
		[XmlAttribute("new_cost")]
		public float ShopNewCost;
    }

	[XmlType("actions_collections")]
	public class SalesCollection
	{
		[XmlAttribute("Down_time_max")]
		public float DownTimeMax;

		[XmlAttribute("Down_time_min")]
		public float DownTimeMin;

		[XmlArray("auto_collections")]
		public Sale[] AutoSales;

        public static SalesCollection LoadFromTextAsset(string path)
        {
            TextAsset textAsset = Resources.Load<TextAsset>(path);
            // The root element matched here is Actions_Collections with those capitals; the
            // XmlType name on the class does not set the root.
            XmlSerializer serializer = new XmlSerializer(typeof(SalesCollection), new XmlRootAttribute("Actions_Collections"));
            return serializer.Deserialize(new StringReader(textAsset.text)) as SalesCollection;
        }
    }
}
