namespace Common.Tools
{
    /// <summary>
    /// The outcome of a licence key check.
    /// </summary>
    public class KeyValidationResult
    {
        public KeyValidationResult(bool isKeyValid, bool isMail, string key, bool isKeyBlackListed, bool isKeyActivatedOnOtherPc, bool isKeyExpired)
        {
            IsKeyValid = isKeyValid;
            IsMail = isMail;
            Key = key;
            IsKeyBlackListed = isKeyBlackListed;
            IsKeyActivatedOnOtherPc = isKeyActivatedOnOtherPc;
            IsKeyExpired = isKeyExpired;
        }

        public bool IsKeyValid { get; }
        public bool IsMail { get; }
        public string Key { get; }
        public bool IsKeyBlackListed { get; }
        public bool IsKeyActivatedOnOtherPc { get; }
        public bool IsKeyExpired { get; }
        /// <summary>
        /// Set by the checker when it knows whether the key can be reactivated; null when unknown.
        /// </summary>
        public bool? CanReactivate { get; set; }
    }
}
