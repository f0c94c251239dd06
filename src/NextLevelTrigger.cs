/*
 * When an object tagged Player enters, hides the crosshair, shows any loading panel, saves
 * progress unless this is the last build scene, then loads nextLevelName.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NextLevelTrigger : MonoBehaviour
{
    public string nextLevelName = "";
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            Weapon.showCrosshair = false;

            var lvlPanel = FindObjectOfType<MainMenu>().GetLevelLoadingPanel();

            if (lvlPanel != null)
                lvlPanel.SetActive(true);

            int currentLevel = SceneManager.GetActiveScene().buildIndex;

            // With three scenes, leaving index 1 saves and leaving index 2 does not.
            if (currentLevel < SceneManager.sceneCountInBuildSettings - 1)
            {
                GameController.SaveGame(currentLevel);

                if (GameController.IsSaveDataExists())
                    GameController.gameIsLoadingFromSave = true;
            }

            SceneManager.LoadScene(nextLevelName);
        }
    }
}
