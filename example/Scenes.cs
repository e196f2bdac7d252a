/*
 * Registers one builder per scene name with EngineHost, and each builder creates its scene in
 * code: game objects, their components, field values and button listeners. The small helpers make
 * an object, add a component to it, label it, wire a button or set a field by name through
 * reflection, and the scene builders combine them. Room builds both room scenes and differs only
 * by game name and parameter count, and Parameter adds one control per setting. Objects made under
 * an inactive Prefabs object are stored in template fields such as RowPrefab, cardPrefab and
 * imagePrefab.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds each scene in code, as its Unity scene would hold it: the objects, components,
/// serialized fields and button targets. Art is blank placeholders.
/// </summary>
public static class Scenes {
    public static void RegisterAll() {
        EngineHost.Register("Login", Login);
        EngineHost.Register("Lobby", Lobby);
        // Room("Take5", 2) sets GameScene to "Take5" and builds Players and Cards controls, while
        // Room("Poker", 3) builds Players, EndScore and DiceSides, so the game names passed here
        // must match the game scenes registered below.
        EngineHost.Register("Take5Room", () => Room("Take5", 2));
        EngineHost.Register("PokerRoom", () => Room("Poker", 3));
        EngineHost.Register("Take5", Take5);
        EngineHost.Register("Poker", Poker);
    }

    // ---- helpers ----

    static GameObject Obj(string name, Transform parent = null, bool active = true) {
        // Every other helper rests on this one: a null parent leaves the object at the root, and
        // an object made inactive here keeps any children added under it later out of view too.
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Each call makes a new object for T instead of adding T to an existing one.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// A Text on its own new object, starting with the given text, which is empty by default.
    /// </summary>
    static Text Label(string name, Transform parent = null, string text = "") {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button Button(string name, Transform parent, UnityAction onClick) {
        var button = Add<Button>(name, parent);
        // With a null action no listener is added, so callers that want a method of a component
        // added afterwards pass null and wire the listener themselves.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// The field is made at the root and its Text sits on the same object; Login reads what was
    /// typed through this textComponent.
    /// </summary>
    static InputField Field(string name) {
        var field = Add<InputField>(name);
        field.textComponent = field.gameObject.AddComponent<Text>();
        return field;
    }

    /// <summary>Sets a private [SerializeField] field, as the scene file does.</summary>
    static void Set(object target, string field, object value) {
        // The field is found by name on the runtime type, public or not, so a misspelt name makes
        // GetField return null and SetValue then throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>
    /// The new() constraint lets this build AudioClip, Sprite and Material objects directly, with
    /// only their name set.
    /// </summary>
    static T Asset<T>(string name) where T : Object, new() {
        return new T { name = name };
    }

    /// <summary>
    /// A one-element array holding a single named clip, for the audio components' clip-array
    /// fields.
    /// </summary>
    static AudioClip[] Clips(string name) {
        return new[] { Asset<AudioClip>(name) };
    }

    /// <summary>
    /// Ten sprites where icons[i] is named "Icon i", for example icons[3] is "Icon 3"; each call
    /// builds a new set.
    /// </summary>
    static IconSet Icons() {
        var set = ScriptableObject.CreateInstance<IconSet>();
        set.icons = new Sprite[10];
        for (int i = 0; i < 10; i++) set.icons[i] = Asset<Sprite>("Icon " + i);
        return set;
    }

    /// <summary>
    /// A label named Countdown with an AudioSource holding the Tick clip; the Countdown component
    /// is added last, on that same object.
    /// </summary>
    static Countdown Countdown() {
        var countdown = Label("Countdown");
        countdown.gameObject.AddComponent<AudioSource>().clip = Asset<AudioClip>("Tick");
        return countdown.gameObject.AddComponent<Countdown>();
    }

    // ---- scenes ----

    static void Login() {
        // The LoginClient sits on the manager's object, and the login button receives the Text
        // components of the IP and Name fields, not the fields themselves.
        var manager = Add<LoginManager>("Manager");
        manager.LobbyScene = "Lobby";
        manager.gameObject.AddComponent<LoginClient>();
        var ip = Field("IP");
        var name = Field("Name");
        manager.FeedbackField = Label("Feedback");
        // Built with Obj rather than the Button helper so that the listener can be PushButton of
        // the LoginButton created first.
        var login = Obj("Login").AddComponent<LoginButton>();
        login.IPText = ip.textComponent;
        login.NameText = name.textComponent;
        login.gameObject.AddComponent<Button>().onClick.AddListener(login.PushButton);
    }

    static void Lobby() {
        // The manager holds the Login, Take5Room and PokerRoom scene names, and its LobbyClient is
        // kept as client for ListRooms and roomShower.
        var manager = Add<LobbyManager>("Manager");
        manager.LoginScene = "Login";
        manager.Take5RoomScene = "Take5Room";
        manager.PokerRoomScene = "PokerRoom";
        var client = manager.gameObject.AddComponent<LobbyClient>();
        var toggle = Add<Toggle>("Public");
        // Both create buttons share the one Public toggle, and each is given a null action so its
        // listener can target the CreateRoomButton added after it.
        var take5 = Button("CreateTake5", null, null).gameObject.AddComponent<CreateRoomButton>();
        var poker = Button("CreatePoker", null, null).gameObject.AddComponent<CreateRoomButton>();
        take5.PublicToggle = poker.PublicToggle = toggle;
        take5.GetComponent<Button>().onClick.AddListener(take5.CreateTake5Room);
        poker.GetComponent<Button>().onClick.AddListener(poker.CreatePokerRoom);
        var code = Field("Code");
        var join = Obj("Join").AddComponent<EnterRoom>();
        join.textInput = code;
        join.gameObject.AddComponent<Button>().onClick.AddListener(join.PushButton);
        // This button calls LobbyClient.ListRooms on the manager's object directly.
        Button("ListRooms", null, client.ListRooms);

        // Rooms starts inactive; ShowRooms.Show and Hide switch it on and off, and both code lists
        // are its children, so their buttons appear and disappear with it.
        var rooms = Obj("Rooms", null, false);
        var shower = client.roomShower = rooms.AddComponent<ShowRooms>();
        shower.Take5List = Obj("Take5Rooms", rooms.transform).transform;
        shower.PokerList = Obj("PokerRooms", rooms.transform).transform;
        var close = Button("CloseRooms", rooms.transform, null).gameObject.AddComponent<ShowHideUIElement>();
        close.TargetElement = (RectTransform)rooms.transform;
        close.GetComponent<Button>().onClick.AddListener(() => close.Show(false));
        manager.FeedbackField = Label("Feedback");

        // Prefabs is inactive, so the RoomButton under it stays hidden, while ShowRooms.AddButtons
        // instantiates copies under the lists and writes each code into buttonText, the Text on
        // the button's own object.
        var prefabs = Obj("Prefabs", null, false);
        var roomButton = Obj("RoomButton", prefabs.transform).AddComponent<EnterRoom>();
        roomButton.buttonText = roomButton.gameObject.AddComponent<Text>();
        roomButton.gameObject.AddComponent<Button>().onClick.AddListener(roomButton.PushButton);
        shower.RoomButtonPrefab = roomButton;
    }

    /// <summary>
    /// One IconSet is built here and shared by the manager and the IconSelector, so both see the
    /// same ten sprites.
    /// </summary>
    static void Room(string game, int numParameters) {
        var manager = Add<RoomManager>("Manager");
        manager.LobbyScene = "Lobby";
        manager.GameScene = game;
        manager.LoginScene = "Login";
        manager.numParameters = numParameters;
        manager.iconSet = Icons();
        manager.gameObject.AddComponent<RoomClient>();
        manager.gameObject.AddComponent<AudioSource>().clip = Asset<AudioClip>("Player joined");
        manager.RoomText = Label("RoomText");
        manager.PlayerList = Label("PlayerList");
        manager.feedback = Add<ShowFeedback>("Tip");
        manager.feedback.feedbackText = manager.feedback.gameObject.AddComponent<Text>();
        // StartButton keeps the Start object itself, and Start and Leave call the manager's
        // methods directly.
        manager.StartButton = Button("Start", null, manager.StartGame).gameObject;
        Button("Leave", null, manager.LeaveRoom);

        var prefabs = Obj("Prefabs", null, false);
        // PlaceIcon gets a PlayerIcon image template, and the selector gets the Icon image's
        // RectTransform, whose Button calls DetectClick.OnButtonClick on the same object.
        manager.iconPlacer = Add<PlaceIcon>("PlayerIcons");
        manager.iconPlacer.imagePrefab = Add<Image>("PlayerIcon", prefabs.transform);
        var selector = Add<IconSelector>("Icons");
        selector.iconSet = manager.iconSet;
        var icon = Add<Image>("Icon", prefabs.transform);
        var detect = icon.gameObject.AddComponent<DetectClick>();
        icon.gameObject.AddComponent<Button>().onClick.AddListener(detect.OnButtonClick);
        selector.imagePrefab = icon.rectTransform;

        // Players is index 0 in both rooms; Take5 adds Cards at 1, and Poker adds EndScore at 1
        // and DiceSides at 2, which gives the counts 2 and 3 passed in from RegisterAll.
        Parameter("Players", 0, "SetNumPlayers", "InvalidNumPlayers");
        // Any game name other than "Take5" gets the Poker settings.
        if (game == "Take5") {
            Parameter("Cards", 1, "SetNumCards", "InvalidNumCards");
        } else {
            Parameter("EndScore", 1, "SetEndScore", "InvalidEndScore");
            Parameter("DiceSides", 2, "SetDiceSides", "InvalidDiceSides");
        }
    }

    /// <summary>
    /// Each control stores its index, the two packet names and a value Text on its own object, plus
    /// down and up buttons named after it.
    /// </summary>
    static void Parameter(string name, int index, string outPacket, string errorPacket) {
        var parameter = Add<SetParameter>(name);
        parameter.ParameterIndex = index;
        parameter.OutPacketName = outPacket;
        parameter.ErrorPacketName = errorPacket;
        parameter.valueText = parameter.gameObject.AddComponent<Text>();
        // The lambdas capture this call's parameter, so each pair of buttons changes only its own
        // control, by -1 or +1.
        parameter.DownButton = Button(name + "Down", null, () => parameter.ChangeValue(-1)).gameObject;
        parameter.UpButton = Button(name + "Up", null, () => parameter.ChangeValue(1)).gameObject;
    }

    /// <summary>
    /// The discard pile and play point are empty child transforms, and the name and score labels
    /// and the icon image are children too; cardPrefab is the card template passed in.
    /// </summary>
    static PlayerInfo Player(string name, Transform parent, CardUI cardPrefab) {
        var player = Add<PlayerInfo>(name, parent);
        player.DiscardPile = Obj("DiscardPile", player.transform).transform;
        player.PlayPoint = Obj("PlayPoint", player.transform).transform;
        player.cardPrefab = cardPrefab;
        player.NameText = Label("Name", player.transform);
        player.ScoreText = Label("Score", player.transform);
        player.Icon = Add<Image>("Icon", player.transform);
        return player;
    }

    /// <summary>
    /// The client on the Game object holds the three scene names, followed by the clip arrays, an
    /// AudioSource, an IconSet of its own and a Countdown.
    /// </summary>
    static void Take5() {
        var manager = Add<Take5GameManager>("Game");
        var client = manager.gameObject.AddComponent<Take5Client>();
        client.LoginScene = "Login";
        client.LobbyScene = "Lobby";
        client.RoomScene = "Take5Room";
        var audio = manager.gameObject.AddComponent<AudioFeedback>();
        audio.knor = Clips("Take row");
        audio.cardSound = Clips("Card");
        audio.selectRow = Clips("Select row");
        audio.shuffle = Clips("Shuffle");
        manager.gameObject.AddComponent<AudioSource>();
        manager.icons = Icons();
        Countdown();

        var prefabs = Obj("Prefabs", null, false);
        // The card template, hidden under Prefabs, carries MoveTo, a Collider, a front Canvas
        // holding the value label, a border renderer with its material, red as its select colour,
        // and a Point image template.
        var card = Add<CardUI>("Card", prefabs.transform);
        card.gameObject.AddComponent<MoveTo>();
        card.gameObject.AddComponent<Collider>();
        card.CardFront = Add<Canvas>("Front", card.transform);
        card.CardText = Label("Value", card.CardFront.transform);
        card.borderRenderer = Add<MeshRenderer>("Border", card.transform);
        card.borderRenderer.material = Asset<Material>("Card border");
        card.SelectColor = Color.red;
        card.ImagePrefab = Add<Image>("Point", prefabs.transform).gameObject;

        // The row template carries MoveTo, a Collider, green as its select colour and a background
        // renderer, and the Board keeps its GameObject as RowPrefab.
        var row = Add<RowManager>("Row", prefabs.transform);
        row.gameObject.AddComponent<MoveTo>();
        row.gameObject.AddComponent<Collider>();
        row.SelectColor = Color.green;
        Add<MeshRenderer>("Background", row.transform).material = Asset<Material>("Row");
        var board = Add<BoardManager>("Board");
        board.RowPrefab = row.gameObject;

        // Set writes these by name through reflection, so each string must match a field on
        // Take5GameManager exactly; PlayerInfoPrefab is a player built under Prefabs, while
        // LocalPlayerInfo is built at the root.
        Set(manager, "PlayerInfoPrefab", Player("Player", prefabs.transform, card));
        Set(manager, "CardPrefab", card);
        Set(manager, "board", board);
        Set(manager, "hand", Add<PlayerHandManager>("Hand"));
        Set(manager, "LocalPlayerInfo", Player("LocalPlayer", null, card));
        Set(manager, "SelectRowUI", Label("SelectRow", null, "Choose a row to take").gameObject);
        // Label returns an active object, so the winner text is switched off before it is stored.
        var winner = Label("Winner");
        winner.gameObject.SetActive(false);
        Set(manager, "WinnerText", winner);
        Button("Leave", null, client.LeaveGame);
    }

    /// <summary>
    /// As in Take5, the client holds the three scene names and the clips sit on the Game object,
    /// while the rest builds three dice, four inactive panels, player rows, a log and a popup.
    /// </summary>
    static void Poker() {
        var manager = Add<PokerGameManager>("Game");
        var client = manager.gameObject.AddComponent<PokerClient>();
        client.LoginScene = "Login";
        client.LobbyScene = "Lobby";
        client.RoomScene = "PokerRoom";
        var audio = manager.gameObject.AddComponent<PokerAudio>();
        audio.FailSound = Clips("Fail");
        audio.SuccessSound = Clips("Success");
        audio.RollOpen = Clips("Roll open");
        audio.RollClosed = Clips("Roll closed");
        manager.gameObject.AddComponent<AudioSource>();
        Countdown();
        manager.InstructionText = Label("Instruction");

        // The same three-die array goes to RollDice, and CreateBid.numDice is also 3, so these
        // counts have to change together.
        manager.diceUI = new DieVisual[3];
        for (int i = 0; i < 3; i++) {
            var die = manager.diceUI[i] = Add<DieVisual>("Die" + i);
            die.gameObject.AddComponent<Image>();
            die.gameObject.AddComponent<Button>().onClick.AddListener(die.Click);
            Label("Face", die.transform);
        }

        manager.AcceptPanel = Obj("AcceptPanel", null, false);
        // Accept calls Accept(true) and Call calls Accept(false), and only the Accept object is
        // kept on the manager.
        manager.AcceptButton = Button("Accept", manager.AcceptPanel.transform, () => manager.Accept(true)).gameObject;
        Button("Call", manager.AcceptPanel.transform, () => manager.Accept(false));

        // The select panel is the RollDice object itself, and its Roll and RollHidden buttons call
        // Roll(false) and Roll(true).
        var roll = Obj("SelectPanel", null, false).AddComponent<RollDice>();
        manager.SelectPanel = roll.gameObject;
        roll.dice = manager.diceUI;
        Button("Roll", roll.transform, () => roll.Roll(false));
        Button("RollHidden", roll.transform, () => roll.Roll(true));

        var bid = Obj("BidPanel", null, false).AddComponent<CreateBid>();
        manager.BidPanel = bid.gameObject;
        bid.numDice = 3;
        bid.valueDisplay = Label("BidValue", bid.transform);
        // Nine buttons named 1 to 9, where each AddBidDigit holds its own digit (the object named
        // 4 has value 4); no button gives 0.
        for (int digit = 1; digit <= 9; digit++) {
            var add = Add<AddBidDigit>(digit.ToString(), bid.transform);
            add.value = digit;
            add.gameObject.AddComponent<Button>().onClick.AddListener(add.SubmitDigit);
        }
        Button("Bid", bid.transform, bid.SubmitBid);

        manager.OkPanel = Obj("OkPanel", null, false);
        Button("Ok", manager.OkPanel.transform, manager.EndWaitState);

        // PlayerPanel starts active, and the row template stays hidden under Prefabs with a
        // background Image, icon, name, score and an IconSet of its own.
        manager.PlayerPanel = Obj("PlayerPanel");
        var prefabs = Obj("Prefabs", null, false);
        var playerRow = Add<SetPlayerInfo>("PlayerRow", prefabs.transform);
        playerRow.gameObject.AddComponent<Image>();
        playerRow.Icon = Add<Image>("Icon", playerRow.transform);
        playerRow.Name = Label("Name", playerRow.transform);
        playerRow.Score = Label("Score", playerRow.transform);
        playerRow.Icons = Icons();
        manager.PlayerRowPrefab = playerRow.gameObject;

        // The Logger writes into a Text on its own object and is given 8 as MaxLines; the popup
        // starts inactive.
        manager.Log = Add<Logger>("Log");
        manager.Log.LogPanel = manager.Log.gameObject.AddComponent<Text>();
        manager.Log.MaxLines = 8;
        manager.popup = Add<MessagePopup>("Popup");
        manager.popup.text = manager.popup.gameObject.AddComponent<Text>();
        manager.popup.gameObject.SetActive(false);
    }
}
