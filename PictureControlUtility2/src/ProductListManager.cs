using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace PictureControlUtility2
{
    /// <summary>
    /// The camera products: every product the program knows (the IDE_PCU_P_nnnnn entries of
    /// pl.nlf) and the user's own list, kept in the registry. A product is written as
    /// "name|type|version", version being the picture-control version (1 or 2).
    /// </summary>
    internal class ProductListManager
    {
        private const string registryPath = @"Software\Bellerio\Picture Control Utility 2\ProductList";
        private const string registryValue = "UserProducts";

        public List<ProductInfo> GetAllProductList()
        {
            // GetLang reads pl.nlf, which fills the list, on its first call.
            App.GetLang();
            return App.GetProductListString().Select(ParseProduct).Where(p => p != null).ToList();
        }

        public List<ProductInfo> GetUserProductListFromRegistry()
        {
            return ReadUserProducts().Select(ParseProduct).Where(p => p != null).ToList();
        }

        /// <summary>
        /// Appends the products not yet in the user's list (matched by name), in the given order.
        /// </summary>
        public void AddUserProductListToRegistry(List<ProductInfo> products)
        {
            List<string> entries = ReadUserProducts();
            foreach (ProductInfo p in products.Where(p => p != null))
            {
                if (!entries.Select(ParseProduct).Any(u => u != null && u.ProductName == p.ProductName))
                {
                    entries.Add(string.Format("{0}|{1}|{2}", p.ProductName, p.ProductType, p.PicconVersion));
                }
            }
            WriteUserProducts(entries);
        }

        public void DeleteUserProductFromRegistry(List<ProductInfo> products)
        {
            var names = products.Where(p => p != null).Select(p => p.ProductName).ToList();
            WriteUserProducts(ReadUserProducts().Where(e =>
            {
                ProductInfo u = ParseProduct(e);
                return u == null || !names.Contains(u.ProductName);
            }).ToList());
        }

        /// <summary>
        /// "Camera A|A1|2" gives name Camera A, type A1, version 2. An entry without a name or
        /// with a version that is not a number gives null.
        /// </summary>
        internal static ProductInfo ParseProduct(string entry)
        {
            string[] parts = (entry ?? "").Split('|');
            int version;
            if (parts.Length != 3 || parts[0].Trim() == "" || !int.TryParse(parts[2].Trim(), out version))
            {
                return null;
            }
            return new ProductInfo() { ProductName = parts[0].Trim(), ProductType = parts[1].Trim(), PicconVersion = version };
        }

        private List<string> ReadUserProducts()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath))
            {
                string[] entries = key == null ? null : key.GetValue(registryValue) as string[];
                return (entries ?? new string[0]).ToList();
            }
        }

        private void WriteUserProducts(List<string> entries)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryPath))
            {
                key.SetValue(registryValue, entries.ToArray(), RegistryValueKind.MultiString);
            }
        }
    }
}
