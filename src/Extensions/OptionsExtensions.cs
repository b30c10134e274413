/*
 * Builds a typed options object by creating an instance and binding one named configuration
 * section onto it.
 */
using Microsoft.Extensions.Configuration;

namespace KafkaSender.Extensions;

public static class OptionsExtensions
{
    public static TOptions GetOptions<TOptions>(this IConfiguration configuration, string sectionName)
        where TOptions : new()
    {
        var options = new TOptions();

        // If the section is missing, the default values stay in place.
        configuration.GetSection(sectionName).Bind(options);

        return options;
    }
}
