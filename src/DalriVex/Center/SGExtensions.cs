using System.Linq;
using Prime31;

namespace DalriVex.Center
{
    public static class SGExtensions
    {
        /// <summary>
        /// Drops the last dot-separated segment of the product id, e.g. "com.game.coins100" gives
        /// "com.game"; an id without dots gives "".
        /// </summary>
        public static string GetGroup(this IAPProduct product)
        {
            string[] parts = product.productId.Split('.');

            return string.Join(".", parts.Take(parts.Length - 1).ToArray());
        }
    }
}
