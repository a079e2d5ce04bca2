// The start's scenes: the two scenes and the prefabs of the game as the Unity editor would have
// saved them: the preloader (with the SoundManager that stays across loads) and GameScene, where
// every object, child name and field the scripts look up or read is built and every button,
// slider, dropdown and input field calls the handler the scripts offer for it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class Scenes
    {
        /// <summary>
        /// Preloader is registered first and GameScene second; Program.Main loads scene 0 right
        /// after this call.
        /// </summary>
        public static void Register()
        {
            Engine.AddScene("Preloader", BuildPreloader);
            // Each load of GameScene builds a new GameScene instance, so its fields refer only to
            // the objects of that load.
            Engine.AddScene("GameScene", () => new GameScene().Create());
        }

        static void BuildPreloader()
        {
            // SoundManager is a root object with two child sources: "Music" loops a clip of length
            // 120, and "Effects" gets no clip of its own.
            GameObject sound = Add(null, "SoundManager");
            AudioSource music = Add<AudioSource>(sound.transform, "Music");
            music.clip = Sound("BackgroundMusic", 120f);
            music.loop = true;
            AudioSource effects = Add<AudioSource>(sound.transform, "Effects");
            // The component is added only after both sources exist, and its fields are filled
            // right after it is added.
            SoundManager soundManager = sound.AddComponent<SoundManager>();
            soundManager.backGroundAudioSource = music;
            soundManager.gameplayAudioSource = effects;
            // Each effect is a separate clip with the default length of 0.5 and its own name; Show
            // prints these names in its "played" list.
            soundManager.defaultButtonSound = Sound("Button");
            soundManager.checkSound = Sound("Check");
            soundManager.callSound = Sound("Call");
            soundManager.foldSound = Sound("Fold");
            soundManager.betSound = Sound("Bet");
            soundManager.raiseSound = Sound("Raise");
            soundManager.allInSound = Sound("AllIn");
            soundManager.cardDealSound = Sound("CardDeal");
            soundManager.chipsWinSound = Sound("ChipsWin");
            soundManager.cardShuffleSound = Sound("CardShuffle");
            soundManager.tournamentCompleteSound = Sound("TournamentComplete");
            soundManager.cardFlipSound = Sound("CardFlip");
            soundManager.flopSound = Sound("Flop");
            soundManager.afterFlopSound = Sound("AfterFlop");
            soundManager.sliderSound = Sound("Slider");

            GameObject preloader = Add(null, "Preloader");
            Label(preloader.transform, "Title", "Poker");
            // The bar's stateLength is set to 2. Show prints the bar as its state's normalizedTime
            // in percent, capped at 100.
            Animator bar = Add<Animator>(preloader.transform, "LoadingBar");
            bar.stateLength = 2f;
            // The Preloader component gets its bar reference in the same step in which it is
            // added.
            preloader.AddComponent<Preloader>().loadingBarAnimator = bar;
        }
    }

    // GameScene: the managers first, then the canvas with the pages and panels, then the wiring.
    class GameScene
    {
        /// <summary>
        /// These fields hold the components made in Create so the builder methods can wire them to
        /// one another; Create assigns each field before any method that reads it runs.
        /// </summary>
        GameObject managers;
        UIManager ui;
        GameStateManager gameState;
        PlayerManager playerManager;
        CardManager cardManager;
        ChatManager chat;
        TournamentManager tournament;
        LeaderboardManager leaderboard;
        AchivementManager achievements;
        ReplayManager replays;
        LogInManager login;
        AlertManager alert;
        ConnectAndJoinRandom connect;
        GameplayUI gameplayUI;
        PotManager pot;
        PlayerRoleButtonManager roleButtons;
        Transform canvas;

        public void Create()
        {
            // All managers share the root "GameManager", so a builder can fetch one with
            // GetComponent, as MainMenu does for ImageBrowser.
            managers = Add(null, "GameManager");
            managers.AddComponent<PlayerInfo>();
            managers.AddComponent<TurnManager>();
            managers.AddComponent<PhaseManager>();
            pot = managers.AddComponent<PotManager>();
            // allPots starts as an empty list, not null.
            pot.allPots = new List<Pot>();
            managers.AddComponent<TableManager>();
            managers.AddComponent<OnBoardGameManager>();
            managers.AddComponent<CardEvaluationManager>();
            managers.AddComponent<HandEvaluationManager>();
            managers.AddComponent<InGamePlayerData>();
            roleButtons = managers.AddComponent<PlayerRoleButtonManager>();
            connect = managers.AddComponent<ConnectAndJoinRandom>();
            tournament = managers.AddComponent<TournamentManager>();
            leaderboard = managers.AddComponent<LeaderboardManager>();
            achievements = managers.AddComponent<AchivementManager>();
            replays = managers.AddComponent<ReplayManager>();
            login = managers.AddComponent<LogInManager>();
            alert = managers.AddComponent<AlertManager>();
            managers.AddComponent<ImageBrowser>();
            VideoRecorder recorder = managers.AddComponent<VideoRecorder>();
            // The video player sits on the same object as the recorder and is handed to it
            // directly.
            recorder.videoPlayer = managers.AddComponent<MobileVideoPlayer>();
            managers.AddComponent<FacebookController>();
            managers.AddComponent<GeneralSharing>();
            gameplayUI = managers.AddComponent<GameplayUI>();

            // Each networked manager gets its own root object and a fixed view id, from 1 to 4.
            gameState = View(1, "GameStateManager").AddComponent<GameStateManager>();
            // GameStateManager is the only component added to a view's observed list here; nothing
            // is added to the other three views.
            gameState.GetComponent<PhotonView>().ObservedComponents.Add(gameState);
            GameObject players = View(2, "PlayerManager");
            // The ticking source sits on the PlayerManager object; it loops a clip of length 1 and
            // is set to play on awake.
            AudioSource tick = players.AddComponent<AudioSource>();
            tick.clip = Sound("TimerTick", 1f);
            tick.loop = true;
            tick.playOnAwake = true;
            playerManager = players.AddComponent<PlayerManager>();
            GameObject cards = View(3, "CardManager");
            cardManager = cards.AddComponent<CardManager>();
            cards.AddComponent<DeckOfCards>();
            chat = View(4, "ChatManager").AddComponent<ChatManager>();

            // Pages become children of UIManager. The other panels, the player holder, the message
            // and the winner chips become children of the canvas, beside UIManager.
            canvas = Add(null, "Canvas").transform;
            ui = Add<UIManager>(canvas, "UIManager");
            ui.connectAndJoinRandom = connect;
            // defaultPageName is set through reflection, and it names the page built on the next
            // line, so the two strings must stay equal.
            Set(ui, "defaultPageName", "MainMenuPanel");

            // MainMenu must run before Shop and Friends, which look up its ShopButton and
            // InviteButton by path. If those buttons are missing, Find returns null and the
            // GetComponent call after it throws.
            MainMenu(Page("MainMenuPanel"));
            Table(Page("GamePlayUIPanel"));
            Settings(Page("SettingPanel"));
            Leaderboard(Page("LeaderboardPanel"));
            Replays(Page("ReplaysPanel"));

            // These panels hang off the canvas and start inactive, except the tournament result,
            // login and loading panels, which start active.
            BuyIn();
            Statistics();
            Achievements();
            Shop();
            Friends();
            Tournaments();
            TournamentResult();
            LoginScreen();
            ui.loadingPanel = Add(canvas, "LoadingPanel");
            Label(ui.loadingPanel.transform, "Text", "Loading...");
            Alert();
            ui.message = Label(canvas, "Message");
            WinnerChips();
        }

        static GameObject View(int id, string name)
        {
            GameObject go = Add(null, name);
            // The view id is set right after the view is added.
            go.AddComponent<PhotonView>().viewID = id;
            return go;
        }

        Transform Page(string name)
        {
            // Every page starts inactive, and each gets a UIPage component.
            UIPage page = Add<UIPage>(ui.transform, name, false);
            return page.transform;
        }

        void MainMenu(Transform page)
        {
            ui.mainMenuPanel = page.gameObject;
            ui.userName = Label(page, "UserName");
            ui.userChips = Label(page, "UserChips", "0");
            ui.playerRankText = Label(page, "Rank", "1");
            ui.profileImage = Picture(page, "ProfilePicture");
            // ImageBrowser is looked up on the managers object, so Create must add it before
            // MainMenu runs.
            Click(page, "BrowseImageButton", "Change Picture", managers.GetComponent<ImageBrowser>(), "BrowseImage");
            Click(page, "SettingsButton", "Settings", ui, "ShowSettingsPage");
            Click(page, "LeaderboardButton", "Leaderboard", leaderboard, "ShowLeaderBoard");
            Click(page, "ReplaysButton", "Replays", replays, "ShowAllVideo");
            // The same method both opens and closes: this button passes true, and the panel's
            // close button passes false. Statistics works the same way.
            Click(page, "AchievementsButton", "Achievements", achievements, "ShowAchivementPanel", true);
            Click(page, "StatisticsButton", "Statistics", ui, "ShowStatistics", true);
            // The Shop and Invite buttons get no listener here; Shop() and Friends() add one later
            // through the path lookup.
            Click(page, "ShopButton", "Shop", null, null);
            Click(page, "InviteButton", "Invite Friends", null, null);

            GameObject scroller = Add(page, "Scroller");
            scroller.AddComponent<ScrollRect>();
            ScrollerSnap snap = scroller.AddComponent<ScrollerSnap>();
            snap.scrollContent = Add(scroller.transform, "Content").transform;
            // Item i is placed at -xOffsets[i], so Tournament sits at x -400, Play at 0 and Poker
            // War at 400.
            snap.xOffsets = new[] { 400f, 0f, -400f };
            // Index 1, Play, is the starting item, and the loop below scales it to 0.9 while the
            // other two get 0.5.
            snap.currentItemIndex = 1;
            string[] items = { "TournamentTransform", "PlayButtonTransform", "PokerWarTransform" };
            string[] labels = { "Tournament", "Play", "Poker War" };
            snap.allItems = new GameObject[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                // Each button passes its own object name to ScrollerButtonClicked, so the strings
                // in items are what the handler receives.
                snap.allItems[i] = Click(snap.scrollContent, items[i], labels[i], snap, "ScrollerButtonClicked", items[i]).gameObject;
                At(snap.allItems[i], -snap.xOffsets[i], 0f);
                snap.allItems[i].transform.localScale = i == 1 ? new Vector3(0.9f, 0.9f, 1f) : new Vector3(0.5f, 0.5f, 1f);
            }
        }

        void Table(Transform page)
        {
            // The player parent is a direct child of the canvas, not of the table page.
            playerManager.allPlayerParentTransform = Add(canvas, "PlayerHolder").transform;
            // PlayerPrefab also registers the prefab as the "Player" resource.
            playerManager.playerPrefab = PlayerPrefab();
            Transform seats = Add(page, "Seats").transform;
            // Both arrays have one slot per chair, and slot i pairs with Seat(i+1) and
            // PlayerChips(i+1).
            playerManager.playerHolder = new Transform[Utils.MAX_CHAIR];
            pot.playerChips = new GameObject[Utils.MAX_CHAIR];
            Transform potPlace = Add(page, "Pot").transform;
            pot.PotValue = Label(potPlace, "PotValue", "0");
            for (int i = 0; i < Utils.MAX_CHAIR; i++)
            {
                GameObject seat = Add(seats, "Seat" + (i + 1), false);
                // Seats go round an ellipse 450 across and 300 up from the centre, starting
                // straight down at 270° and stepping 40°. Seat 1 lands at (0, -300); seat 2, at
                // 310°, lands near (289, -230).
                float angle = Mathf.Deg2Rad * (270f + 40f * i);
                At(seat, 450f * (float)System.Math.Cos(angle), 300f * (float)System.Math.Sin(angle));
                // BettingChips sits inside PlayersBetChipPosition, starts hidden and carries an
                // AmountText label. Every seat also gets a ButtonPosition at (60, 40).
                GameObject betting = Add(Add(seat.transform, "PlayersBetChipPosition").transform, "BettingChips", false);
                Label(betting.transform, "AmountText", "0");
                At(Add(seat.transform, "ButtonPosition"), 60f, 40f);
                playerManager.playerHolder[i] = seat.transform;
                pot.playerChips[i] = Add(potPlace, "PlayerChips" + (i + 1));
                // Each PlayerChips object gets one clip of length 0.5, named with the one-based
                // seat number: slot 2 gets ChipFromPlayer3ToPot.
                Clips(pot.playerChips[i], 0.5f, "ChipFromPlayer" + (i + 1) + "ToPot");
            }

            cardManager.emptyCardPrefab = CardPrefab();
            cardManager.CardDeckTransform = Add(page, "Deck").transform;
            Transform community = Add(page, "CommunityCards").transform;
            // Five community card places are laid out at x = -200, -100, 0, 100 and 200.
            cardManager.CommunityCardsTransform = new Transform[5];
            for (int i = 0; i < 5; i++)
            {
                GameObject place = Add(community, "Card" + (i + 1));
                At(place, -200f + 100f * i, 0f);
                cardManager.CommunityCardsTransform[i] = place.transform;
            }

            Transform buttons = Add(page, "RoleButtons").transform;
            // The order is dealer, small blind, big blind. All three start hidden, and only the
            // dealer's has a "D" text.
            roleButtons.playerRoleButtons = new[] { Picture(buttons, "DealerButton", false).gameObject, Picture(buttons, "SmallBlindButton", false).gameObject, Picture(buttons, "BigBlindButton", false).gameObject };
            Label(roleButtons.playerRoleButtons[0].transform, "Text", "D");

            // The table's back button is also stored on CardManager as backButtonObject.
            cardManager.backButtonObject = Click(page, "BackButton", "Back", ui, "Back").gameObject;
            ui.waitingMessage = Label(page, "WaitingMessage", "Waiting for other players");
            // The waiting message starts hidden.
            ui.waitingMessage.gameObject.SetActive(false);
            ui.tournamentTime = Label(page, "TournamentTime");
            ActionButtons(Add(page, "ActionButtons").transform);
            Chat(Add(page, "Chat").transform);
        }

        void ActionButtons(Transform panel)
        {
            // These four action buttons, like Call Any, get no persistent listener here.
            gameplayUI.CheckButton = Click(panel, "Check_Button", "CHECK", null, null);
            gameplayUI.CallButton = Click(panel, "Call_Button", "CALL", null, null);
            gameplayUI.FoldButton = Click(panel, "Fold_Button", "FOLD", null, null);
            gameplayUI.RaiseButton = Click(panel, "Raise_Button", "BET", null, null);
            // Find("Command") relies on Click naming its text child "Command".
            gameplayUI.raiseButtonCommandText = gameplayUI.RaiseButton.transform.Find("Command").GetComponent<Text>();
            gameplayUI.callAnyButton = Click(panel, "CallAny_Button", "CALL ANY", null, null);
            // Each Light and Flush child starts hidden. Check, Call and Fold get both, Call Any
            // gets only a light, and Raise gets neither.
            gameplayUI.checkButtonLight = Add(gameplayUI.CheckButton.transform, "Light", false);
            gameplayUI.callButtonLight = Add(gameplayUI.CallButton.transform, "Light", false);
            gameplayUI.foldButtonLight = Add(gameplayUI.FoldButton.transform, "Light", false);
            gameplayUI.callAnyButtonLight = Add(gameplayUI.callAnyButton.transform, "Light", false);
            gameplayUI.checkFlushLight = Add(gameplayUI.CheckButton.transform, "Flush", false);
            gameplayUI.callFlushLight = Add(gameplayUI.CallButton.transform, "Flush", false);
            gameplayUI.foldFlushLight = Add(gameplayUI.FoldButton.transform, "Flush", false);
            gameplayUI.RaiseAmountButton = Add(gameplayUI.RaiseButton.transform, "RaiseAmount");
            gameplayUI.raiseAmountText = Label(gameplayUI.RaiseAmountButton.transform, "Amount");
            // The raise slider holds whole numbers from 0 to 25, starting at 0.
            gameplayUI.RaiseAmountSlider = Range(panel, "RaiseAmountSlider", 0f, 25f, 0f);
            gameplayUI.raiseAmountSliderText = Label(gameplayUI.RaiseAmountSlider.transform, "Amount");

            // The show-or-hide pop-up starts hidden and is the only entry in popUpScreenList.
            GameObject popUp = Add(panel, "ShowOrHideCard", false);
            Label(popUp.transform, "Text", "Show your cards?");
            Click(popUp.transform, "ShowButton", "Show", gameplayUI, "ShowMyCards");
            Click(popUp.transform, "HideButton", "Hide", gameplayUI, "HideMyCards");
            gameplayUI.popUpScreenList = new List<GameObject> { popUp };
        }

        void Chat(Transform holder)
        {
            Transform window = Add(holder, "ChatWindow").transform;
            // The chat window sits 218 below its holder.
            At(window.gameObject, 0f, -218f);
            chat.InputFieldChat = Field(window, "ChatInput");
            chat.txtMessageContent = Label(window, "Messages");
            Click(window, "SendButton", "Send", chat, "Send");
            // ChatButton is placed on the holder, outside the window.
            Click(holder, "ChatButton", "Chat", chat, "ShowHideChatWindow");
            // The unread Count label is a child of the UnreadBadge picture.
            chat.messageCounterText = Label(Picture(holder, "UnreadBadge").transform, "Count", "0");
            // ChatCardsPrefab also registers the prefab as the "ChatCards" resource.
            chat.chatCards = ChatCardsPrefab();
        }

        void Settings(Transform page)
        {
            // UISettingsPage sits on the page object itself.
            UISettingsPage settings = page.gameObject.AddComponent<UISettingsPage>();
            string[] tabs = { "Sound", "About" };
            settings.allPanels = new GameObject[tabs.Length];
            settings.allButtons = new GameObject[tabs.Length];
            for (int i = 0; i < tabs.Length; i++)
            {
                // Tab i passes i to ActivatePanel. Each tab gets Active and Deactive children, and
                // each panel starts hidden. Tabs and panels share indices: Sound is 0 and About is
                // 1.
                settings.allButtons[i] = Click(page, tabs[i] + "Tab", tabs[i], settings, "ActivatePanel", i).gameObject;
                Add(settings.allButtons[i].transform, "Active");
                Add(settings.allButtons[i].transform, "Deactive");
                settings.allPanels[i] = Add(page, tabs[i] + "Panel", false);
            }
            // The music and sound toggles go into the Sound panel at index 0; the two link buttons
            // go into About at index 1.
            ui.musicButton = Toggle(settings.allPanels[0].transform, "MusicButton", "Music");
            ui.soundButton = Toggle(settings.allPanels[0].transform, "SoundButton", "Sound");
            Click(settings.allPanels[1].transform, "PrivacyButton", "Privacy Policy", settings, "OpenUrl", "https://example.com/privacy");
            Click(settings.allPanels[1].transform, "TermsButton", "Terms of Use", settings, "OpenUrl", "https://example.com/terms");
            Click(page, "CloseButton", "Close", ui, "HideSettingsPage");
        }

        static UIButtonToggle Toggle(Transform parent, string name, string label)
        {
            Button button = Click(parent, name, label, null, null);
            UIButtonToggle toggle = button.gameObject.AddComponent<UIButtonToggle>();
            // The sprites are stored On first, then Off.
            toggle.toggleSprites = new[] { Blank("On"), Blank("Off") };
            // Click got a null target, so this toggle listener is the button's only persistent
            // listener.
            button.onClick.AddPersistentListener(toggle, "OnToggleButtonClicked");
            return toggle;
        }

        void Leaderboard(Transform page)
        {
            leaderboard.leaderBoardContentHolder = Add(page, "Rows").transform;
            leaderboard.leaderBoardSearchingText = Label(page, "SearchingText", "Searching...");
            Image[] tabs = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                // The loop builds 20MinTab, 40MinTab and 60MinTab, which pass 20, 40 and 60 to
                // GetLeaderBoard.
                Button tab = Click(page, (20 * (i + 1)) + "MinTab", (20 * (i + 1)) + " Min", leaderboard, "GetLeaderBoard", 20 * (i + 1));
                tabs[i] = Picture(tab.transform, "Selected");
                // Only the first tab's Selected image starts enabled.
                tabs[i].enabled = i == 0;
            }
            leaderboard.twentyMin = tabs[0];
            leaderboard.fourtyMin = tabs[1];
            leaderboard.sixtyMin = tabs[2];
            Click(page, "CloseButton", "Close", leaderboard, "HideLeaderBoard");
            // The row prefab is registered under "LeaderBoardContent", the same name as the row
            // object.
            Resources.Add("LeaderBoardContent", LeaderboardRow());
        }

        void Replays(Transform page)
        {
            replays.replayHolder = Add(page, "Rows").transform;
            replays.searchingText = Label(page, "SearchingText", "Searching...");
            Click(page, "CloseButton", "Close", replays, "HideReplayPanel");
            // The replay row prefab is registered as the "ReplayContent" resource.
            Resources.Add("ReplayContent", ReplayRow());
        }

        void BuyIn()
        {
            GameObject panel = ui.buyinPanel = Add(canvas, "BuyinPanel", false);
            ui.buyinSlider = Range(panel.transform, "BuyinSlider", 0f, 4f, 0f);
            // Every slider change calls CalculateBuyin with false; the slider holds whole steps
            // from 0 to 4.
            ui.buyinSlider.onValueChanged.AddPersistentListener(ui, "CalculateBuyin", false);
            ui.buyinSliderChips = Label(panel.transform, "Chips");
            ui.buyinSliderBlinds = Label(panel.transform, "Blinds");
            // A persistent listener names its method by a string, so each string must match the
            // method exactly as the target declares it, spelling included.
            Click(panel.transform, "PlayButton", "Play", ui, "PlayNoramlPoker");
            Click(panel.transform, "CloseButton", "Close", ui, "HideBuinPanel");
        }

        void Statistics()
        {
            Transform panel = (ui.statisticsPanel = Add(canvas, "StatisticsPanel", false)).transform;
            ui.statisticsUserName = Label(panel, "UserName");
            ui.statisticsUserChips = Label(panel, "UserChips");
            ui.statisticsProfileImage = Picture(panel, "ProfilePicture");
            ui.playedTournament20Min = Label(panel, "Played20Min");
            ui.wonTournament20Min = Label(panel, "Won20Min");
            ui.playedTournament40Min = Label(panel, "Played40Min");
            ui.wonTournament40Min = Label(panel, "Won40Min");
            ui.playedTournament60Min = Label(panel, "Played60Min");
            ui.wonTournament60Min = Label(panel, "Won60Min");
            ui.charity = Label(panel, "Charity");
            // Closing calls the same method as the menu's Statistics button, but with false.
            Click(panel, "CloseButton", "Close", ui, "ShowStatistics", false);
        }

        void Achievements()
        {
            Transform panel = (ui.achivementPanel = Add(canvas, "AchievementPanel", false)).transform;
            achievements.starGrey = Blank("StarGrey");
            achievements.starGold = Blank("StarGold");
            // Entry i holds the first and last parts of the description for achievement type i, so
            // the order must follow the enum's order. Each item object is named after its enum
            // value.
            string[][] texts =
            {
                new[] { "Donate ", " chips to charity" }, new[] { "Invite ", " friends" }, new[] { "Reach level ", "" },
                new[] { "Watch ", " replays" }, new[] { "Host ", " tournaments" }, new[] { "Win ", " tournaments" },
                new[] { "Play ", " tournaments" }, new[] { "Win ", " chips in tournaments" }, new[] { "Win ", " cash game hands" },
                new[] { "Win ", " chips in cash games" }
            };
            achievements.allAchivements = new AchivementItem[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                AchivementItem item = Add<AchivementItem>(panel, ((AchivementManager.AchivementType)i).ToString());
                item.achivementType = (AchivementManager.AchivementType)i;
                item.desriptionFirstPart = texts[i][0];
                item.descriptionLastPart = texts[i][1];
                item.star1 = Picture(item.transform, "Star1");
                item.star2 = Picture(item.transform, "Star2");
                item.star3 = Picture(item.transform, "Star3");
                item.description = Label(item.transform, "Description");
                item.beforeComplete = Add(item.transform, "InProgress");
                // The progress slider holds whole steps from 0 to 5 inside InProgress, and the
                // Complete child starts hidden.
                item.progressBar = Range(item.beforeComplete.transform, "Progress", 0f, 5f, 0f);
                item.progressText = Label(item.beforeComplete.transform, "ProgressText");
                item.rewardsText = Label(item.beforeComplete.transform, "Reward");
                item.complete = Add(item.transform, "Complete", false);
                Label(item.complete.transform, "Text", "Completed");
                achievements.allAchivements[i] = item;
            }
            Click(panel, "CloseButton", "Close", achievements, "ShowAchivementPanel", false);
        }

        void Shop()
        {
            Transform panel = (ui.inAppPanel = Add(canvas, "InAppPanel", false)).transform;
            // chips and prices are parallel arrays: item i sells chips[i] at prices[i] under the
            // SKU "chips_" plus the count, so the first item is "chips_1000" at 0.99.
            int[] chips = { 1000, 5000, 12000, 30000 };
            float[] prices = { 0.99f, 4.99f, 9.99f, 19.99f };
            for (int i = 0; i < chips.Length; i++)
            {
                InAppItem item = Add<InAppItem>(panel, "Item" + (i + 1));
                item.sku = "chips_" + chips[i];
                item.chips = chips[i];
                item.price = prices[i];
                item.chipText = Label(item.transform, "Chips");
                item.priceText = Label(item.transform, "Price");
            }
            // Close calls SetActive(false) on the panel object itself; no script is involved.
            Click(panel, "CloseButton", "Close", ui.inAppPanel, "SetActive", false);
            // The main menu's Shop button was built without a listener, and this gives it
            // SetActive(true) on the same panel.
            canvas.Find("UIManager/MainMenuPanel/ShopButton").GetComponent<Button>().onClick.AddPersistentListener(ui.inAppPanel, "SetActive", true);

            ui.editUserPanel = Add(canvas, "EditUserPanel", false);
            // The edit-user panel holds one UserName input field.
            ui.editPanelUserName = Field(ui.editUserPanel.transform, "UserName");
        }

        // The friends the player can invite; a friend list is the Facebook SDK's, which never
        // logs in here, so the rows are the scene's own.
        void Friends()
        {
            GameObject panel = Add(canvas, "InvitePanel", false);
            // There are two rows: the first is a request and is labelled "Invite", the second is
            // labelled "Share". Their ids are "10000" followed by the one-based index.
            string[] names = { "Alex", "Sam" };
            for (int i = 0; i < names.Length; i++)
            {
                GameObject row = Add(panel.transform, "Friend" + (i + 1));
                FacebookFriendContent friend = row.AddComponent<FacebookFriendContent>();
                friend.content = Add(row.transform, "Content");
                friend.profilePicture = Picture(friend.content.transform, "Picture");
                friend.profileName = Label(row.transform, "Name", names[i]);
                friend.id = "10000" + (i + 1);
                friend.isAprequest = i == 0;
                friend.txtContentType = Label(row.transform, "Type", friend.isAprequest ? "Invite" : "Share");
                // The button's caption copies the text of the row's Type label.
                Click(row.transform, "InviteButton", friend.txtContentType.text, friend, "Invite");
            }
            Click(panel.transform, "CloseButton", "Close", panel, "SetActive", false);
            // Like the Shop button, the main menu's Invite button gets its opening listener only
            // here.
            canvas.Find("UIManager/MainMenuPanel/InviteButton").GetComponent<Button>().onClick.AddPersistentListener(panel, "SetActive", true);
        }

        void Tournaments()
        {
            Transform panel = (tournament.tournamentPanel = Add(canvas, "TournamentPanel", false)).transform;
            tournament.backButton = Click(panel, "BackButton", "Back", tournament, "Back").gameObject;

            Transform main = (tournament.mainMenu = Add(panel, "MainMenu")).transform;
            Click(main, "CreateButton", "Create", tournament, "EnterToCreateTournament");
            Click(main, "SearchButton", "Search", tournament, "SearchTournament");
            tournament.menuFooter = Add(main, "Footer");

            Transform create = (tournament.creationMenu = Add(panel, "CreationMenu", false)).transform;
            tournament.tournamentName = Field(create, "Name");
            // The field itself is passed as the listener argument, so one OnTextEndEdit handler
            // serves both the name and the description.
            tournament.tournamentName.onEndEdit.AddPersistentListener(tournament, "OnTextEndEdit", tournament.tournamentName);
            tournament.tournamentDescription = Field(create, "Description");
            tournament.tournamentDescription.onEndEdit.AddPersistentListener(tournament, "OnTextEndEdit", tournament.tournamentDescription);
            tournament.tournamentCost = Field(create, "Cost");
            // ValidateCost runs when editing of the cost ends, including when the type command
            // ends it.
            tournament.tournamentCost.onEndEdit.AddPersistentListener(tournament, "ValidateCost");
            tournament.drpGameTime = Choice(create, "GameTime");
            tournament.drpPrepTime = Choice(create, "PrepTime");
            tournament.drpMaxPlayers = Choice(create, "MaxPlayers");
            // The password toggle is a picture with an On child, whose image starts disabled, and
            // an Off child. Its Button is added directly rather than through Click, and passes the
            // toggle object to TooglePassword.
            GameObject toggle = Picture(create, "PasswordToggle").gameObject;
            Picture(toggle.transform, "On").enabled = false;
            Picture(toggle.transform, "Off");
            Label(toggle.transform, "Text", "Password");
            toggle.AddComponent<Button>().onClick.AddPersistentListener(tournament, "TooglePassword", toggle);
            Click(create, "CreateButton", "Create", tournament, "CreateTournament");

            Transform password = (tournament.passwordCreationPanel = Add(panel, "PasswordCreationPanel", false)).transform;
            tournament.createPassword = Field(password, "Password");
            tournament.reCreatePassword = Field(password, "RePassword");
            Click(password, "SetButton", "Set", tournament, "SetPassword");
            Click(password, "CancelButton", "Cancel", tournament, "CancelPassword");

            Transform charity = (tournament.charityPanel = Add(panel, "CharityPanel", false)).transform;
            tournament.charitySlider = Range(charity, "CharitySlider", 0f, 10f, 0f);
            // The charity slider holds whole steps from 0 to 10; each change calls
            // CalculateCharityChips with false.
            tournament.charitySlider.onValueChanged.AddPersistentListener(tournament, "CalculateCharityChips", false);
            tournament.charityChipsText = Label(charity, "Chips", "0");
            tournament.charityPercentageText = Label(charity, "Percent", "(0%)");
            Click(charity, "DonateButton", "Donate", tournament, "DonateChips");
            Click(charity, "SkipButton", "Skip", tournament, "AfterDonate");

            Transform search = (tournament.searchingMenu = Add(panel, "SearchingMenu", false)).transform;
            tournament.tournamentSearchName = Field(search, "SearchName");
            // The search runs on every change to the search text, not only when editing ends.
            tournament.tournamentSearchName.onValueChanged.AddPersistentListener(tournament, "SearchTournamentByName");
            tournament.tournamentContentHolder = Add(search, "Rows");
            tournament.searchingText = Label(search, "SearchingText", "Searching...");
            Click(search, "RefreshButton", "Refresh", tournament, "RefreshTournamentList");

            Transform join = (tournament.joiningMenu = Add(panel, "JoiningMenu", false)).transform;
            tournament.joiningMsg = Label(join, "Message");
            Click(join, "YesButton", "Yes", tournament, "JoinTournamentConfirm");
            // No calls the same Back method as the panel's back button.
            Click(join, "NoButton", "No", tournament, "Back");

            Transform verify = (tournament.passwordVerifyPanel = Add(panel, "PasswordVerifyPanel", false)).transform;
            tournament.searchPassword = Field(verify, "Password");
            // Both buttons pass the password field to their handler.
            Click(verify, "JoinButton", "Join", tournament, "VerifyPassword", tournament.searchPassword);
            Click(verify, "CancelButton", "Cancel", tournament, "CancelVerifyPassword", tournament.searchPassword);

            Transform timer = (tournament.timerMenu = Add(panel, "TimerMenu", false)).transform;
            tournament.timerText = Label(timer, "TimerText");
            tournament.shareButton = Click(timer, "ShareButton", "Share", tournament, "SharePassword").gameObject;

            // The row and timer prefabs are registered as resources under these names.
            Resources.Add("TournamentContent", TournamentRow());
            Resources.Add("TournamentTimer", TournamentTimerPrefab());
        }

        void TournamentResult()
        {
            // Unlike most panels here, this one is created active.
            Transform panel = (ui.tournamentResultPanel = Add(canvas, "TournamentResultPanel")).transform;
            ui.first = Label(panel, "First");
            ui.second = Label(panel, "Second");
            ui.third = Label(panel, "Third");
            Click(panel, "CloseButton", "Close", ui, "HideTournamentResult");
        }

        void LoginScreen()
        {
            GameObject panel = ui.loginPanel = Add(canvas, "LoginPanel");
            UILoginScren screen = panel.AddComponent<UILoginScren>();
            login.loginScreen = screen;
            // The log-in sub-panel starts active and the sign-up one hidden. The link and back
            // buttons pass the sub-panel's name to ShowPanel and HidePanel.
            Transform logIn = SubPanel(panel.transform, "LogInPanel", true);
            screen.emailLogIn = Field(logIn, "Email");
            screen.passwordLogIn = Field(logIn, "Password");
            // The Log In and Sign Up buttons get no listener here.
            screen.logInButton = Click(logIn, "LogInButton", "Log In", null, null);
            Click(logIn, "SignUpLink", "Create an account", screen, "ShowPanel", "SignUpPanel");
            Transform signUp = SubPanel(panel.transform, "SignUpPanel", false);
            screen.userName = Field(signUp, "UserName");
            screen.email = Field(signUp, "Email");
            screen.password = Field(signUp, "Password");
            screen.conPassword = Field(signUp, "ConfirmPassword");
            screen.signUpButton = Click(signUp, "SignUpButton", "Sign Up", null, null);
            Click(signUp, "BackButton", "Back", screen, "HidePanel", "SignUpPanel");
            // subPanels holds the log-in panel first, then the sign-up panel.
            screen.subPanels = new[] { logIn.gameObject, signUp.gameObject };
        }

        static Transform SubPanel(Transform parent, string name, bool active)
        {
            UIPanel panel = Add<UIPanel>(parent, name, active);
            // Each sub-panel gets two clips of length 0.3, enter first and exit second; only the
            // exit clip is flagged endsInactive.
            panel.anim = Clips(panel.gameObject, 0.3f, "PanelEnter", "PanelExit");
            panel.panelEnterAnimationClip = panel.anim.clips[0];
            panel.panelExitAnimationClip = panel.anim.clips[1];
            panel.panelExitAnimationClip.endsInactive = true;
            return panel.transform;
        }

        void Alert()
        {
            alert.alertPanel = Add(canvas, "AlertPanel", false);
            alert.alertText = Label(alert.alertPanel.transform, "Text");
            // OK calls SetActive(false) on the alert panel directly.
            Click(alert.alertPanel.transform, "OkButton", "OK", alert.alertPanel, "SetActive", false);
        }

        // Pot chips that fly to a winner; they start active so that their Start records where
        // they rest.
        void WinnerChips()
        {
            Transform holder = Add(canvas, "WinnerChips").transform;
            // There is one chips picture per chair, each with a ChipsAnimation, all under the
            // WinnerChips holder.
            pot.winnerChips = new GameObject[Utils.MAX_CHAIR];
            for (int i = 0; i < pot.winnerChips.Length; i++)
            {
                pot.winnerChips[i] = Picture(holder, "Chips" + (i + 1)).gameObject;
                pot.winnerChips[i].AddComponent<ChipsAnimation>();
            }
        }

        static GameObject PlayerPrefab()
        {
            // The player prefab is a root object outside the canvas, and its view observes
            // PlayerClass.
            GameObject player = Add(null, "Player");
            PhotonView view = player.AddComponent<PhotonView>();
            PlayerClass playerClass = player.AddComponent<PlayerClass>();
            view.ObservedComponents.Add(playerClass);
            PlayerAccountManager account = player.AddComponent<PlayerAccountManager>();
            account.profilePicture = Picture(player.transform, "Picture");
            account.playerNameText = Label(player.transform, "Name");
            account.totalAvailableChipsText = Label(player.transform, "Chips", "0");
            player.AddComponent<InGameChipManager>();
            player.AddComponent<PlayerActionManager>();
            PlayerTimer timer = player.AddComponent<PlayerTimer>();
            // The timer picture's object starts inactive, so Show leaves it out until it is
            // activated.
            timer.timerProgressImage = Picture(player.transform, "Timer", false);
            timer.speedFactor = 20f;
            player.AddComponent<PlayerTurn>();
            // CommandSignifierBG starts hidden and holds a Command label.
            Label(Picture(player.transform, "CommandSignifierBG", false).transform, "Command");
            // The two hole card places sit at (-30, 80) and (30, 80).
            At(Add(player.transform, "HoleCard1"), -30f, 80f);
            At(Add(player.transform, "HoleCard2"), 30f, 80f);
            Resources.Add("Player", player);
            return player;
        }

        static GameObject CardPrefab()
        {
            Image image = Picture(null, "Card");
            Card card = image.gameObject.AddComponent<Card>();
            // The suit sprites are ordered Clubs, Diamonds, Hearts, Spades; the chat cards use the
            // same order.
            card.AllCardSuitsImage = new[] { Blank("Clubs"), Blank("Diamonds"), Blank("Hearts"), Blank("Spades") };
            card.cardBackground = image;
            card.cardSuit = Picture(card.transform, "Suit");
            // There is one value label, held in an array.
            card.cardValueText = new[] { Label(card.transform, "Value") };
            card.cardBackImage = Blank("CardBack");
            card.cardFrontImage = Blank("CardFront");
            Resources.Add("Card", card.gameObject);
            return card.gameObject;
        }

        static GameObject ChatCardsPrefab()
        {
            ChatCardManager cards = Add<ChatCardManager>(null, "ChatCards");
            // allChatCard is not assigned here but is appended to below, so it must already be a
            // list.
            cards.allSuitImage = new List<Sprite> { Blank("Clubs"), Blank("Diamonds"), Blank("Hearts"), Blank("Spades") };
            for (int i = 0; i < 5; i++)
            {
                // Five chat cards are built, Card1 to Card5, in the same order as allChatCard.
                ChatCard card = Add<ChatCard>(cards.transform, "Card" + (i + 1));
                card.suit = Picture(card.transform, "Suit");
                card.value = Label(card.transform, "Value");
                cards.allChatCard.Add(card);
            }
            Resources.Add("ChatCards", cards.gameObject);
            return cards.gameObject;
        }

        static GameObject LeaderboardRow()
        {
            LeaderboardContent row = Add<LeaderboardContent>(null, "LeaderBoardContent");
            row.txtRank = Label(row.transform, "Rank");
            row.profilePicture = Picture(row.transform, "Picture");
            row.txtUserName = Label(row.transform, "UserName");
            row.txtXP = Label(row.transform, "XP");
            row.txtGamesWon = Label(row.transform, "GamesWon");
            row.txtGamesLost = Label(row.transform, "GamesLost");
            return row.gameObject;
        }

        static GameObject ReplayRow()
        {
            ReplayContent row = Add<ReplayContent>(null, "ReplayContent");
            row.txtMatchName = Label(row.transform, "MatchName");
            row.txtMatchDate = Label(row.transform, "MatchDate");
            row.txtChipsWon = Label(row.transform, "ChipsWon");
            // Each replay row's Play button is wired to the row itself.
            Click(row.transform, "PlayButton", "Play", row, "Play");
            return row.gameObject;
        }

        static GameObject TournamentRow()
        {
            TournamentUIData row = Add<TournamentUIData>(null, "TournamentContent");
            row.txtTName = Label(row.transform, "Name");
            row.txtTDesc = Label(row.transform, "Description");
            row.txtTSDate = Label(row.transform, "StartDate");
            row.txtTSTime = Label(row.transform, "StartTime");
            row.txtTLength = Label(row.transform, "Length");
            row.txtTCost = Label(row.transform, "BuyIn");
            row.txtCharity = Label(row.transform, "Charity");
            // Join calls ShowConformMenu on the row itself.
            Click(row.transform, "JoinButton", "Join", row, "ShowConformMenu");
            return row.gameObject;
        }

        static GameObject TournamentTimerPrefab()
        {
            GameObject timer = Add(null, "TournamentTimer");
            PhotonView view = timer.AddComponent<PhotonView>();
            // The newly added controller is the component this view observes.
            view.ObservedComponents.Add(timer.AddComponent<TournamentTimerController>());
            return timer;
        }
    }
}
