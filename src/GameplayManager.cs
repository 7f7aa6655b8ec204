/*
 * Keeps one static GameplayManager as the route to the LevelManager and to a Player whose level is
 * read from the user singleton. Post-init starts a coroutine that waits for the level manager's
 * data load.
 */
using System.Collections;
using MelmeVio.Time;
using UnityEngine;

public class Player
{
	/// <summary>
	/// The player's level is the user's.
	/// </summary>
	public int CurrentLevel
	{
		get
		{
			return MelmeVio.User.User.Instance.Level;
		}
	}

}

public class GameplayManager : GenericComponent, IManager
{
	private static GameplayManager ms_instance;
	public LevelManager levelManager;
	public Player player = new Player();
	

	
	public static GameplayManager Instance { get { return ms_instance; } }
	
	// --------------------------------------------------
	void Awake()
	{
		// The first Awake wins and later components are destroyed at once, the same
		// single-instance pattern DebugUtil uses.
		if (ms_instance == null)
		{
			ms_instance = this;
		}
		else
		{
			DestroyImmediate(this);
		}
	}
	
	void OnDestroy()
	{
		if (ReferenceEquals(ms_instance, this))
		{
			ms_instance = null;
		}
	}
	
	// --------------------------------------------------
	public void OnInit()
	{

	}
	
	public IEnumerator CoPostInit()
	{
		yield return StartCoroutine(levelManager.LoadData());
	}
	
	public void OnPostInit()
	{
		StartCoroutine(CoPostInit());
	}
	
	public void OnLevelUp()
	{
	}
}
