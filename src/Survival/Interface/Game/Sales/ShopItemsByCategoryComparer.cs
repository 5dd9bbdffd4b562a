/*
 * Compares CategorySaleParams by SaleCategory alone. Sets, dictionaries or Distinct calls using it
 * therefore keep one entry per category.
 */
using System.Collections.Generic;

namespace Survival.Interface.Game.Sales
{
    public class ShopItemsByCategoryComparer : IEqualityComparer<CategorySaleParams>
    {
        public bool Equals(CategorySaleParams x, CategorySaleParams y)
        {
            // A null x or y throws here, because SaleCategory is read directly.
            return x.SaleCategory == y.SaleCategory;
        }

        public int GetHashCode(CategorySaleParams saleParams)
        {
            // A null entry hashes to 0 instead of throwing.
            if (ReferenceEquals(saleParams, null))
                return 0;

            return saleParams.SaleCategory.GetHashCode();
        }
    }
}
