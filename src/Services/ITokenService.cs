/*
 * Async contract for saving a token string and reading one back.
 */
namespace KafkaSender.Services;

public interface ITokenService
{
    Task<string> SaveTokenAsync(string token);
    
    Task<string> GetTokenAsync();
}
