/*
 * Runs frame-by-frame tasks for other scripts, and saves, loads and deletes one save file holding
 * the player's health, weapons and ammo. AsyncUpdate queues a task made of a condition, a step and
 * an optional finish callback in a static list. Update calls the step each frame while the
 * condition holds, then runs the finish callback and drops the task. SaveGame writes JSON to
 * SaveGame.bin in a folder named after the product under the user's application data folder.
 * LoadSaveData, IsSaveDataExists and DeleteSave build that same path, and LoadGame copies a loaded
 * save onto the scene's PlayerController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using System;
using System.IO;

public class GameController : MonoBehaviour
{
	public static bool gameIsLoadingFromSave = false;
	NavMeshObstacle[] obstacles;
	ZombieSpawner[] spawners;
	static List<AFunc> asyncFuncs = new List<AFunc>();
	static List<AFunc> del = new List<AFunc>();
	

	void Awake()
	{
		// The true argument includes obstacles on inactive objects, and all of them are enabled
		// once the spawners have run.
		obstacles = FindObjectsOfType<NavMeshObstacle>(true);
		spawners = FindObjectsOfType<ZombieSpawner>();
		foreach (var spawner in spawners) spawner.Spawn();
		foreach (var o in obstacles) o.enabled = true;
	}


	void FixedUpdate()
	{
	}

	void Update()
	{
		// The condition is tested before each step, so a task whose condition is false at once
		// never runs its step. Finished tasks are gathered in del because asyncFuncs must not
		// change during this foreach, so a condition or step must not call AsyncUpdate.
		foreach (var asyncFn in asyncFuncs)
		{
			if (asyncFn.condition()) asyncFn.action();
			else del.Add(asyncFn);
		}

		// Finish callbacks run after the scan, so they may queue new tasks, as Door does to chain
		// its handle and swing animations; such tasks start on the next frame.
		foreach (var a in del)
		{
			if (a.onEnded != null) a.onEnded();
			asyncFuncs.Remove(a);
		}

		if (del.Count > 0)
			del.Clear();
	}

	class AFunc
	{
		public Action action;
		public Action onEnded;
		public Func<bool> condition;
	}

	public static void AsyncUpdate(Func<bool> condition, Action action, Action onEnded = null)
	{
		AFunc func = new AFunc();
		func.action = action;
		func.onEnded = onEnded;
		func.condition = condition;
		asyncFuncs.Add(func);
	}

	public static void SaveGame(int levelIndex = -1)
	{
		PlayerController player = FindObjectOfType<PlayerController>();
		string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.productName);

		if (!Directory.Exists(path))
			Directory.CreateDirectory(path);

		string fileName = Path.Combine(path, "SaveGame.bin");

		var saveData = new SaveData();

		// -1 means the active scene's build index is recorded.
		if (levelIndex == -1)
			saveData.currentLevel = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
		else
			saveData.currentLevel = levelIndex;

		saveData.health = player.health;

		Weapon[] weapons = player.GetWeapons();
		saveData.weapons = new SaveDataWeapon[weapons.Length];

		for (int i = 0; i < weapons.Length; i++)
		{
			saveData.weapons[i] = new SaveDataWeapon();
			saveData.weapons[i].ammoMagazine = weapons[i].currentMagazineSize;
			saveData.weapons[i].ammoTotal = weapons[i].totalAmmo;
		}

		Weapon firstWeapon = player.GetFirstWeapon();
		Weapon secondWeapon = player.GetSecondWeapon();

		saveData.currentWeapon = player.GetCurrentWeaponIndex();
		// Array.IndexOf gives -1 when the slot's weapon is not in the array, and LoadGame treats
		// -1 as an empty slot.
		saveData.firstWeapon = Array.IndexOf(weapons, firstWeapon);
		saveData.secondWeapon = Array.IndexOf(weapons, secondWeapon);

		string jsonData = JsonUtility.ToJson(saveData);
		File.WriteAllText(fileName, jsonData);

		Debug.Log("Game saved: " + fileName);
	}

	public static SaveData LoadSaveData()
	{
		string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.productName), "SaveGame.bin");

		if (File.Exists(path))
		{
			var json = File.ReadAllText(path);
			return JsonUtility.FromJson<SaveData>(json);
		}

		return null;
	}

	public static bool IsSaveDataExists()
	{
		string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.productName), "SaveGame.bin");
		return File.Exists(path);
	}

	public static void DeleteSave()
	{
		string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.productName), "SaveGame.bin");
		if (File.Exists(path))
			File.Delete(path);
	}

	public static void LoadGame()
	{
		PlayerController player = FindObjectOfType<PlayerController>();
		SaveData saveData = LoadSaveData();

		if (saveData == null)
			return;

		player.health = saveData.health;

		Weapon[] weapons = player.GetWeapons();

		if (saveData.firstWeapon > -1)
		{
			weapons[saveData.firstWeapon].setMagazineSize = false;
			weapons[saveData.firstWeapon].enabled = true;
		}

		if (saveData.secondWeapon > -1)
		{
			weapons[saveData.secondWeapon].setMagazineSize = false;
			weapons[saveData.secondWeapon].enabled = true;
		}


		// Ammo is restored by array position, so the weapon array must be in the same order as
		// when saved and have no more entries than were saved.
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i].currentMagazineSize = saveData.weapons[i].ammoMagazine;

			weapons[i].totalAmmo = saveData.weapons[i].ammoTotal;
		}

		// The class of the saved current weapon picks which slot to switch to.
		if (weapons[saveData.currentWeapon].weaponClass == WeaponClass.First)
			player.SwitchWeapon(WeaponClass.First);
		else
			player.SwitchWeapon(WeaponClass.Second);
	}

	[Serializable]
	public class SaveDataWeapon
	{
		public int ammoMagazine;
		public int ammoTotal;
	}

	[Serializable]
	public class SaveData
	{
		public int health = 100;
		public int currentWeapon;

		public int firstWeapon;
		public int secondWeapon;

		public int currentLevel;

		public SaveDataWeapon[] weapons;
	}
}
