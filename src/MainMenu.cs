/*
 * Drives a menu used both on the title scene (build index 0) and during play. Start looks up
 * buttons and panels by name anywhere under this object, hides the options, pause, loading and
 * quit panels, then wires each button. Starting, loading and returning to the menu all restore
 * time scale and audio, swap the visible roots for the loading panel and load a scene by build
 * index. The public Pause and Resume undo each other's time, audio, panel and cursor changes. The
 * Resume button, pause root and menu button may be absent; the other named objects must exist for
 * Start to finish.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu: MonoBehaviour
{
	/// <summary>
	/// Found even while inactive; Start hides it and the Options button shows it again.
	/// </summary>
	private Options options;

	// Main menu
	private Button buttonResume;
	private Button buttonStart;
	private Button buttonLoad;
	private Button buttonOptions;
	private Button buttonQuit;

	// Quit prompt
	private Button buttonQuitYes;
	private Button buttonQuitNo;
	private Button buttonQuitMenu;

	// Root
	private GameObject uiRoot;
	private GameObject pauseRoot;
	private GameObject levelLoadingPanel;
	private GameObject quitPrompt;

	private AudioSource audioSource;

	// Start is called before the first frame update
	void Start()
	{
		// Only the title scene frees the cursor here; in play scenes Resume locks it.
		if (SceneManager.GetActiveScene().buildIndex == 0)
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}

		audioSource = GetComponent<AudioSource>();
		options = FindObjectOfType<Options> (true);
		options.gameObject.SetActive (false);

		Transform buttonResumeTmp = null;
		// The Resume button may be absent, in which case it stays null and no listener is added
		// for it.
		FindChild(this.transform, "Button Resume", ref buttonResumeTmp);
		if (buttonResumeTmp != null)
		{
			buttonResume = buttonResumeTmp.GetComponent<Button>();
		}

		Transform buttonStartTmp = null;
		FindChild(this.transform, "Button Start", ref buttonStartTmp);
		buttonStart = buttonStartTmp.GetComponent<Button>();

		Transform buttonLoadTmp = null;
		FindChild(this.transform, "Button Load", ref buttonLoadTmp);
		buttonLoad = buttonLoadTmp.GetComponent<Button>();

		Transform buttonOptionsTmp = null;
		FindChild(this.transform, "Button Options", ref buttonOptionsTmp);
		buttonOptions = buttonOptionsTmp.GetComponent<Button>();

		Transform quitTmp = null;
		FindChild(this.transform, "Button Quit", ref quitTmp);
		buttonQuit = quitTmp.GetComponent<Button>();

		Transform uiRootTmp = null;
		FindChild(this.transform, "UI Root", ref uiRootTmp);
		uiRoot = uiRootTmp.gameObject;

		Transform pauseRootTmp = null;
		FindChild(this.transform, "Pause Root", ref pauseRootTmp);
		if (pauseRootTmp != null)
		{
			pauseRoot = pauseRootTmp.gameObject;
		}
		if (pauseRoot != null)
		{
			pauseRoot.SetActive(false);
		}

		Transform levelLoadingPanelTmp = null;
		FindChild(this.transform, "Level Loading Panel", ref levelLoadingPanelTmp);
		levelLoadingPanel = levelLoadingPanelTmp.gameObject;
		levelLoadingPanel.SetActive(false);

		Transform quitPromptTmp = null;
		FindChild(this.transform, "Quit Prompt", ref quitPromptTmp);
		quitPrompt = quitPromptTmp.gameObject;
		Transform buttonQuitYesTmp = null;
		FindChild(quitPrompt.transform, "Yes Button", ref buttonQuitYesTmp);
		buttonQuitYes = buttonQuitYesTmp.GetComponent<Button>();
		Transform buttonQuitNoTmp = null;
		FindChild(quitPrompt.transform, "No Button", ref buttonQuitNoTmp);
		buttonQuitNo = buttonQuitNoTmp.GetComponent<Button>();

		Transform buttonQuitMenuTmp = null;
		FindChild(quitPrompt.transform, "Menu Button", ref buttonQuitMenuTmp);
		if (buttonQuitMenuTmp != null)
		{
			buttonQuitMenu = buttonQuitMenuTmp.GetComponent<Button>();
		}

		quitPrompt.gameObject.SetActive(false);

		// Without save data, Load is disabled and the Text on its first child is dimmed to a
		// quarter opacity.
		if (!GameController.IsSaveDataExists())
		{
			buttonLoad.interactable = false;
			buttonLoad.transform.GetChild(0).GetComponent<Text>().color = new Color(1,1,1,0.25f);
		}
		if (buttonResume != null)
		{
			buttonResume.onClick.AddListener(delegate { Resume(); });
		}
		// New game: unpause, hide the menu roots, show the loading panel, clear the crosshair
		// flag, delete any save, then load scene 1.
		buttonStart.onClick.AddListener(delegate
		{
			Time.timeScale = 1.0f;
			AudioListener.pause = false;
			uiRoot.SetActive(false);
			if (pauseRoot != null)
			{
				pauseRoot.SetActive(false);
			}
			levelLoadingPanel.SetActive(true);
			Weapon.showCrosshair = false;
			GameController.DeleteSave();
			SceneManager.LoadScene(1);
		});
		buttonLoad.onClick.AddListener(delegate
		{
			// The check is repeated in case the save vanished after Start ran.
			if (!GameController.IsSaveDataExists())
			{
				return;
			}
			Time.timeScale = 1.0f;
			AudioListener.pause = false;
			uiRoot.SetActive(false);
			if (pauseRoot != null)
			{
				pauseRoot.SetActive(false);
			}
			levelLoadingPanel.SetActive(true);
			Weapon.showCrosshair = false;
			GameController.gameIsLoadingFromSave = true;
			// The saved level is offset by one, so level 0 loads scene 1, the same scene a new
			// game loads, and saved level 2 loads scene 3.
			SceneManager.LoadScene(GameController.LoadSaveData().currentLevel + 1);
		});
		buttonOptions.onClick.AddListener(delegate
		{
			options.gameObject.SetActive(true);
		});
		buttonQuit.onClick.AddListener(delegate
		{
			// In play scenes Quit opens a confirmation prompt; on the title scene it quits at
			// once.
			if (SceneManager.GetActiveScene().buildIndex > 0)
			{
				quitPrompt.gameObject.SetActive(true);
				return;
			}
			Application.Quit();
		});
		buttonQuitYes.onClick.AddListener(delegate
		{
			Application.Quit();
		});
		buttonQuitNo.onClick.AddListener(delegate
		{
			quitPrompt.gameObject.SetActive(false);
		});
		if (buttonQuitMenu != null)
		{
			buttonQuitMenu.onClick.AddListener(delegate
			{
				Time.timeScale = 1.0f;
				AudioListener.pause = false;
				uiRoot.SetActive(false);
				if (pauseRoot != null)
				{
					pauseRoot.SetActive(false);
				}
				levelLoadingPanel.SetActive(true);
				Weapon.showCrosshair = false;
				SceneManager.LoadScene(0);
			});
		}
	}

	/// <summary>
	/// Depth-first search that does nothing once result is set, so the first match wins. At each
	/// level Transform.Find checks the direct children before recursing into each child in order.
	/// If no match exists, result stays null.
	/// </summary>
	private void FindChild(Transform root, string name, ref Transform result)
	{
		if (result == null)
		{
			result = root.Find(name);
			if (result == null)
			{
				for (int i = 0; i < root.childCount; i++)
				{
					FindChild(root.GetChild(i), name, ref result);
				}
			}
		}
	}

	/// <summary>
	/// Freezes time and audio, swaps the play root for the pause root and frees the cursor. It
	/// needs pauseRoot to exist.
	/// </summary>
	public void Pause()
	{
		Time.timeScale = 0.0f;
		AudioListener.pause = true;
		pauseRoot.SetActive(true);
		uiRoot.SetActive(false);
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
	}

	/// <summary>
	/// Also closes the options panel and quit prompt so neither stays open over play, then locks
	/// and hides the cursor.
	/// </summary>
	public void Resume()
	{
		Time.timeScale = 1.0f;
		AudioListener.pause = false;
		options.gameObject.SetActive(false);
		quitPrompt.SetActive(false);
		pauseRoot.SetActive(false);
		uiRoot.SetActive(true);
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
	}

    // Update is called once per frame
    void Update()
    {
    }

	/// <summary>
	/// Gives other scripts the loading panel, which Start has already hidden.
	/// </summary>
	public GameObject GetLevelLoadingPanel()
	{
		return levelLoadingPanel;
	}
}
