/*
 * Turns the numeric error codes of the sign-in service into the sentence shown to the player, with
 * one generic sentence for any code the table lacks.
 */
using System.Collections.Generic;

/// Texts for the error codes that the Mirai ID sign-in service answers with.
public static class AuthenErrorCode
{
    private static readonly Dictionary<int, string> Messages = new Dictionary<int, string>
    {
        { 400, "The request is not valid." },
        { 401, "Your session has expired. Please sign in again." },
        { 403, "This account is not allowed to sign in." },
        { 404, "Account not found." },
        { 409, "This account already exists." },
        { 429, "Too many attempts. Please wait a moment and try again." },
        { 1001, "Wrong email or password." },
        { 1002, "This email is not registered." },
        { 1003, "This email is already registered." },
        { 1004, "The verification code is wrong or has expired." },
        { 1005, "The password is too weak." },
        { 1006, "This account is locked." },
    };

    public static string GetAuthenErrorMessage(int code)
    {
        // Any code not in the table, including a new one the service adds, gets the generic retry
        // text instead of throwing, so callers can pass any int.
        return Messages.TryGetValue(code, out var message) ? message : "Sign-in failed. Please try again.";
    }
}
