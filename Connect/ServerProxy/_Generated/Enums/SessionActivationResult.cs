/*
 * Three activation outcomes, each with several alias names sharing its value, so printing a value
 * may show a different alias than the one assigned.
 */
namespace Connect.ServerProxy._Generated.Enums
{
    public enum SessionActivationResult
    {
        Success = 0,
        InvalidActivationCode = 1,
        ActivationCodeExpired = 2,
        Ok = Success,
        Succeeded = Success,
        InvalidToken = InvalidActivationCode,
        WrongActivationCode = InvalidActivationCode,
        ExpiredToken = ActivationCodeExpired,
        ExpiredActivationCode = ActivationCodeExpired
    }
}
