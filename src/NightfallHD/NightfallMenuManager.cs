/*
 * Runs the main menu. It keeps the save name for the board scene, saves it to PlayerPrefs under
 * "lastPlayedSave", and loads the board scene behind a loading modal. As a separate path,
 * PreloadBoardScene loads the scene with activation held back and stores the operation, and
 * SetBoardSceneActive later releases it. So the preload has to run before the coroutine.
 */
namespace NightfallHD
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using Utils;

    public class NightfallMenuManager : Singleton<NightfallMenuManager>
    {
        private string saveFileName = "saveGame";
        public GameObject loadingModal;
        public NewGameModalScript newGameScript;

        public SettingsMenu settingsMenu;

        private AsyncOperation boardOperation;

        protected override void Awake()
        {
            base.Awake();
            // Restores the last played save, or "saveGame" when none was stored.
            this.SetSaveName(PlayerPrefs.GetString("lastPlayedSave", "saveGame"));
        }

        public void OpenSettings()
        {
            this.settingsMenu.OpenMenu();
        }

        public void Start()
        {
            if (this.loadingModal != null)
            {
                this.loadingModal.SetActive(false);
            }

            if (this.settingsMenu != null)
            {
                this.settingsMenu.OnStart();
            }
        }

        public void SetSaveName(string s)
        {
            this.saveFileName = s;
        }

        public void CreateNewSaveGameAndLaunch()
        {
            var saveFile = this.newGameScript.inputField.text;

            // An empty name, or one that already exists, is replaced by
            // SaveUtil.GetNextSaveGameName.
            if (string.IsNullOrEmpty(saveFile))
            {
                saveFile = SaveUtil.GetNextSaveGameName();
            }

            if (SaveUtil.DoesSaveExist(saveFile))
            {
                saveFile = SaveUtil.GetNextSaveGameName();
            }

            this.SetSaveName(saveFile);
            this.GoToBoardScene();
        }

        public void GoToBoardScene()
        {
            // Written before loading so that Awake on a later menu visit picks this save.
            PlayerPrefs.SetString("lastPlayedSave", this.saveFileName);

            if (this.loadingModal != null)
            {
                this.loadingModal.SetActive(true);
            }

            SceneHelper.LoadScene("BoardScene");
        }

        public IEnumerator SetBoardSceneActive()
        {
            // Waits 0.1 seconds before letting the preloaded scene activate.
            yield return new WaitForSeconds(0.1f);
            this.boardOperation.allowSceneActivation = true;
        }

        public AsyncOperation PreloadBoardScene()
        {
            var aOp = this.boardOperation = SceneManager.LoadSceneAsync("BoardScene");
            aOp.allowSceneActivation = false;
            return aOp;
        }

        public string GetSaveName()
        {
            return this.saveFileName;
        }
    }
}
