/*
 * Runs the title screen. It frees the cursor, shows the Continue button only when a save file
 * exists in the persistent data folder, and loads the same game scene for both new and continued
 * games. A new game differs only by deleting that save file before loading.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;

namespace BuildingCraftingAndSurvivalSystem
{
    public class MainMenuManager : MonoBehaviour
    {
        [Header("Main Buttons")]
        public Button NewGameButton;
        public Button ContinueButton;
        public Button OptionsButton;
        public Button QuitButton;

        [Header("Panels")]
        public GameObject MainPanel;
        public GameObject SettingsPanel;

        private const string GAME_SCENE = "EvmeniaSurvivalTutorialBase";
        /// <summary>
        /// Rebuilt on each read, so the existence check and the delete use the same path.
        /// </summary>
        private string SavePath => Path.Combine(Application.persistentDataPath, "bcss_save.json");

        private void Awake()
        {
            // Make sure cursor is visible in main menu
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        private void Start()
        {
            bool hasSave = File.Exists(SavePath);
            ContinueButton.gameObject.SetActive(hasSave);

            MainPanel.SetActive(true);
            SettingsPanel.SetActive(false);
        }

        public void OnNewGame()
        {
            if (File.Exists(SavePath))
            {
                File.Delete(SavePath);
            }
            SceneManager.LoadScene(GAME_SCENE);
        }

        public void OnContinueGame()
        {
            SceneManager.LoadScene(GAME_SCENE);
        }

        public void OnOptions()
        {
            // Each call flips between the settings panel and the main panel, so one handler both
            // opens and closes options.
            bool isSettings = !SettingsPanel.activeSelf;
            SettingsPanel.SetActive(isSettings);
            MainPanel.SetActive(!isSettings);
        }

        public void OnQuit()
        {
            Application.Quit();
        }
    }
}
