/*
 * Asks the ProductService backend for product details and whether a newer version exists,
 * identifying a product either by numeric product and alias ids or by their names. Each method
 * builds a command from a code and its arguments, and InvokeMethod<T> turns the reply into the
 * requested type.
 */
using System.Runtime.Serialization;

namespace MELVOLIN.Common.Framework.Service
{
    /// <summary>
    /// Reply shape for GET_PRO_INF; the DataMember names set the keys under which a data-contract
    /// serializer reads and writes each member, spelled exactly as given.
    /// </summary>
    [DataContract]
    public class ProductInformation
    {
        [DataMember(Name = "product_id")]
        public int ProductId { get; set; }

        [DataMember(Name = "product_alias_id")]
        public int ProductAliasId { get; set; }

        [DataMember(Name = "product_name")]
        public string ProductName { get; set; }

        [DataMember(Name = "product_alias_name")]
        public string ProductAliasName { get; set; }

        [DataMember(Name = "product_url")]
        public string ProductUrl { get; set; }

        [DataMember(Name = "product_alias_url")]
        public string ProductAliasUrl { get; set; }

        [DataMember(Name = "lastest_version")]
        public string LastestVersion { get; set; }
    }

    public class ProductService : ServiceBase
    {
        public ProductService()
            : base("ProductService")
        {}

        public ProductInformation GetProductInformation(int productId, int aliasId)
        {
            return InvokeMethod<ProductInformation>(
                CreateCommand("GET_PRO_INF", productId, aliasId));
        }

        /// <summary>
        /// Uses the same GET_PRO_INF code as the id overload and differs only in passing the names
        /// instead of the ids.
        /// </summary>
        public ProductInformation GetProductInformation(string productName, string aliasName)
        {
            return InvokeMethod<ProductInformation>(
                CreateCommand("GET_PRO_INF", productName, aliasName));
        }

        /// <summary>
        /// currentVersion is sent as a string for the comparison, and InvokeMethod&lt;bool&gt;
        /// converts the reply into the returned flag.
        /// </summary>
        public bool CheckForUpdates(int productId, int aliasId, string currentVersion)
        {
            return InvokeMethod<bool>(
                CreateCommand("GET_UPD", productId, aliasId, currentVersion));
        }

        public bool CheckForUpdates(string productName, string aliasName, string currentVersion)
        {
            return InvokeMethod<bool>(
                CreateCommand("GET_UPD", productName, aliasName, currentVersion));
        }
    }
}
