namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// Why a catalog update failed.
    /// </summary>
    public enum UpdateFailureType
    {
        Unknown,
        Incompatible,
        NoInternet,
        NotEnoughSpace,
        WrongHash,
        DownloadFailed,
        NotFound
    }
}
