/// <summary>
/// Lazily created singleton holding two PlayerData sets, the local player's and an enemy's;
/// CurrentPlayerData points at one, switched by UseMyPlayerData and UseEnemyPlayerData, and
/// ResetPlayerData replaces both and selects the local one.
/// </summary>
public class GameData
{
	public PlayerData MyPlayerData;
	public PlayerData EnemyPlayerData;
	private static GameData s_instance;
	
	private GameData()
	{
		ResetPlayerData();
	}
	
	public PlayerData CurrentPlayerData { get; private set; }
	
	public static GameData Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new GameData();
			}
			return s_instance;
		}
	}
	
	public void UseMyPlayerData()
	{
		CurrentPlayerData = MyPlayerData;
	}

	public void UseEnemyPlayerData()
	{
		CurrentPlayerData = EnemyPlayerData;
	}
	
	public bool IsUseMyPlayerData()
	{
		return (CurrentPlayerData == MyPlayerData);
	}
	
	public void ResetPlayerData()
	{
		MyPlayerData = new PlayerData();
		EnemyPlayerData = new PlayerData();
		UseMyPlayerData();
	}
}
