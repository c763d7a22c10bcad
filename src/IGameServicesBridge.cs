/// <summary>
/// A platform's game services (login, cloud files, achievements, leaderboards) as
/// CGameServicesAbstraction drives them. CGameServicesBridgeBase implements it; each
/// platform (CGameServicesLocal, CGameServicesAndroid...) derives from that.
/// </summary>
public interface IGameServicesBridge
{
	//----------------------------
	// Lifetime
	//----------------------------

	void Init();
	void Update();
	void Cleanup();
	EServiceStatus GetStatus();

	//----------------------------
	// Login
	//----------------------------

	ELoginStatus GetLoginStatus();
	bool IsLoggedIn();
	EGameServicesName GetServicesName();
	void LogIn();
	void LogOut();
	string GetLocalPlayerName();

	//----------------------------
	// Files
	//----------------------------

	void StartDownload(EFileId fileId);
	EDownloadStatus GetDownloadStatus(EFileId fileId);
	byte[] GetDownloadedFile(EFileId fileId);
	void DiscardDownloadedFile(EFileId fileId);
	void StoreFile(EFileId fileId, byte[] data);
	void RemoveFile(EFileId fileId);

	//----------------------------
	// Achievements & leaderboards
	//----------------------------

	void ShowAchievements();
	void ShowLeaderboards();
	void SetAchievement(string achievementID, bool increment, float percentageIncrement);
	void SubmitLeaderboardTime(string leaderboardId, long timeInMiliseconds);
	void SubmitLeaderboardScore(string leaderboardId, long score);
}
