/*
 * Serializable data holder pairing a user and an app identifier with a validity flag and a
 * message.
 */
using System;


namespace FenveLor
{
    [Serializable]
    public class EntitlementResponse
    {
        public string UserId { get; set; }
        public string AppId { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
}
