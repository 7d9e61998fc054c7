/// <summary>
/// Raised by a social provider when a sign-in attempt ends, telling whether the user is now signed in.
/// </summary>
public delegate void UserAuthenticationDone(bool success);
