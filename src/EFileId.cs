/// <summary>
/// The files the game keeps in the game services (locally or in the cloud).
/// </summary>
public enum EFileId
{
	REGISTRY,	// the registry: settings and progress (Registry)
	AUTOSAVE	// the saved mission (CSaveGame, CLoadGame)
}
