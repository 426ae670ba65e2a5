namespace BrataRen.Framework.Services.Verification
{
    /// <summary>
    /// The outcome of one verification; the error is null on success.
    /// </summary>
    public delegate void VerificationHandler(bool isValid, VerificationError error);
}
