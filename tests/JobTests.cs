/*
 * Drives the game headless through Session's commands. Each test starts the scene with Start,
 * often hosts with Host or adds a second player with Bob, and feeds typed commands to Run, which
 * returns their text output, log lines included. It reads component values with Field, which gives
 * them as text, with strings quoted, null as "null" and an empty dictionary as "{}". Key presses
 * follow one pattern: "keys X", a frame, then "keys" to release, because GetKeyDown fires only on
 * the first frame a key is held, so a later press needs a frame without it.
 */
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Session;

// One test a job, each driving the start's own scene with the start's commands.
public class JobTests
{
    [Fact]
    public void HostingOpensTheLobbyWithTheHostsPlayer()
    {
        Start();
        Host();
        Assert.Equal("IsHost", Field("NetworkManager", "_UserGameState"));
        Assert.NotEqual("null", Field("NetworkManager", "currentLobby"));
        Assert.Contains("LobbyPage at", Run("show LobbyPage"));
        Assert.DoesNotContain("MenuPage at", Run("show MenuPage"));
        Assert.Equal("False", Field("MenuCamera", "enabled"));
        // The host owns client id 0, while a player who joins is expected to get 1.
        Assert.Equal("0", Field("Alice", "OwnerClientId"));
    }

    [Fact]
    public void InvitesAreListedWithAvatarsAndTheOldestDroppedAtTheFourth()
    {
        Start();
        Run("invite Bob 76561198000000002", "invite Carol 76561198000000003", "invite Dave 76561198000000004");
        // With three invites every card is kept, Bob's included.
        Assert.Contains("\"Bob\"", Run("show InviteCard(Clone)"));
        Run("invite Erin 76561198000000005");
        string cards = Run("show InviteCard(Clone)");
        Assert.DoesNotContain("\"Bob\"", cards);
        Assert.Contains("\"Erin\"", cards);
        // After the fourth invite only three avatar pictures are left, each with a 64x64 texture.
        Assert.Equal(3, Regex.Matches(Run("show Picture"), "texture=64x64").Count);
    }

    [Fact]
    public void JoiningFromAnInvitesButtonOrTheConnectZone()
    {
        // Both ways to join run on a fresh scene each, and both must end with this player as
        // client 1 in the lobby.
        foreach (string join in new[] { "click Bob", "zone Connect" })
        {
            Start();
            Run("invite Bob 76561198000000002", join, "frames 1");
            Assert.Equal("IsClient", Field("NetworkManager", "_UserGameState"));
            Assert.Equal("1", Field("Alice", "OwnerClientId"));
            Assert.Contains("LobbyPage at", Run("show LobbyPage"));
        }
        // A friend whose avatar Steam can't give still gets a working card.
        Start();
        Run("invite Zed 5", "frames 1", "click Zed", "frames 1");
        Assert.Equal("IsClient", Field("NetworkManager", "_UserGameState"));
    }

    [Fact]
    public void LeavingReturnsToTheMenu()
    {
        Start();
        Host();
        Bob();
        // Leaving must undo every trace of the lobby: the state, the player list, the lobby
        // handle, the chat and the player objects.
        Run("zone Disconnect", "frames 1");
        Assert.Equal("IsNothing", Field("NetworkManager", "_UserGameState"));
        Assert.Equal("{}", Field("NetworkManager", "playerInfo"));
        Assert.Equal("null", Field("NetworkManager", "currentLobby"));
        Assert.Equal("\"\"", Field("Chat", "text"));
        Assert.Contains("MenuPage at", Run("show MenuPage"));
        // The output of the three commands must hold no "at", which the line of any object found
        // would carry, so none of the three may remain.
        Assert.DoesNotContain("at", Run("show Alice", "show Bob", "show PlayerCard(Clone)"));
    }

