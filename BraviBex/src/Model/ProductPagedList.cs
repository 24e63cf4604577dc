/*
 * Data shapes for one page of products plus the cursors to neighbouring pages. ProductPagedList
 * carries the items in data and the cursors in meta. Each Product nests its time settings, bundle
 * flag, taxes, images and purchase availability. Purchase availability breaks down further into
 * days and per-day time windows. The classes hold values only.
 */
using System.Collections.Generic;

namespace BraviBex.Model
{
    public class ProductPagedList
    {
        public List<Product> data { get; set; }
        public PaginationMetadata meta { get; set; }
    }

    public class PaginationMetadata
    {
        /// <summary>
        /// Both cursors are plain ints, so an unset cursor stays 0.
        /// </summary>
        public int nextCursor { get; set; }
        public int previousCursor { get; set; }
    }

    public class Product
    {
        public int productGroupId { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public double price { get; set; }
        /// <summary>
        /// Unlike price, cost is nullable, so an unset cost stays null rather than 0.
        /// </summary>
        public double? cost { get; set; }
        public bool disallowClientOrder { get; set; }
        public bool restrictGuestSale { get; set; }
        public bool restrictSale { get; set; }
        public PurchaseOptionTypeinteger purchaseOptions { get; set; }
        public int? points { get; set; }
        public int? pointsPrice { get; set; }
        public string barcode { get; set; }
        public bool enableStock { get; set; }
        public bool disallowSaleIfOutOfStock { get; set; }
        public bool stockAlert { get; set; }
        public bool stockAlertThreshold { get; set; }
        public bool stockTargetDifferentProduct { get; set; }
        public int? stockTargetProductId { get; set; }
        public double stockProductAmount { get; set; }
        public bool isDeleted { get; set; }
        public bool isService { get; set; }
        public int displayOrder { get; set; }
        /// <summary>
        /// Nested objects stay null when not set, so callers must check timeProduct and bundle
        /// before using them.
        /// </summary>
        public TimeProduct timeProduct { get; set; }
        public Bundle bundle { get; set; }
        public int id { get; set; }
        public ProductTypeinteger productType { get; set; }
        public string guid { get; set; }
        /// <summary>
        /// Taxes and images are lists whose entries carry a productId. The lists are null until
        /// assigned.
        /// </summary>
        public List<ProductTax> productTaxes { get; set; }
        public List<ProductImage> productImages { get; set; }
        public ProductPurchaseAvailability productPurchaseAvailability { get; set; }
    }

    public class TimeProduct
    {
        public int minutes { get; set; }
        public bool expiresAtLogout { get; set; }
        public bool expireAtDayTime { get; set; }
        public int expireAtDayTimeMinute { get; set; }
        public bool expireAfterTime { get; set; }
        public ExpireAfterTypeinteger expireAfterType { get; set; }
        public int expiresAfter { get; set; }
        public ExpireFromOptionTypeinteger expiresFrom { get; set; }
        public int useOrder { get; set; }
    }

    public class Bundle
    {
        public bool selfStock { get; set; }
    }

    public class ProductTax
    {
        public int taxId { get; set; }
        public int useOrder { get; set; }
        public bool isEnabled { get; set; }
        public int id { get; set; }
        public int productId { get; set; }
    }

    public class ProductImage
    {
        public byte[] image { get; set; }
        public int id { get; set; }
        public int productId { get; set; }
    }

    public class ProductPurchaseAvailability
    {
        public bool dateRange { get; set; }
        /// <summary>
        /// The dates are nullable and sit beside the dateRange flag. The class does not tie the
        /// flag to whether dates are present.
        /// </summary>
        public System.DateTime? startDate { get; set; }
        public System.DateTime? endDate { get; set; }
        public bool timeRange { get; set; }
        public List<ProductAvailabilityDay> daysAvailable { get; set; }
    }

    public class ProductAvailabilityDay
    {
        /// <summary>
        /// Each day entry can hold several time windows.
        /// </summary>
        public DayOfWeekinteger day { get; set; }
        public List<ProductAvailabilityDayTime> dayTimesAvailable { get; set; }
    }

    public class ProductAvailabilityDayTime
    {
        /// <summary>
        /// startSecond and endSecond bound one window as counts of seconds.
        /// </summary>
        public int startSecond { get; set; }
        public int endSecond { get; set; }
    }
}
