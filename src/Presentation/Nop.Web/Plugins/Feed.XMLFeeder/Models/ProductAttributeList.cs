using System;
using System.Collections.Generic;

namespace Nop.Plugin.Feed.XMLFeeder
{
    public class ProductAttributeList
    {
        /// <summary>
        /// Derived from ProductId and ColorAttributeId, e.g. 42 and 7 give "42-7". The setter
        /// discards any assigned value.
        /// </summary>
        public string UniqueId
        {
            get
            {
                return this.ProductId.ToString() + "-" + this.ColorAttributeId.ToString();
            }
            set { }
        }

        public string ColorName { get; set; } // Name of the Color Attribute

        public int ColorAttributeId { get; set; } // Color Attribute Id
        
        public List<string> SizeNumbers { get; set; } // List of sizes

        public int PictureId { get; set; } // Picture Id

        public string Sku { get; set; } // Sku

        public int ProductId { get; set; } // Real Product Id

        public string Gtin { get; set; } // EAN
        
        public string ManufacturerPartNumber { get; set; } //Internal Id
        public double OveridePrice { get; set; }
        
        public string availability { get; set; } // in stock / out of stock / preorder / backorder

        public int Stock { get; set; } // in stock / quantity

        public ProductAttributeList()
        {
            // Created here so sizes can be added without a null check.
            this.SizeNumbers = new List<string>();
        }

        /// <summary>
        /// Joins the sizes with commas and no spaces, e.g. "38,39,40". Gives an empty string when
        /// there are no sizes.
        /// </summary>
        public string GetSizes()
        {
            return string.Join(",", this.SizeNumbers);
        }

    }
}