    [Fact]
    public void TheLobbyListsNamesAndNamesThePlayerObjects()
    {
        Start();
        Host();
        Bob();
        Run("frames 1");
        // Each name tag shows its player's name, and Bob's player object is the one owned by
        // client 1.
        string names = Run("show Name");
        Assert.Contains("\"Alice\"", names);
        Assert.Contains("\"Bob\"", names);
        Assert.Equal("1", Field("Bob", "OwnerClientId"));
        Assert.Contains("\"Bob\"", Run("show SteamNameText"));
    }

    [Fact]
    public void ReadyingUpWithTabShowsTheStartButtonOnceAllAreReady()
    {
        Start();
        Host();
        Bob();
        // One Tab press readies the host, but while the other player isn't ready the start button
        // stays hidden.
        Run("keys Tab", "frames 1", "keys", "frames 1");
        Assert.Contains("Ready at", Run("show Ready"));
        Assert.DoesNotContain("StartButton at", Run("show StartButton"));
        // This server RPC readies the other player, so all are ready and the start button shows.
        Run("rpc NetworkManager IsTheClientReadyServerRPC true 1");
        Assert.Contains("StartButton at", Run("show StartButton"));
    }

    [Fact]
    public async Task StartingTheGameDrawsTheMonsterAndClosesTheLobby()
    {
        Start();
        Host();
        // With only the host in the lobby one ready press is enough to start, and the host becomes
        // the monster.
        Run("keys Tab", "frames 1", "keys", "click StartButton", "frames 1");
        Assert.Contains("scene Game", Run("show MainUI"));
        Assert.Contains("MainUI at", Run("show MainUI"));
        Assert.Equal("True", Field("Alice", "isAlive"));
        Assert.Equal("Demon", Field("Alice", "_state"));
        Assert.Equal("True", Field("Alice", "isMonster"));
        Assert.Contains("MonsterCanvas at", Run("show MonsterCanvas"));
        // A culling mask of -1 has every bit set, so the player camera draws all layers.
        Assert.Equal("-1", Field("PlayerCamera", "cullingMask"));
        // The lobby refuses a new join once the game has started.
        Assert.Equal(Steamworks.Data.RoomEnter.NotAllowed, await NetworkManagerController.instance.currentLobby.Value.Join());
    }

    [Fact]
    public void ChatShowsTheNoticesAndARemotePlayersMessage()
    {
        Start();
        Host();
        Bob();
        Run("rpc NetworkManager IWishToSendAChatServerRPC \"hi all\" 1");
        // Both join notices and the message each end in a newline, and Field shows the text quoted
        // with the newlines escaped.
        Assert.Equal("\"Alice has joined\\nBob has joined\\nBob: hi all\\n\"", Field("Chat", "text"));
    }

    [Fact]
    public void WalkingRunningCrouchingAndStandingUp()
    {
        Start();
        Transform avatar = MenuScene.menuAvatar.transform;
        Run("keys W", "frames 10");
        // Assert.Equal with a precision of 3 rounds both values to three decimal places before
        // comparing them.
        Assert.Equal(-7, avatar.position.z, 3);
        Run("keys W LeftShift", "frames 11");
        Assert.Equal("True", Field("MenuAvatar", "isRunning"));
        // Running for 11 frames carries the avatar on from z -7 to -5.3.
        Assert.Equal(-5.3, avatar.position.z, 3);
        // Releasing every key for a frame before LeftControl makes the crouch a fresh press.
        Run("keys", "frames 1", "keys LeftControl", "frames 1");
        Assert.Equal("True", Field("MenuAvatar", "isCrouching"));
        Assert.Equal("0.8", Field("MenuAvatar", "height"));
        // Letting go of LeftControl stands the avatar up again and sends the stand trigger.
        Run("keys", "frames 1");
        Assert.Equal("False", Field("MenuAvatar", "isCrouching"));
        Assert.Equal("\"trStand\"", Field("MenuAvatar", "lastTrigger"));
        // Running off the floor's edge and letting go of the run key in the air ends the run.
        Run("keys D LeftShift", "frames 80", "keys D", "frames 1", "keys A", "frames 60");
        Assert.Equal("False", Field("MenuAvatar", "isRunning"));
        // Crouching must still work after the run ended in the air.
        Run("keys LeftControl", "frames 1");
        Assert.Equal("True", Field("MenuAvatar", "isCrouching"));
    }

