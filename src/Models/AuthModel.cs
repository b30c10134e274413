/*
 * Carries a username and password, set by the constructor and mutable afterwards.
 */
namespace KafkaSender.Models;

public class AuthModel(string username, string password)
{
    public string Username { get; set; } = username;
    
    public string Password { get; set; } = password;
}
