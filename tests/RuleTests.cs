/*
 * Checks game rules against a freshly built scene. Each test calls Start to rebuild it, then
 * drives it with console commands, key presses and direct calls on the GameManager singleton.
 * Results are read from what "show" prints, from captured console output, or from the singleton's
 * own members.
 */
using System.Linq;
using System.Threading.Tasks;
using Steamworks.Data;
using UnityEngine;
using Xunit;
using static Session;

// The rules, branches and error paths that the jobs rest on.
public class RuleTests
{
    /// <summary>
    /// Game is an expression-bodied property, so each access reads GameManager.instance again and
    /// gets the instance created by the latest Start.
    /// </summary>
    static GameManager Game => GameManager.instance;

    [Fact]
    public void StartGameWorksOnlyForTheHostOnlyWithASceneNameAndOnlyOnce()
    {
        Start();
        // Nobody hosts yet, so this call must leave the scene on Menu.
        Game.StartGame("Game");
        Assert.Contains("scene Menu", Run("show"));
        Host();
        // Even for the host, an empty scene name is refused.
        Game.StartGame("");
        Assert.Contains("scene Menu", Run("show"));
        Game.StartGame("Game");
        // A second StartGame after the scene has changed is ignored, so the scene stays Game
        // rather than Other.
        Game.StartGame("Other");
        Assert.Contains("scene Game", Run("show"));
    }

    [Fact]
    public void TheLobbyListKeepsTheFirstCardOfAClientAndRemovesCardsBySteamId()
    {
        Start();
        Host();
        Bob();
        // Key 0 already holds Alice's card, so adding Mallory under the same key keeps Alice.
        Game.AddPlayerToDictionary(0, "Mallory", 9);
        Assert.Equal("Alice", Game.playerInfo[0].GetComponent<NetworkPlayer>().steamName);
        // Cards are removed by Steam id, not by client id, so removing 1 finds nothing and the
        // count stays 2.
        Game.RemovePlayerFromDictionary(1);
        Assert.Equal(2, Game.playerInfo.Count);
        // Bob's Steam id comes from Session.Bob, so this removes him and leaves only key 0 and a
        // single card.
        Game.RemovePlayerFromDictionary(76561198000000002);
        Assert.Equal(new ulong[] { 0 }, Game.playerInfo.Keys);
        Assert.Single(GameObject.FindGameObjectsWithTag("PlayerCard"));
    }

    [Fact]
    public void PlayersAreReadyOnlyWhenThereAreSomeAndAllAreReady()
    {
        Start();
        Assert.False(Game.CheckIfPlayersAreReady());
        Host();
        Bob();
        // A Tab press and one frame are not enough on their own, because Bob has not reported
        // ready yet.
        Run("keys Tab", "frames 1");
        Assert.False(Game.CheckIfPlayersAreReady());
        Run("rpc NetworkManager IsTheClientReadyServerRPC true 1");
        Assert.True(Game.CheckIfPlayersAreReady());
        Run("rpc NetworkManager IsTheClientReadyServerRPC false 1");
        // Once a client takes back its ready state, the start button no longer appears in the show
        // output.
        Assert.DoesNotContain("StartButton at", Run("show StartButton"));
    }

    [Fact]
    public void AvatarTexturesScaleTheChannelsAndFlipTheRows()
    {
        // The 1x2 RGBA image has row 0 = 255,0,51,255 and row 1 = 0,102,0,0. Each byte is divided
        // by 255, so 51 becomes 0.2 and 102 becomes 0.4. Rows are flipped, so image row 0 lands at
        // texture y=1.
        var image = new Image { Width = 1, Height = 2, Data = new byte[] { 255, 0, 51, 255, 0, 102, 0, 0 } };
        foreach (var convert in new System.Func<Image, Texture2D>[] { GameManager.GetTextureFromImage, SteamManager.GetTextureFromImage })
        {
            Texture2D texture = convert(image);
            Assert.Equal(new UnityEngine.Color(1, 0, 0.2f, 1), texture.GetPixel(0, 1));
            Assert.Equal(new UnityEngine.Color(0, 0.4f, 0, 0), texture.GetPixel(0, 0));
        }
    }

