/*
 * Exercises the campaign layer around the board: the menu's new-game and load flows, the net map's
 * nodes, shops, conversations, nightfall and camera, save files written through SaveUtil, and
 * campaign override files on disk. Tests act through the map's OnClick handlers, Game.ClickNode
 * and simulated input. They advance frames with Engine.Run wherever a transition or coroutine must
 * finish, then read node states, saved data, played sounds and private UI fields named by string.
 * Several tests write a save or config and reload a scene with Engine.LoadSceneNow, so they check
 * what survives that reload. NetMapTests keeps the map in a static field its helpers read, so each
 * test must set it first.
 */
using System.Linq;
using NightfallHD;
using UnityEngine;
using Xunit;

public class CampaignTests {
    [Fact]
    public void NewGameFromTheMenuOpensTheBoardSceneWithANewSave() {
        Game.Load(Scenes.Menu);
        var menu = Game.Get<NightfallMenuManager>();
        menu.newGameScript.inputField.text = "run1";
        // With run1 typed, launching creates the save, records it as lastPlayedSave and reaches
        // the Board scene within 3 frames; the new save starts with 4 units.
        menu.CreateNewSaveGameAndLaunch();
        Engine.Run(3);
        Assert.Equal(Scenes.Board, Engine.activeScene);
        Assert.Equal("run1", PlayerPrefs.GetString("lastPlayedSave"));
        Assert.Equal(4, Game.Get<SaveManager>().GetCopyOfPlayerInventory().Count);
        Game.NoExceptions();
    }

    [Fact]
    public void MasterShopSellsAUnitThatIsSaved() {
        Game.Load(Scenes.Board);
        var map = Game.Get<NetMapManager>();
        // Dev mode is switched on before the master shop is clicked; ResumeTests shows that
        // without it the node stays inactive.
        Game.Get<InGameEditor>().OnClickToggleDevMode(true);
        Game.ClickNode(map.GetNodeByName("masterShop"));
        map.OnClickPlayLevel();
        Engine.Run(2);
        var shop = Object.FindObjectOfType<ShopScrollViewScript>();
        // Guru is selected and then bought; the purchase appears both in SaveManager's inventory
        // and in the saveGame file.
        shop.GetComponentsInChildren<BaseUnitImageScrollViewScript>().First(e => e.baseUnitSO.name == "Guru").OnClickUnitSelected();
        shop.OnClickBuyButton();
        Assert.Contains(Game.Get<SaveManager>().GetCopyOfPlayerInventory(), u => u.name == "Guru");
        Assert.Contains("Guru", SaveUtil.LoadSave("saveGame").inventory);
        Game.NoExceptions();
    }
}

public class ResumeTests {
    [Fact]
    public void ShopConversationsRunAndTheSaveResumes() {
        Game.Load(Scenes.Board);
        var map = Game.Get<NetMapManager>();
        map.GetNodeByName("level1").SetNodeState(NodeState.Beaten);
        map.SetSecurityLevelAndPopup(2);
        var shop = map.GetNodeByName("shop1");
        Game.ClickNode(shop);
        map.OnClickPlayLevel();
        // The map turns non-interactive as soon as play is clicked, before any frame runs, and the
        // visit conversation marks shop1 Viewed.
        Assert.False(map.IsInteractable());
        Engine.Run(3);
        Assert.Equal("shop1 visit", PixelCrushers.DialogueSystem.DialogueSystemTrigger.started[^1]);
        // the visit conversation opens the shop, which keeps the map still
        Assert.True(Game.Field<GameObject>(map, "_shopObj").activeSelf);
        Assert.False(map.IsInteractable());
        Assert.Equal(ConvoState.Viewed, shop.convoState);
        // Closing the shop gives control back after 3 frames.
        map.OnClickCloseShopButton();
        Engine.Run(3);
        Assert.True(map.IsInteractable());
        // Nightfall reaches midnight within 40 frames. The save is then written and the Board
        // scene reloaded, and midnight, the security level and the node and conversation states
        // are each read back from it.
        map.ToggleNightfall();
        Engine.Run(40);
        Assert.True(map.IsMidnight());
        Game.Get<SaveManager>().PerformSave();

        Engine.LoadSceneNow(Scenes.Board);
        Engine.Run(2);
        map = Game.Get<NetMapManager>();
        Assert.True(map.IsMidnight());
        Assert.Equal(2, Game.Get<SaveManager>().GetPlayerSecurityLevel());
        Assert.Equal(NodeState.Beaten, map.GetNodeByName("level1").nodeState);
        Assert.Equal(ConvoState.Viewed, map.GetNodeByName("shop1").convoState);
        // the save lists the master shop as Available, yet only dev mode shows it
        var master = map.GetNodeByName("masterShop");
        // The node starts inactive; dev mode activates it and its sprite object, showing the
        // company's available sprite.
        Assert.False(master.gameObject.activeSelf);
        Game.Get<InGameEditor>().OnClickToggleDevMode(true);
        var sprite = master.GetComponentInChildren<SpriteRenderer>();
        Assert.True(master.gameObject.activeSelf && sprite.gameObject.activeSelf && sprite.enabled);
        Assert.Same(master.company.availableSprite, sprite.sprite);
        Game.NoExceptions();
    }
}

