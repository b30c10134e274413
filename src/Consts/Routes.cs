/*
 * Route path segments kept as compile-time string constants. Each value is its member name in
 * lowercase, with hyphens between the words.
 */
namespace KafkaSender.Consts;

public static class Routes
{
    public const string SendSelling = "send-selling";
    
    public const string SendBuyout = "send-buyout";
    
    public const string SendCategoryWithAttributes = "send-category-with-attributes";
    
    public const string SendCategoryWithAttributesAndValues = "send-category-with-attributes-and-values";
    
    public const string SendCategoryWithoutAttributes = "send-category-without-attributes";
    
    public const string SendPayment = "send-payment";
    
    public const string SendProduct = "send-product";
    
    public const string SendReturnsSaled = "send-returns-saled";
    
    /// <summary>
    /// The six Sc routes share one pattern and differ only by their two-digit suffix.
    /// </summary>
    public const string SendSc01 = "send-sc01";
    
    public const string SendSc02 = "send-sc02";
    
    public const string SendSc03 = "send-sc03";
    
    public const string SendSc04 = "send-sc04";
    
    /// <summary>
    /// Since these are const, callers embed the values at compile time, so a change needs those
    /// callers rebuilt.
    /// </summary>
    public const string SendSc05 = "send-sc05";
    
    public const string SendSc06 = "send-sc06";
}
