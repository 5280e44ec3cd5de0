using UnityEngine;

/// <summary>
/// The scene-flow object of main_menu, kept across scenes. Only the first one lives: it loads the
/// saved progress once, starts the banner and settles gem time every frame; a copy that arrives
/// with a reloaded main_menu removes itself. preloader is the loading screen, a child of this
/// object so it survives the scene loads with it.
/// </summary>
public class BgCycler : MonoBehaviour
{
	public GameObject preloader;

	private static BgCycler self;

	void Awake()
	{
		if(self != null && self != this)
		{
			Destroy(gameObject);
			return;
		}
		self = this;
		DontDestroyOnLoad(gameObject);

		GameLevel.loadPlayerData();
		startBanner(true);
	}

	void Update()
	{
		GameLevel.timeCheck();
	}

	public static void toMainMenu()
	{
		Application.LoadLevel("main_menu");
	}

	public static void showIntro()
	{
		Application.LoadLevel("intro");
	}

	public static void showOutro()
	{
		Application.LoadLevel("outro");
	}

	/// <summary>
	/// Shows the loading screen and loads the game level; GameLevel removes the screen once the
	/// level is ready.
	/// </summary>
	public static void startLevel()
	{
		self.preloader.SetActive(true);
		GameLevel.startLevel();
	}

	/// <summary>
	/// Starts the level. After a finished level play goes on as play_next does: the next level for
	/// the gem MenuPlay asks for, or past level 69 the outro.
	/// </summary>
	public void letsPlay()
	{
		if(GameLevel.level_done)
		{
			if(GameLevel.level > 69)
			{
				FindObjectOfType<LevelMusic>().toOutro();
				return;
			}
			GameLevel.level++;
			GameLevel.diamonds--;
			GameLevel.level_done = false;
			GameLevel.savePlayerData(true);
		}
		startLevel();
	}

	/// <summary>
	/// Hides the loading screen, or leaves it shown when _show is set (GameLevel passes false).
	/// </summary>
	public static void removePreloader(bool _show)
	{
		self.preloader.SetActive(_show);
	}

	/// <summary>
	/// The banner shows only when asked and nothing was ever bought; otherwise it is hidden.
	/// </summary>
	public void startBanner(bool _show)
	{
		if(_show && !GameLevel.was_pay)
		{
			AdBanner.Show();
		}
		else
		{
			AdBanner.Hide();
		}
	}
}
