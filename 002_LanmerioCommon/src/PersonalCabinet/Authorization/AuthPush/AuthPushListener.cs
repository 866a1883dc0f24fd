namespace Lanmerio.Common.PersonalCabinet.Authorization.AuthPush;

/// <summary>
/// Registered as a singleton by the personal cabinet registry. No code in the app resolves it or
/// calls into it yet, so it has no members.
/// </summary>
public class AuthPushListener
{
}