    [Fact]
    public void LookingAroundAndFreeingTheCursor()
    {
        Start();
        Host();
        // One frame of mouse movement 45 across and -10 up must turn the camera to 20 degrees
        // pitch and 90 yaw.
        Run("frames 1", "mouse 45 -10", "frames 1");
        Assert.Contains("cursor Locked", Run("show"));
        // Assert.Equal on Vector3 goes through its Equals, which allows a distance of 1e-5, so
        // float rounding in eulerAngles does not fail it.
        Assert.Equal(new Vector3(20, 90, 0), GameObject.FindGameObjectWithTag("PlayerCamera").transform.rotation.eulerAngles);
        // Holding LeftControl frees the cursor again.
        Run("keys LeftControl", "frames 1");
        Assert.Contains("cursor None", Run("show"));
    }

    [Fact]
    public void TheFlashlightTurnsOnAndOffAfterItsCooldown()
    {
        Start();
        // The first press turns the light on. The second, one frame later, is ignored while the
        // cooldown runs.
        Run("keys F", "frames 1", "keys", "frames 1");
        Assert.Equal("True", Field("Flashlight", "enabled"));
        Run("keys F", "frames 1", "keys", "frames 1");
        Assert.Equal("True", Field("Flashlight", "enabled"));
        // After 100 more frames the cooldown has passed, and F turns the light off.
        Run("frames 100", "keys F", "frames 1");
        Assert.Equal("False", Field("Flashlight", "enabled"));
    }

    [Fact]
    public void ADoorOpensAndClosesWithEWhileTheLockedOneStaysShut()
    {
        Start();
        Host();
        // Fifteen frames of walking forward come before E opens the door.
        Run("keys W", "frames 15", "keys E", "frames 1", "keys");
        Assert.Equal("True", Field("Door", "isOpen"));
        // Waiting 100 frames lets the next E count, and closing sends the close trigger.
        Run("frames 100", "keys E", "frames 1", "keys");
        Assert.Equal("False", Field("Door", "isOpen"));
        Assert.Equal("\"trClose\"", Field("Door", "lastTrigger"));
        // Walking right to the second door and pressing E only logs the locked message, which Run
        // returns with its output.
        string log = Run("frames 100", "keys D", "frames 40", "keys E", "frames 1");
        Assert.Contains("Door is locked!", log);
        Assert.Equal("False", Field("LockedDoor", "isOpen"));
    }

    [Fact]
    public void TheMonstersInvisibilityFlickersTheLightsGlitchesTheOthersAndHidesTheBody()
    {
        Start();
        Host();
        // Space, pressed once in the game, makes the monster invisible, hides its body and
        // switches the lights off.
        Run("keys Tab", "frames 1", "keys", "click StartButton", "frames 1", "keys Space", "frames 1", "keys");
        Assert.Equal("True", Field("Alice", "isInvisible"));
        Assert.DoesNotContain("Body at", Run("show Body"));
        Assert.Equal("False", Field("Light1", "enabled"));
        // Thirteen frames later the lights are back on.
        Run("frames 13");
        Assert.Equal("True", Field("Light1", "enabled"));
        // Connecting client 1 and calling the client RPC on its player object sets the glitch
        // noise on the material to 0.4.
        Run("connect 1", "rpc Player(Clone) InvisibleModeClientRPC");
        Assert.Contains("_NoiseAmount=0.4", Field("NetworkManager", "mat"));
    }

