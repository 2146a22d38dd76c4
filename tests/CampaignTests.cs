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
        Game.Get<InGameEditor>().OnClickToggleDevMode(true);
        Game.ClickNode(map.GetNodeByName("masterShop"));
        map.OnClickPlayLevel();
        Engine.Run(2);
        var shop = Object.FindObjectOfType<ShopScrollViewScript>();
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
        Assert.False(map.IsInteractable());
        Engine.Run(3);
        Assert.Equal("shop1 visit", PixelCrushers.DialogueSystem.DialogueSystemTrigger.started[^1]);
        Assert.True(map.IsInteractable());
        Assert.Equal(ConvoState.Viewed, shop.convoState);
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
        Game.NoExceptions();
    }
}
