/*
 * Holds one Url string, which stays null unless configuration binds it.
 */
namespace KafkaSender.Options;

public class ApiOptions
{
    public string Url { get; set; }
}