    [Fact]
    public void AKilledPlayerNoLongerMoves()
    {
        Start();
        Host();
        // After the kill RPC, ten frames of W must leave the camera at z 0.
        Run("rpc Alice kill_ServerRPC", "keys W", "frames 10");
        Assert.Equal("Dead", Field("Alice", "_state"));
        Assert.Equal(0, GameObject.FindGameObjectWithTag("PlayerCamera").transform.position.z);
    }

    [Fact]
    public void TheNpcChasesAPlayerWithItsSoundAndReturns()
    {
        Start();
        Host();
        // After 50 frames of walking left and forward and 10 more at rest, the NPC plays its sound
        // and targets Alice.
        Run("keys A W", "frames 50", "keys", "frames 10");
        Assert.Equal("True", Field("NPC", "isPlaying"));
        Assert.Equal("Alice", Field("NPC", "targetTransfrom"));
        Assert.NotEqual("(-8.00", Field("NPC", "destination"));
        // Walking away and then waiting 300 frames lets the NPC stop and return to (-8, 0, 8).
        Run("keys S", "frames 150", "keys", "frames 300");
        Assert.Equal("False", Field("NPC", "isPlaying"));
        Assert.Contains("NPC at (-8.00, 0.00, 8.00)", Run("show NPC"));
        // A chased player who leaves the game sends no exit, and the NPC still goes back.
        Run("keys W", "frames 150", "keys", "zone Disconnect", "frames 300");
        Assert.Contains("NPC at (-8.00, 0.00, 8.00)", Run("show NPC"));
    }

    [Fact]
    public void TheFpsCounterFollowsTheFrameTime()
    {
        Start();
        // After 400 frames, one frame with a step of 0.03 gives 48, which is above 1/0.03 ≈ 33, so
        // the shown rate is not that of the last frame alone.
        Run("frames 400", "frames 1 0.03");
        Assert.Equal("\"FPS: 48\"", Field("FPS", "text"));
    }

    [Fact]
    public void TheBillboardTurnsToThePlayersCamera()
    {
        Start();
        Host();
        Run("frames 1");
        // After one frame the billboard at (0, 2, 10) must be turned 180 degrees about y.
        Assert.Contains("Billboard at (0.00, 2.00, 10.00), rotation (0.00, 180.00, 0.00)", Run("show Billboard"));
    }

    [Fact]
    public void TheSteamProfileShowsOrTheNoSteamSceneLoads()
    {
        Start();
        // The profile shows the user's name, id and a 64x64 avatar. Without Steam the NoSteam
        // scene loads instead.
        Assert.Equal("\"Alice\"", Field("SteamName", "text"));
        Assert.Equal("\"76561198000000001\"", Field("SteamId", "text"));
        Assert.Equal("64x64", Field("SteamAvatar", "texture"));
        Start(steam: false);
        Assert.Contains("scene NoSteam", Run("show"));
    }

    [Fact]
    public void TheDropdownSampleShowsTheChoicesOrAnError()
    {
        Start();
        Run("click DropdownButton");
        // Clicking before any choice shows the error, and picking index 2 and index 1 lists them
        // as "2 - 1".
        Assert.Equal("\"Error: Please make a selection\"", Field("DropdownText", "text"));
        Run("pick Dropdown 2", "pick DropdownWithPlaceholder 1", "click DropdownButton");
        Assert.Equal("\"Selected values:\\n2 - 1\"", Field("DropdownText", "text"));
    }

    [Fact]
    public void QuittingResetsTheGlitchAndEnds()
    {
        Start();
        Host();
        Run("connect 1", "rpc Player(Clone) InvisibleModeClientRPC", "quit");
        // Quitting puts the glitch noise back to 0 and stops the program, and the quit button on a
        // fresh scene stops it too.
        Assert.Equal("Glitch {_NoiseAmount=0", Field("NetworkManager", "mat"));
        Assert.False(Program.running);
        Start();
        Run("click QuitButton");
        Assert.False(Program.running);
    }
}
