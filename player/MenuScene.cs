// Builds the objects that the game's scene would hold, with the real classes of src/ and their
// fields set as the Inspector would set them. Prefabs sit under an inactive holder, outside the
// scene, and never wake.
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class MenuScene
{
    /// <summary>
    /// The avatar in the menu scene. It has no NetworkObject, so Program.LocalPlayer never finds it
    /// in its search, and it falls back to it instead.
    /// </summary>
    public static GameObject menuAvatar;

    public static void Build()
    {
        // ground is a layer index, while onlyMonster and groundMask are masks with only that
        // layer's bit set: a layer index of 9 would give the mask 512.
        int ground = LayerMask.NameToLayer("Ground"), onlyMonster = 1 << LayerMask.NameToLayer("OnlyMonster");
        LayerMask groundMask = 1 << ground;
        Add<Camera>(Make("MenuCamera", null, 0, 1, -10, "MainCamera"));

        var prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        var card = Make("PlayerCard", prefabs, tag: "PlayerCard");
        var ready = Make("Ready", card);
        ready.SetActive(false);
        // playerName is a private field of NetworkPlayer, and Add can set it because it also binds
        // non-public fields.
        Add<NetworkPlayer>(card, "readyImage", ready, "playerName", Text("Name", card));
        var invite = Make("InviteCard", prefabs);
        Add<TextMeshProUGUI>(invite);
        Add<RawImage>(Make("Picture", invite));
        Add<Button>(Make("JoinButton", invite));
        // The player prefab is made here, under the inactive holder, so it can be handed to the
        // NetworkManager below as PlayerPrefab.
        GameObject player = Player(prefabs, groundMask, onlyMonster);

        var canvas = Make("Canvas");
        var menu = Make("MenuPage", canvas);
        Add<SteamManager>(menu, "playerPicture", Add<RawImage>(Make("SteamAvatar", menu)), "playerName", Text("SteamName", menu), "playerSteamID", Text("SteamId", menu));
        var version = Text("Version", menu);
        var quit = Add<Button>(Make("QuitButton", menu));
        var lobby = Make("LobbyPage", canvas);
        var playerList = Make("PlayerList", lobby);
        var startButton = Make("StartButton", lobby);
        // The Button is added before the object is hidden. GameManager gets the GameObject itself,
        // and the click handler below goes on this Button.
        var start = Add<Button>(startButton);
        startButton.SetActive(false);
        lobby.SetActive(false);
        var inviteList = Make("InviteList", canvas);
        var mainUI = Make("MainUI", canvas);
        mainUI.SetActive(false);
        var chat = Text("Chat", canvas);
        var fps = Text("FPS", canvas);
        var sample = Make("DropdownSample", canvas);
        // The value -1 on the placeholder dropdown means no option is chosen. The other dropdown
        // keeps its default of 0, the first option.
        var dropdowns = Add<DropdownSample>(sample, "text", Text("DropdownText", sample),
            "dropdownWithoutPlaceholder", Add<TMP_Dropdown>(Make("Dropdown", sample)),
            "dropdownWithPlaceholder", Add<TMP_Dropdown>(Make("DropdownWithPlaceholder", sample), "value", -1));
        Add<Button>(Make("DropdownButton", sample)).onClick.AddListener(dropdowns.OnButtonClick);

        var manager = Make("NetworkManager");
        var network = Add<NetworkManager>(manager);
        network.NetworkConfig.NetworkTransport = Add<UnityTransport>(manager);
        // The Netcode here instantiates this prefab for each client that starts or connects, and
        // sets its owner to that client's id.
        network.NetworkConfig.PlayerPrefab = player;
        Add<NetworkManagerController>(manager);
        var game = Add<GameManager>(manager, "lobbyPage", lobby, "menuPage", menu, "playerList", playerList, "playerCard", card,
            "versionText", version, "startButton", startButton, "inviteList", inviteList, "inviteCard", invite, "mainUI", mainUI);
        quit.onClick.AddListener(game.Quit);
        // A lambda, because StartGame takes the scene name and a UnityAction takes no arguments.
        start.onClick.AddListener(() => game.StartGame("Game"));
        Add<NetworkTransmission>(manager);
        Add<ChatManager>(manager, "chatText", chat);
        Add<LightManager>(manager);
        Add<GameConfig>(manager, "fpsText", fps);
        Add<GlitchManager>(manager, "mat", new Material { name = "Glitch" }, "noiseAmount", 0.4f, "glitchStrength", 0.6f, "scanLinesStrength", 0.8f);

        menuAvatar = Make("MenuAvatar", null, 8, 0, -8, "Player");
        // With the default height of 2 and the center one unit up, its box spans from the avatar's
        // feet to two units above them.
        Add<CharacterController>(menuAvatar, "radius", 0.4f, "center", new Vector3(0, 1, 0));
        var avatarCamera = Make("AvatarCamera", menuAvatar, 0, 1.9f, 0);
        Add<Camera>(avatarCamera);
        Add<PlayerMovement>(menuAvatar, "groundCheck", Make("GroundCheck", menuAvatar).transform, "groundMask", groundMask,
            "crouchCheck", Make("CrouchCheck", menuAvatar, 0, 2, 0).transform);
        // The light starts off and isActive starts false, so the first flashlight toggle turns it
        // on.
        Add<NetworkPlayerConfig>(menuAvatar, "flashLight", Add<Light>(Make("Flashlight", avatarCamera), "enabled", false));
        Add<Animator>(menuAvatar);

        // Centred half a unit down with a height of 1, the floor's top face lies at y 0, and it
        // reaches from -20 to 20 on x and z.
        var floor = Make("Floor", null, 0, -0.5f, 0);
        floor.layer = ground;
        Add<BoxCollider>(floor, "size", new Vector3(40, 1, 40));
        Door("Door", 0, false);
        Door("LockedDoor", 4, true);
        var npc = Make("NPC", null, -8, 0, 8);
        Add<NPC>(npc);
        // spawn is its own object at the NPC's starting point, so it does not move when the NPC
        // does.
        Add<NPC_Controller>(npc, "spawn", Make("NpcSpawn", null, -8, 0, 8).transform, "_effectSource", Add<AudioSource>(npc), "_effectClip", new AudioClip { name = "Chase" });
        Add<NavMeshAgent>(npc);
        // A 6 by 2 by 6 trigger one unit up: it reaches 3 units each way on x and z, and from y 0
        // to 2.
        Add<BoxCollider>(npc, "isTrigger", true, "center", new Vector3(0, 1, 0), "size", new Vector3(6, 2, 6));
        for (int i = 1; i <= 2; i++)
        {
            var light = Make("Light" + i, null, i * 8 - 12, 3, 0, "PlayerLight");
            Add<Light>(light);
            Add<LightPlus>(light);
        }
        Add<BillBoardEffect>(Make("Billboard", null, 0, 2, 10), "lockX", true);
        foreach (MenuManager.NetwordType type in System.Enum.GetValues(typeof(MenuManager.NetwordType)))
        {
            // Each enum value v sits at z = -15 + 4v, so value 0 is at -15 and value 1 at -11, and
            // the 2-unit boxes stay apart.
            var trigger = Make(type + "Trigger", null, -15, 0, -15 + 4 * (int)type);
            Add<MenuManager>(trigger, "networkType", type, "maxPlayer", 4);
            Add<BoxCollider>(trigger, "isTrigger", true, "center", new Vector3(0, 1, 0), "size", new Vector3(2, 2, 2));
        }
    }

    static GameObject Player(GameObject prefabs, LayerMask groundMask, int onlyMonster)
    {
        var player = Make("Player", prefabs, tag: "Player");
        Add<NetworkObject>(player);
        var controller = Add<CharacterController>(player, "radius", 0.4f, "center", new Vector3(0, 1, 0));
        var camera = Make("PlayerCamera", player, 0, 1.9f, 0, "PlayerCamera");
        // ~onlyMonster clears only the OnlyMonster bit, so this camera draws every layer except
        // that one.
        Add<Camera>(camera, "cullingMask", ~onlyMonster);
        Add<CameraLook>(camera, "playerTransform", player.transform);
        var interaction = Add<InteractionController>(camera);
        var body = Make("Body", player);
        var ignored = new List<PlayerCameraIngnor>();
        // The int is cast to LayerMask because reflection's SetValue applies no user-defined
        // conversion, and it would reject an int on a LayerMask field.
        foreach (var part in new[] { "Head", "Torso" }) ignored.Add(Add<PlayerCameraIngnor>(Make(part, body), "ignoreMask", (LayerMask)onlyMonster));
        var monsterCanvas = Make("MonsterCanvas", player);
        monsterCanvas.SetActive(false);
        Add<PlayerController>(player, "SteamNameText", Text("SteamNameText", player), "controller", controller, "playerCamera", camera,
            "interactionController", interaction, "groundCheck", Make("GroundCheck", player).transform, "groundMask", groundMask, "ingnorList", ignored);
        Add<NetworkPlayerConfig>(player, "flashLight", Add<Light>(Make("Flashlight", camera), "enabled", false));
        Add<Monster>(player, "character", body, "monsterCanvas", monsterCanvas, "abilityActivationText", Text("AbilityText", monsterCanvas));
        return player;
    }

    static void Door(string name, float x, bool locked)
    {
        var door = Make(name, null, x, 0, 3, "Interactable");
        // With center 1.25 and height 2.5, the box stands from y 0 to 2.5 at the door's position.
        Add<BoxCollider>(door, "center", new Vector3(0, 1.25f, 0), "size", new Vector3(1.5f, 2.5f, 0.2f));
        Add<Animator>(door);
        Add<NetworkDoor>(door, "isLocked", locked);
        // The Netcode here spawns every scene NetworkObject that is not a player when the network
        // starts, so each door's NetworkObject is spawned then.
        Add<NetworkObject>(door);
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent?.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static TextMeshProUGUI Text(string name, GameObject parent) => Add<TextMeshProUGUI>(Make(name, parent));

    // Adds a component and sets its fields, private ones too, from name and value pairs.
    static T Add<T>(GameObject go, params object[] fields) where T : Component, new()
    {
        T component = go.AddComponent<T>();
        // Values go in unconverted, so each must already have the field's type, as 0.4f does for a
        // float. A name GetField cannot find, including a private field of a base class, makes the
        // call throw.
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        return component;
    }
}