    [Fact]
    public void NoMonsterIsDrawnWithoutPlayers()
    {
        Start();
        Assert.Contains("[Error] No players in playerInfo dictionary.", Capture(Game.MonsterManager));
    }

    [Fact]
    public void InvisibilityTogglesOnlyForItsOwnerAndOnlyForTheMonster()
    {
        Start();
        Host();
        Bob();
        // Space is pressed and then released, with a frame after each. Alice is not the monster,
        // so she stays visible.
        Run("keys Space", "frames 1", "keys", "frames 1");
        Assert.Equal("False", Field("Alice", "isInvisible"));
        // Bob becomes the monster, but the key acts on the host's own player, so Bob is left
        // unchanged.
        GameObject.FindObjectsOfType<Monster>().First(m => m.name == "Bob").isMonster = true;
        Run("keys Space", "frames 1", "keys", "frames 1");
        Assert.Equal("False", Field("Bob", "isInvisible"));
        GameObject.FindObjectsOfType<Monster>().First(m => m.name == "Alice").isMonster = true;
        Run("keys Space", "frames 1", "keys", "frames 1");
        Assert.Equal("True", Field("Alice", "isInvisible"));
    }

    [Fact]
    public void TheNpcChasesTheFirstPlayerInsideUntilAllHaveLeft()
    {
        Start();
        Host();
        Transform alice = GameObject.FindGameObjectWithTag("PlayerCamera").transform.parent, avatar = MenuScene.menuAvatar.transform;
        alice.position = new Vector3(-6, 0, 6);
        Run("frames 1");
        avatar.position = new Vector3(-10, 0, 10);
        Run("frames 1");
        alice.position = Vector3.zero;
        Run("frames 10");
        Assert.Equal("MenuAvatar", Field("NPC", "targetTransfrom"));
        Assert.Equal("True", Field("NPC", "isPlaying"));
        avatar.position = new Vector3(10, 0, -10);
        Run("frames 1");
        Assert.Equal("False", Field("NPC", "isPlaying"));
        // Field stops at the first comma, so a printed vector "(-8.00, ..." yields only "(-8.00".
        Assert.Equal("(-8.00", Field("NPC", "destination"));
    }

    [Fact]
    public void BodyPartsMoveToTheMaskedLayerButAnEmptyMaskIsRefused()
    {
        Start();
        Host();
        Assert.Equal(LayerMask.NameToLayer("OnlyMonster"), GameObject.FindObjectsOfType<PlayerCameraIngnor>().First().gameObject.layer);
        var part = new GameObject("Part").AddComponent<PlayerCameraIngnor>();
        // A new part has no mask, so Hide warns and the part keeps layer 0.
        Assert.Contains("[Warning] Invalid layer index", Capture(part.Hide));
        Assert.Equal(0, part.gameObject.layer);
    }

    [Fact]
    public async Task JoiningALobbyThatIsMissingOrFullStaysOnTheMenu()
    {
        Start();
        Assert.Contains("DoesntExist", Run("zone Connect", "frames 1"));
        // A lobby with room for one member is filled by its creator, so joining it reports Full.
        NetworkManagerController.instance.invitedLobby = (await Steamworks.SteamMatchmaking.CreateLobbyAsync(1)).Value;
        NetworkManagerController.instance.invitedLobby.SetJoinable(true);
        Assert.Contains("Full", Capture(NetworkManagerController.instance.JoinInvited));
        Assert.Equal("IsNothing", Field("NetworkManager", "_UserGameState"));
        Assert.Equal("False", Field("NetworkManager", "IsClient"));
    }
}