public class NetMapTests {
    /// <summary>
    /// Assigned by Map() or directly, and read by Text below; because it is static, each test must
    /// set it before calling Text.
    /// </summary>
    static NetMapManager map;

    static NetMapManager Map() {
        Game.Load(Scenes.Board);
        return map = Game.Get<NetMapManager>();
    }

    /// <summary>
    /// Clips played so far by SoundManager's source, in order, so [^1] is the latest.
    /// </summary>
    static System.Collections.Generic.List<AudioClip> Sounds() => Game.Field<AudioSource>(Game.Get<SoundManager>(), "_soundSource").played;

    /// <summary>
    /// Text of the first TMP_Text under one of the map's GameObject fields, named by string.
    /// </summary>
    static string Text(string field) => Game.Field<GameObject>(map, field).GetComponentInChildren<TMPro.TMP_Text>().text;

    [Fact]
    public void OpeningASaveRestoresItAndRevealsWhatLevelOneReaches() {
        Game.Load(Scenes.Board);
        // The save marks level1 and level2 Beaten and sets security level 1 and midnight; 60
        // frames let the reloaded scene apply it.
        var data = new SaveGameData { fileName = "saveGame", credits = 1234, securityLevel = 1, midnight = true };
        data.inventory.Add("Guru");
        data.nodeStates.Add(new SerialNodeState { name = "level1", state = NodeState.Beaten, convoState = ConvoState.Primed });
        data.nodeStates.Add(new SerialNodeState { name = "level2", state = NodeState.Beaten, convoState = ConvoState.Viewed });
        SaveUtil.WriteSave(data);
        Engine.LoadSceneNow(Scenes.Board);
        Engine.Run(60);
        map = Game.Get<NetMapManager>();
        // reachability is taken from the scene's states, where level 1 is not beaten yet
        Assert.Equal(NodeState.Hidden, map.GetNodeByName("shop1").nodeState);
        Assert.Equal(NodeState.Beaten, map.GetNodeByName("level2").nodeState);
        // level2 is the second security node
        Assert.Equal(2, Game.Get<SaveManager>().GetPlayerSecurityLevel());
        // Credits, inventory and midnight come from the save, and level1's Primed conversation
        // runs its usual variant and is then marked Viewed.
        Assert.Equal("Credits: 1234", Game.Field<GameObject>(map, "_creditsObj").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal("Guru", Object.FindObjectOfType<PlayerUnitInventory>().GetComponentInChildren<BaseUnitImageScrollViewScript>().baseUnitSO.name);
        Assert.Equal("level1 usual", PixelCrushers.DialogueSystem.DialogueSystemTrigger.started[^1]);
        Assert.Equal(ConvoState.Viewed, map.GetNodeByName("level1").convoState);
        Assert.True(map.IsMidnight());
        Game.NoExceptions();
    }

    [Fact]
    public void SelectingANodeShowsItAndMovesTheCameraInsideTheMap() {
        Map();
        var level2 = map.GetNodeByName("level2");
        // Once level2 is locked and selected, the tooltip shows its name, its reward of 800 and
        // the locked sprite. Its button is disabled, and the short rattle sound plays.
        level2.Lock();
        Game.ClickNode(level2);
        Assert.Equal("level2", Text("_nodeTooltip"));
        Assert.Equal("reward: 800", Game.Field<GameObject>(map, "_nodeTooltipSubtitle").GetComponent<TMPro.TMP_Text>().text);
        Assert.Same(Game.Field<Sprite>(map, "_lockedSprite"), Game.Field<GameObject>(map, "_nodeTooltip").GetComponentInChildren<UnityEngine.UI.Image>().sprite);
        Assert.False(Game.Field<GameObject>(map, "_nodeTooltip").GetComponentInChildren<UnityEngine.UI.Button>().interactable);
        Assert.Same(Game.Get<SoundManager>().rattleshort, Sounds()[^1]);
        // the camera moves to the node, which lies inside the map's bounds
        var cam = Game.Get<TopLevelGameManager>().camera3D.transform.position;
        // The camera ends at (0, 4), checked to three decimal places.
        Assert.Equal(0f, cam.x, 3);
        Assert.Equal(4f, cam.y, 3);
        // The popup's play button follows the node: disabled for the locked level2 and enabled
        // after level1 is selected, while cancel stays enabled.
        var popup = Game.Field<LevelInfoPopupScript>(map, "_levelInfoPopupScript");
        Assert.True(popup.gameObject.activeSelf);
        Assert.False(Game.Field<UnityEngine.UI.Button>(popup, "_playButton").interactable);
        Assert.True(Game.Field<UnityEngine.UI.Button>(popup, "_cancelButton").interactable);
        Game.ClickNode(map.GetNodeByName("level1"));
        Assert.Equal("Level 1", Text("_nodeTooltip"));
        Assert.True(Game.Field<UnityEngine.UI.Button>(popup, "_playButton").interactable);
        Game.ClickNode(level2);
        // Selecting level2 again gives its node the company's available-selected sprite.
        Assert.Same(level2.company.availableSelectedSprite, level2.GetComponentInChildren<SpriteRenderer>().sprite);

        var hq = map.GetNodeByName("masterShop");
        hq.gameObject.SetActive(true);
        // before holds the clip count ahead of the hover, so Sounds()[before] is the first clip
        // the hover plays: entry 1 of the map's node-select clips.
        var before = Sounds().Count;
        hq.gameObject.SendMessage("OnMouseEnter");
        Assert.True(hq.isHovered);
        Assert.Same(Game.Field<System.Collections.Generic.List<AudioClip>>(map, "_nodeSelectAudios")[1], Sounds()[before]);

        // Cancelling closes the popup and makes the map interactive again, although it was
        // switched off just before.
        map.SetInteractable(false);
        map.OnClickNodeCancel();
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(map.IsInteractable());

        // a node without a viz script drops its hover lift when clicked
        var level1 = map.GetNodeByName("level1");
        // With _nodeVizScript set to null, a hover, a click and a mouse exit must leave the node
        // where it started.
        Scenes.Set(level1, "_nodeVizScript", null);
        var at = level1.transform.position;
        level1.gameObject.SendMessage("OnMouseEnter");
        Game.ClickNode(level1);
        level1.gameObject.SendMessage("OnMouseExit");
        Assert.Equal(at, level1.transform.position);
        Game.NoExceptions();
    }

    [Fact]
    public void KeysDragAndScrollMoveTheMapCamera() {
        Map();
        var cam = Game.Get<TopLevelGameManager>().camera3D;
        map.SetInteractable(true);
        // Worked numbers: holding W for 120 frames ends at y = 36/2 - 135/16 = 18 - 8.4375 =
        // 9.5625, one orthographic size below 18. After E zooms out to 135/8 = 16.875, the same
        // rule gives 18 - 16.875 = 1.125, and one scroll step returns the size to 135/16.
        Input.SetKey(KeyCode.W, true);
        Engine.Run(120);
        Input.SetKey(KeyCode.W, false);
        Assert.Equal(36 / 2f - 135 / 16f, cam.transform.position.y, 3);
        // The button is held for one frame at x 1000, then the mouse moves 100 pixels right, and
        // the camera's x ends below zero.
        Input.mousePosition = new Vector3(1000, 500, 0);
        Input.SetMouseButton(0, true);
        Engine.Step();
        Input.mousePosition = new Vector3(1100, 500, 0);
        Engine.Step();
        Input.SetMouseButton(0, false);
        Engine.Step();
        Assert.True(cam.transform.position.x < 0);
        Input.SetKey(KeyCode.E, true);
        Engine.Step();
        Input.SetKey(KeyCode.E, false);
        Engine.Run(30);
        Assert.Equal(135 / 8f, cam.orthographicSize, 3);
        Assert.Equal(36 / 2f - 135 / 8f, cam.transform.position.y, 3);
        Input.mouseScrollDelta = new Vector2(0, 1);
        Engine.Step();
        Input.mouseScrollDelta = Vector2.zero;
        Engine.Run(30);
        Assert.Equal(135 / 16f, cam.orthographicSize, 3);
        Game.NoExceptions();
    }

    [Fact]
    public void TheLoadingScreenShowsTheCompanyAndItsBackdrop() {
        Map();
        var hq = map.GetNodeByName("DisarrayHQ");
        // The node is given a company loaded from Resources, whose name and motto then appear on
        // the loading screen.
        hq.company = Resources.Load<CompanySO>("Companies/Disarray");
        hq.duringBattleConvo = "hq battle";
        hq.Unlock();
        Game.ClickNode(hq);
        map.OnClickPlayLevel();
        var loading = Object.FindObjectOfType<BattleLoadingScript>();
        Assert.Equal("DISARRAY", Game.Field<TMPro.TMP_Text>(loading, "_companyName").text);
        Assert.Equal("Midnight is coming.", Game.Field<TMPro.TMP_Text>(loading, "_motto").text);
        // with dynamic backgrounds, a company without a live board shows its static backdrop
        Assert.False(Game.Field<GameObject>(map, "_prerenderImage").activeSelf);
        Assert.Same(hq.company.backDrop, Game.Field<GameObject>(map, "_boardGameBackdropImage").GetComponent<SpriteRenderer>().sprite);
        // Switching dynamic backgrounds off and playing again shows the prerendered image.
        // Proceeding then starts the node's battle conversation and leaves the map view.
        Game.Field<UnityEngine.UI.Toggle>(Game.Get<TopLevelGameManager>().pauseMenu, "_dynamicBackgrounds").isOn = false;
        map.OnClickPlayLevel();
        Assert.True(Game.Field<GameObject>(map, "_prerenderImage").activeSelf);
        map.OnClickBattleLoadProceed();
        Engine.Run(5);
        Assert.Equal("hq battle", PixelCrushers.DialogueSystem.DialogueSystemTrigger.started[^1]);
        Assert.False(Game.Get<TopLevelGameManager>().IsMapView());
        Game.NoExceptions();
    }

    [Fact]
    public void ADefeatAtTheHQAtMidnightPrimesItsConversation() {
        Map();
        var hq = map.GetNodeByName("DisarrayHQ");
        hq.Unlock();
        // Starting from Dormant, a defeat outside midnight leaves the state Dormant and writes no
        // save. After ToggleNightfall, with no frames run, the same defeat primes the conversation
        // and saves.
        hq.convoState = ConvoState.Dormant;
        Game.ClickNode(hq);
        map.OnMatchEnded(false, 0);
        Assert.Equal(ConvoState.Dormant, hq.convoState);
        Assert.False(SaveUtil.DoesSaveExist("saveGame"));
        map.ToggleNightfall();
        map.OnMatchEnded(false, 0);
        Assert.Equal(ConvoState.Primed, hq.convoState);
        Assert.True(SaveUtil.DoesSaveExist("saveGame"));
        Game.NoExceptions();
    }

    [Fact]
    public void AShopSellsOnlyWhatTheCreditsCoverAndClosingPlaysItsExit() {
        Map();
        // Worked numbers: 500 credits cover Hack but not Turbo, and buying Hack leaves 200, so it
        // cost 300. The save's inventory grows from the 4 units the inventory test lists to 5.
        Game.Get<SaveManager>().AddPlayerCredits(500);
        var shop1 = map.GetNodeByName("shop1");
        shop1.Unlock();
        // With the conversation already Viewed, opening the shop runs its usual variant, and the
        // dialog skip button reads Close.
        shop1.convoState = ConvoState.Viewed;
        Game.ClickNode(shop1);
        map.OnClickPlayLevel();
        Engine.Run(3);
        // once visited, the usual conversation with a Close button
        Assert.Equal("shop1 usual", PixelCrushers.DialogueSystem.DialogueSystemTrigger.started[^1]);
        Assert.Equal("Close", Game.Field<GameObject>(Game.Get<TopLevelGameManager>(), "_dialogSkipButton").GetComponentInChildren<TMPro.TMP_Text>(true).text);
        var shop = Object.FindObjectOfType<ShopScrollViewScript>();
        var entries = shop.GetComponentsInChildren<BaseUnitImageScrollViewScript>();
        Assert.Equal(new[] { "Hack", "Turbo" }, entries.Select(e => e.baseUnitSO.name));
        var buy = Game.Field<GameObject>(shop, "buyButton").GetComponent<UnityEngine.UI.Button>();
        entries[1].OnClickUnitSelected();
        Assert.False(buy.interactable);
        entries[0].OnClickUnitSelected();
        Assert.True(buy.interactable);
        buy.onClick.Invoke();
        Assert.Equal(200, Game.Get<SaveManager>().GetPlayerCredits());
        // After the purchase the buy button is disabled again and the credits label and alert show
        // the result. The map stays non-interactive until the shop is closed, which starts its
        // exit conversation.
        Assert.False(buy.interactable);
        Assert.Equal(5, SaveUtil.LoadSave("saveGame").inventory.Count);
        Assert.Equal("Credits: 200", Game.Field<GameObject>(map, "_creditsObj").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal("acquired Hack", Object.FindObjectOfType<AlertPopupScript>().message.text);
        Assert.False(map.IsInteractable());
        map.OnClickCloseShopButton();
        Assert.Equal("shop1 exit", PixelCrushers.DialogueSystem.DialogueSystemTrigger.started[^1]);
        Game.NoExceptions();
    }

    [Fact]
    public void NodesShowTheirStateAndAHiddenNodeCannotBeClickedUntilUnhidden() {
        Map();
        var level1 = map.GetNodeByName("level1");
        Assert.Same(level1.company.availableSprite, level1.GetComponentInChildren<SpriteRenderer>().sprite);
        var shop1 = map.GetNodeByName("shop1");
        // shop1 starts hidden: its object is inactive and clicking it opens no popup until
        // UnHideAndMoveToNode activates it.
        Assert.False(shop1.gameObject.activeSelf);
        Game.ClickNode(shop1);
        Assert.False(Game.Field<LevelInfoPopupScript>(map, "_levelInfoPopupScript").gameObject.activeSelf);
        map.UnHideAndMoveToNode("shop1");
        Assert.True(shop1.gameObject.activeSelf);
        Game.NoExceptions();
    }

    [Fact]
    public void NodesPlayTheirFirstVisitConversationUntilBeatenAndTheHQIsViewedOnlyOnceBeaten() {
        Map();
        var level1 = map.GetNodeByName("level1");
        // Before level1 is beaten its conversation is the first-visit variant, and after Beaten it
        // is the usual one.
        level1.RunConversation();
        Assert.Equal("level1 first visit", PixelCrushers.DialogueSystem.DialogueSystemTrigger.started[^1]);
        level1.Beaten();
        level1.RunConversation();
        Assert.Equal("level1 usual", PixelCrushers.DialogueSystem.DialogueSystemTrigger.started[^1]);
        // a won level runs its conversation once, so none stays primed ahead of the HQ's
        Engine.Run(2);
        // Winning level2 through the dev button and then cancelling runs its usual conversation
        // within 3 frames.
        Game.ClickNode(map.GetNodeByName("level2"));
        map.OnClickWinLevelDevMode();
        map.OnClickNodeCancel();
        Engine.Run(3);
        Assert.Equal("level2 usual", PixelCrushers.DialogueSystem.DialogueSystemTrigger.started[^1]);
        var hq = map.GetNodeByName("DisarrayHQ");
        hq.Unlock();
        // A Primed HQ conversation blocks the map for the 2 frames it takes, and with the HQ not
        // beaten its state stays Primed afterwards.
        hq.convoState = ConvoState.Primed;
        map.CheckAndRunPrimedConversations();
        Assert.False(map.IsInteractable());
        Engine.Run(2);
        Assert.True(map.IsInteractable());
        Assert.Equal(ConvoState.Primed, hq.convoState);
        Game.NoExceptions();
    }

    [Fact]
    public void NightfallLeavesOnlyTheHQClickableUntilItIsLifted() {
        Map();
        map.GetNodeByName("DisarrayHQ").Unlock();
        // Nightfall plays disarrayNoise at once and reaches midnight within 40 frames. level1's
        // collider is then off while the HQ's stays on, until the lift ends midnight and level1's
        // collider is enabled again.
        map.ToggleNightfall();
        Assert.Same(Game.Get<SoundManager>().disarrayNoise, Sounds()[^1]);
        Engine.Run(40);
        Assert.True(map.IsMidnight());
        map.SetInteractable(true);
        Assert.False(map.GetNodeByName("level1").GetComponent<Collider>().enabled);
        Assert.True(map.GetNodeByName("DisarrayHQ").GetComponent<Collider>().enabled);
        map.SuperphreakLiftsMidnightIfStillUp();
        Engine.Run(40);
        Assert.False(map.IsMidnight());
        Assert.True(map.GetNodeByName("level1").GetComponent<Collider>().enabled);
        Game.NoExceptions();
    }

    [Fact]
    public void NodeStatesCascadeAndBeatenNeverGoesBack() {
        Map();
        var level1 = map.GetNodeByName("level1");
        // Cascade: beating level1 makes level2 Available and shop1 reachable, but not the HQ.
        // Unlock and UnlockLevel1 leave a Beaten node Beaten, and hiding level1 hides shop1 too.
        level1.Beaten();
        Assert.Equal(NodeState.Available, map.GetNodeByName("level2").nodeState);
        Assert.True(map.IsReachable(map.GetNodeByName("shop1")));
        Assert.False(map.IsReachable(map.GetNodeByName("DisarrayHQ")));
        level1.Unlock();
        Assert.Equal(NodeState.Beaten, level1.nodeState);
        level1.Hide();
        Assert.Equal(NodeState.Hidden, map.GetNodeByName("shop1").nodeState);
        map.UnlockLevel1();
        Assert.Equal(NodeState.Beaten, level1.nodeState);
        map.UnHideAndMoveToNode("shop1");
        map.UnHideAndMoveToNode("DisarrayHQ");
        // Unhiding restores shop1 as Available but the HQ only as Locked.
        Assert.Equal(NodeState.Available, map.GetNodeByName("shop1").nodeState);
        Assert.Equal(NodeState.Locked, map.GetNodeByName("DisarrayHQ").nodeState);
        map.SetNodeBeaten("level2");
        Assert.Equal(NodeState.Beaten, map.GetNodeByName("level2").nodeState);
        Game.NoExceptions();
    }

    [Fact]
    public void DevToolsWinTheSelectedLevelAndGiveUnitsAndSecurityLevels() {
        Map();
        Game.Get<InGameEditor>().OnClickToggleDevMode(true);
        var level2 = map.GetNodeByName("level2");
        level2.Unlock();
        Game.ClickNode(level2);
        // A dev-mode win of level2 makes the HQ Available and pays level2's reward of 800, the
        // figure its tooltip shows in the selection test.
        map.OnClickWinLevelDevMode();
        Assert.Equal(NodeState.Beaten, level2.nodeState);
        Assert.Equal(NodeState.Available, map.GetNodeByName("DisarrayHQ").nodeState);
        Assert.Equal(800, Game.Get<SaveManager>().GetPlayerCredits());
        map.GivePlayerUnitToInventory(Resources.Load<BaseUnitSO>("Units/Vampyr"));
        Assert.Contains("Vampyr", SaveUtil.LoadSave("saveGame").inventory);
        map.SetSecurityLevelAndPopup(3);
        Assert.Equal(3, Game.Get<SaveManager>().GetPlayerSecurityLevel());
        // Sorting the two alert texts makes the check independent of their order; 30 frames later
        // the camera has moved to the master shop at x = 8.
        Assert.Equal(new[] { "acquired Security Level 3", "acquired Vampyr" }, Object.FindObjectsOfType<AlertPopupScript>().Select(p => p.message.text).OrderBy(t => t));
        map.MoveToNode("masterShop");
        Engine.Run(30);
        Assert.Equal(8f, Game.Get<TopLevelGameManager>().camera3D.transform.position.x, 3);
        Game.NoExceptions();
    }

    [Fact]
    public void TheInventoryListsByTierThenNameWithCounts() {
        Map();
        var inventory = Object.FindObjectOfType<PlayerUnitInventory>();
        var entries = inventory.GetComponentsInChildren<BaseUnitImageScrollViewScript>();
        // Expected order is tier descending, then name by ordinal comparison. The starting
        // inventory has 4 units in 3 entries, and the Seeker, owned twice, shows x2 in its second
        // text.
        Assert.Equal(new[] { "Hack", "Seeker", "Slingshot" }.OrderByDescending(n => Resources.Load<BaseUnitSO>("Units/" + n).tier).ThenBy(n => n, System.StringComparer.Ordinal), entries.Select(e => e.baseUnitSO.name));
        var seeker = entries.First(e => e.baseUnitSO.name == "Seeker");
        Assert.Equal("x2", seeker.GetComponentsInChildren<TMPro.TMP_Text>()[1].text);
        // Selecting an entry shows that unit in the map's unit info panel.
        seeker.OnClickUnitSelected();
        Assert.Equal("Seeker", Game.Field<TMPro.TMP_Text>(Game.Field<GameObject>(map, "_unitInfo").GetComponent<UnitInfoScript>(), "_name").text);
        Game.NoExceptions();
    }
}

public class CampaignModTests {
    /// <summary>
    /// Folder under Game.DataDir that holds mod_config.txt and one folder per campaign.
    /// </summary>
    static string Campaigns => System.IO.Path.Combine(Game.DataDir, "Campaigns");

    [Fact]
    public void ACampaignOverridesTheNodesItNamesAndIsKeptInTheSave() {
        Game.Load(Scenes.Board);
        Assert.Equal("", JsonUtility.FromJson<ModConfig>(System.IO.File.ReadAllText(System.IO.Path.Combine(Campaigns, "mod_config.txt"))).active_campaign);
        // No campaign is active at the start. The Heist folder and its NodeConfigs subfolder are
        // created, with one file overriding level1 and one giving shop1 a single item.
        var folder = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Campaigns, "Heist", "NodeConfigs")).FullName;
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "a.json"), "{\"levelName\":\"level1\",\"levelDisplayName\":\"The Vault\",\"reward\":42,\"companyIdentifier\":\"Pharmhaus\"}");
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "b.json"), "{\"levelName\":\"shop1\",\"shopItems\":[{\"unitIdentifier\":\"Guru\",\"price\":5}]}");
        var map = Game.Get<NetMapManager>();
        map.ChangeCampaign("Heist");
        var level1 = map.GetNodeByName("level1");
        // Only the named fields change, and level1 keeps security level 1. The company appears
        // under its display name in capitals, shop1 gets the subtitle buy programs, and the
        // campaign name is written to the save.
        Assert.Equal(("The Vault", 42, "PHARMHAUS", 1), (level1.levelDisplayName, level1.reward, level1.company.displayName, level1.securityLevel));
        var shop = map.GetNodeByName("shop1");
        Assert.Equal(("Guru", 5, "buy programs"), (shop.shopItems.Single().unit.name, shop.shopItems[0].price, shop.subtitle));
        Assert.Equal("Heist", SaveUtil.LoadSave("saveGame").campaignName);

        // a single NetMapConfig.json
        System.IO.File.WriteAllText(System.IO.Path.Combine(Campaigns, "Heist", "NetMapConfig.json"), "{\"nodes\":[{\"levelName\":\"level2\",\"securityLevel\":4,\"nodeType\":\"shop\"}]}");
        // After the reload, the NetMapConfig.json entry applies to level2, and level1 shows Level
        // 1 instead of the NodeConfigs name The Vault.
        Engine.LoadSceneNow(Scenes.Board);
        Engine.Run(2);
        map = Game.Get<NetMapManager>();
        Assert.Equal((4, NodeType.Shop), (map.GetNodeByName("level2").securityLevel, map.GetNodeByName("level2").nodeType));
        Assert.Equal("Level 1", map.GetNodeByName("level1").levelDisplayName);

        // Clearing overrides returns to the Default campaign; choosing an unknown campaign creates
        // its folder and leaves level2 at security level 2 as a battle.
        map.ClearCampaignOverrides();
        Assert.Equal("Default", map.GetActiveCampaignIdentifier());
        map.ChangeCampaign("Unknown");
        Assert.True(System.IO.Directory.Exists(System.IO.Path.Combine(Campaigns, "Unknown")));
        // a campaign without overrides leaves the nodes as the scene holds them
        Assert.Equal((2, NodeType.Battle), (map.GetNodeByName("level2").securityLevel, map.GetNodeByName("level2").nodeType));
        Game.NoExceptions();
    }
}

