/*
 * Holds one purchase order line as four settable strings, filled from SAP result rows.
 */
namespace norvito
{
    public class PoItem
    {
        public string ItemNumber { get; set; }
        public string MaterialNumber { get; set; }
        public string Description { get; set; }
        public string PurchaseOrderNumber { get; set; }
    }
}
