/*
 * Topic names kept as string constants in two parallel sets of nine. Each value ending in -test
 * has a twin member with a Local suffix whose value ends in -local instead. Choosing between a
 * member and its twin switches the target topic.
 */
namespace KafkaSender.Consts;

public static class Topic
{
    public const string Buyout = "1c-buyout-test";
    
    public const string Selling = "1c-selling-test";
    
    public const string Category = "1c-category-test";
    
    public const string Payment = "1c-payment-test";
    
    public const string Product = "1c-product-test";
    
    public const string ReturnsSaled = "1c-returns-saled-test";
    
    public const string ServiceCenters = "1c-service-centers-test";
    
    public const string SubscriptionAgreement = "1c-subscription-agreement-test";
    
    /// <summary>
    /// This value says movement rather than device movements, so it does not mirror the member
    /// name; its Local twin does the same.
    /// </summary>
    public const string DeviceMovements = "1c-movement-test";
    
    /// <summary>
    /// The Local set starts here, in the same order as the test set above.
    /// </summary>
    public const string BuyoutLocal = "1c-buyout-local";
    
    public const string SellingLocal = "1c-selling-local";
    
    public const string CategoryLocal = "1c-category-local";
    
    public const string PaymentLocal = "1c-payment-local";
    
    public const string ProductLocal = "1c-product-local";
    
    public const string ReturnsSaledLocal = "1c-returns-saled-local";
    
    public const string ServiceCentersLocal = "1c-service-centers-local";
    
    public const string SubscriptionAgreementLocal = "1c-subscription-agreement-local";
    
    public const string DeviceMovementsLocal = "1c-movement-local";
}
