/*
 * Reads graphics quality, volume and mouse sensitivity from PlayerPrefs and applies them
 * immediately. It then finds its controls by name, fills the quality dropdown from the project's
 * quality levels and sets each control to the loaded value. Listeners are added only after that,
 * so these initial assignments don't save anything. Each listener then applies its change and
 * saves it right away.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Options: MonoBehaviour
{
	private Dropdown graphicsDropdown;
	private Slider soundVolumeSlider;
	private Slider mouseSensitivitySlider;
	private Button[] closeButtons;
	/// <summary>
	/// Public and static, so it can be read without a reference to this panel; a stored value
	/// replaces the default in Start.
	/// </summary>
	public static float mouseSensitivity = 1.0f;

	void Start()
    {
		// The default is the highest quality level; with six levels this gives index 5.
		int startingGraphicsLevel = PlayerPrefs.GetInt("Options.GraphicsQuality", QualitySettings.names.Length - 1);
		float soundVolume = PlayerPrefs.GetFloat("Options.SoundVolume", 1.0f);
		mouseSensitivity = PlayerPrefs.GetFloat("Options.MouseSensitivity", 1.0f);
		QualitySettings.SetQualityLevel(startingGraphicsLevel);
		AudioListener.volume = soundVolume;

		Transform graphicsDropdownTmp = null;
		FindChild(this.transform, "Graphics Dropdown", ref graphicsDropdownTmp);
		graphicsDropdown = graphicsDropdownTmp.GetComponent<Dropdown>();

		Transform soundVolumeSliderTmp = null;
		FindChild(this.transform, "Sound Volume Slider", ref soundVolumeSliderTmp);
		soundVolumeSlider = soundVolumeSliderTmp.GetComponent<Slider>();

		Transform mouseSensitivitySliderTmp = null;
		FindChild(this.transform, "Mouse Sensitivity Slider", ref mouseSensitivitySliderTmp);
		mouseSensitivitySlider = mouseSensitivitySliderTmp.GetComponent<Slider>();

		// Every object named Close Button anywhere below is collected, so several close buttons
		// share one hiding handler.
		List<Transform> closeButtonsTmp = new List<Transform>();
		FindChildren(this.transform, "Close Button", closeButtonsTmp);
		closeButtons = new Button[closeButtonsTmp.Count];
		for (int i = 0; i < closeButtonsTmp.Count; i++)
		{
			closeButtons[i] = closeButtonsTmp[i].GetComponent<Button>();
		}
		closeButtonsTmp.Clear();

		// Populate the dropdown with the available graphics levels
		graphicsDropdown.options.Clear();
		for (int i = 0; i < QualitySettings.names.Length; i++)
		{
			graphicsDropdown.options.Add(new Dropdown.OptionData(QualitySettings.names[i]));
		}
		// The range is set before the value so that a saved sensitivity such as 2 isn't clamped to
		// 1 by the slider's default 0 to 1 range.
		mouseSensitivitySlider.minValue = 0.1f;
		mouseSensitivitySlider.maxValue = 3.0f;
		graphicsDropdown.value = startingGraphicsLevel;
		soundVolumeSlider.value = soundVolume;
		mouseSensitivitySlider.value = mouseSensitivity;

		graphicsDropdown.onValueChanged.AddListener(delegate (int value)
		{
			PlayerPrefs.SetInt("Options.GraphicsQuality", value);
			QualitySettings.SetQualityLevel(value);
		});
		soundVolumeSlider.onValueChanged.AddListener(delegate (float value)
		{
			AudioListener.volume = value;
			PlayerPrefs.SetFloat("Options.SoundVolume", value);
		});
		mouseSensitivitySlider.onValueChanged.AddListener(delegate (float value)
		{
			mouseSensitivity = value;
			PlayerPrefs.SetFloat("Options.MouseSensitivity", value);
		});
		for (int i = 0; i < closeButtons.Length; i++)
		{
			closeButtons[i].onClick.AddListener(delegate
			{
				this.gameObject.SetActive(false);
			});
		}
    }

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
	/// Unlike FindChild, this walks the whole subtree and keeps every match, including matches
	/// nested under other matches.
	/// </summary>
	private void FindChildren(Transform root, string name, List<Transform> result)
	{
		for (int i = 0; i < root.childCount; i++)
		{
			if (root.GetChild(i).name == name)
			{
				result.Add(root.GetChild(i));
			}
			FindChildren(root.GetChild(i), name, result);
		}
	}

	// Update is called once per frame
	void Update()
    {
        
    }
}
