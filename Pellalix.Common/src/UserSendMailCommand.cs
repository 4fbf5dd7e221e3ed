namespace Pellalix.Common
{
    /// <summary>
    /// Values go up in steps of 10, and ResetPasswordByCode takes 25.
    /// </summary>
    public enum UserSendMailCommand // See also Service URLS Found in Reader.Common
        {
            VerifyEmail = 10,
            ResetPassword = 20,
            ResetPasswordByCode = 25,
            AdminNewUser = 30,
            AccountActivated = 40,
        }
}
