/// <summary>
/// Status of a file download from the game services (CGameServicesAbstraction.GetDownloadStatus).
/// A download is resolved when it is READY, NOT_FOUND, NOT_READY or IO_ERROR.
/// </summary>
public enum EDownloadStatus
{
	NOT_DOWNLOADED,						// no download started for the file, or it was discarded
	UNINITIALIZED = NOT_DOWNLOADED,		// the same: callers (Registry) ask it to know whether to start one
	DOWNLOADING,						// started, not arrived yet
	READY,								// arrived: GetDownloadedFile returns it
	NOT_FOUND,							// the service has no such file
	NOT_READY,							// the service could not give it now
	IO_ERROR							// reading it failed
}