public class MenuTests {
    [Fact]
    public void NewGamesTakeTheNextFreeNameAndTheLoadListOpensASave() {
        Game.Load(Scenes.Menu);
        var menu = Game.Get<NightfallMenuManager>();
        SaveUtil.WriteSave(new SaveGameData { fileName = "saveGame", progress = 40 });
        // Because saveGame is taken, the new game is named saveGame1; a second launch with an
        // empty name leaves lastPlayedSave at saveGame1.
        menu.newGameScript.inputField.text = "saveGame";
        menu.CreateNewSaveGameAndLaunch();
        Assert.Equal("saveGame1", PlayerPrefs.GetString("lastPlayedSave"));
        Engine.LoadSceneNow(Scenes.Menu);
        menu = Game.Get<NightfallMenuManager>();
        menu.newGameScript.inputField.text = "";
        menu.CreateNewSaveGameAndLaunch();
        Assert.Equal("saveGame1", PlayerPrefs.GetString("lastPlayedSave"));

        Engine.LoadSceneNow(Scenes.Menu);
        var load = Object.FindObjectOfType<LoadSaveGamesModal>();
        // The first slot lists saveGame with its progress of 40 shown as 40%, and clicking it
        // opens the Board scene and records it as the last played save.
        load.LoadContent();
        var slot = load.content.GetComponentInChildren<LoadSlotScript>();
        Assert.Equal(("saveGame", "40%"), (slot.title.text, slot.description.text));
        slot.OnClick();
        Engine.Run(2);
        Assert.Equal(Scenes.Board, Engine.activeScene);
        Assert.Equal("saveGame", PlayerPrefs.GetString("lastPlayedSave"));
        Game.NoExceptions();
    }

    [Fact]
    public void SettingsOpenAndTheBoardScenePreloadsUntilActivated() {
        Game.Load(Scenes.Menu);
        var menu = Game.Get<NightfallMenuManager>();
        menu.OpenSettings();
        Assert.True(menu.settingsMenu.IsOpen());
        // The toggle is switched off and the Close button's onClick run; since GetInt's default is
        // 1, reading 0 shows the setting was stored.
        Game.Field<UnityEngine.UI.Toggle>(menu.settingsMenu, "_dynamicBackgrounds").isOn = false;
        menu.settingsMenu.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.name == "Close").onClick.Invoke();
        Assert.False(menu.settingsMenu.IsOpen());
        Assert.Equal(0, PlayerPrefs.GetInt("dynamicBackgrounds", 1));
        // Preloading leaves the Menu scene active after 3 frames; the switch to Board comes once
        // the SetBoardSceneActive coroutine has run for 10 frames.
        menu.PreloadBoardScene();
        Engine.Run(3);
        Assert.Equal(Scenes.Menu, Engine.activeScene);
        menu.StartCoroutine(menu.SetBoardSceneActive());
        Engine.Run(10);
        Assert.Equal(Scenes.Board, Engine.activeScene);
        Game.NoExceptions();
    }
}
