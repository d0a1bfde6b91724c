using System;

/// <summary>
/// Body of the password change; both passwords are RSA-encrypted.
/// </summary>
[Serializable]
public class ChangePasswordRequest
{
    public string oldPassword;
    public string newPassword;

    public ChangePasswordRequest(string oldPassword, string newPassword)
    {
        this.oldPassword = oldPassword;
        this.newPassword = newPassword;
    }
}
