/*
 * Authorizing yields a string result, and refreshing yields only success or failure.
 */
using FluentResults;
using KafkaSender.Models;

namespace KafkaSender.Services;

public interface IAuthService
{
    Task<Result<string>> AuthorizeAsync(string username, string password);
    
    Task<Result> RefreshTokenAsync(string refreshToken);
}
