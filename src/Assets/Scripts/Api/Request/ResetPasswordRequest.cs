/*
 * Serializable body that carries only the email address for a password reset.
 */
using System;

namespace Assets.Scripts.Api.Request
{
    [Serializable]
    internal class ResetPasswordRequest
    {
        public string email;
    }
}
