/// <summary>
/// The outcome of FileDownloader.DownloadFile.
/// </summary>
public enum DownloadResult
{
    Success,
    NotFound,
    Failure
}
