/*
 * Drives the start's scenes through Game in this test process, and through two Player processes
 * for preferences kept between runs. Most tests call Load, which brings the game up to the login
 * screen against the shared Servers fixture. Shown reads whether the first object on a path is
 * active in the scene. The tests click, type and slide through Commands and read the screen from
 * show.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// The start's scenes before login: preloader, login panels, settings, main menu, shop.
public class StartTests : IClassFixture<Servers>
{
    readonly Servers servers;

    public StartTests(Servers servers)
    {
        this.servers = servers;
    }

    void Load()
    {
        Game.Load(servers.web, photon: servers.photon);
    }

    static bool Shown(string path)
    {
        // Indexing the first match throws when nothing is found at the path.
        return Commands.Find(path)[0].activeInHierarchy;
    }

    [Fact]
    public void PreloaderBarPlaysThenGameSceneShowsTheLoginScreen()
    {
        Game.Launch(servers.web, photon: servers.photon);
        // Twenty frames of 0.05 seconds make one engine second. That must leave the loading bar
        // between 30 and 70 percent played, with GameScene not yet loaded.
        Game.Frames(20);
        float played = Game.Find<Animator>("Preloader/LoadingBar").GetCurrentAnimatorStateInfo(0).normalizedTime;
        Assert.InRange(played, 0.3f, 0.7f);
        Assert.True(UIManager.Instance == null);

        Game.Until(() => UIManager.Instance != null);

        Assert.Empty(Commands.Find("Preloader"));
        Assert.True(Shown("LoginPanel/LogInPanel"));
        Assert.False(Shown("LoginPanel/SignUpPanel"));
        Assert.Contains("audio SoundManager/Music: playing BackgroundMusic", Game.Do("show"));
    }

    [Fact]
    public void MusicAndSoundOffAreKeptForTheNextRun()
    {
        string prefs;
        using (Player first = new Player(servers))
        {
            // The second player reads the first one's prefs file, as a new run would.
            prefs = first.prefs;
            first.Do("click SettingsButton");
            first.Do("click MusicButton");
            first.Do("click SoundButton");
            Assert.Contains("audio SoundManager/Music: silent", first.Show());
        }
        using (Player second = new Player(servers, prefs))
        {
            Assert.Contains("audio SoundManager/Music: silent", second.Show());
            second.Do("click SettingsButton");
            // Clicking a tab in the second run must leave the effects source silent too.
            Assert.StartsWith("clicked", second.Do("click AboutTab"));
            Assert.Contains("audio SoundManager/Effects: silent", second.Show());
        }
    }

    [Fact]
    public void LoginScreenShowsAndHidesTheSignUpPanel()
    {
        Load();
        Game.Do("click SignUpLink");
        Assert.Contains("input Canvas/LoginPanel/SignUpPanel/Email: ", Game.Do("show"));

        Game.Do("click SignUpPanel/BackButton");
        // The frames let the panel close before the screen is read.
        Game.Frames(20);

        string shown = Game.Do("show");
        Assert.DoesNotContain("Canvas/LoginPanel/SignUpPanel/", shown);
        Assert.Contains("input Canvas/LoginPanel/LogInPanel/Email: ", shown);
    }

    [Fact]
    public void SettingsPageOpensOnTheFirstTabSwitchesTabsAndOpensTheAddress()
    {
        Load();
        Game.Do("click SettingsButton");
        Game.Do("click AboutTab");
        Assert.True(Shown("AboutPanel") && Shown("AboutTab/Active") && !Shown("AboutTab/Deactive"));
        Assert.False(Shown("SoundPanel") || Shown("SoundTab/Active"));

        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        // Opening the privacy address prints it to the console, which is captured here. The
        // finally block restores the console even if the click throws.
        Console.SetOut(printed);
        try
        {
            Game.Do("click PrivacyButton");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Open URL: https://example.com/privacy", printed.ToString());

        Game.Do("click SettingPanel/CloseButton");
        Game.Frames(20);
        Assert.False(Shown("SettingPanel"));
        // Reopened, the page is back on its first tab, the sound one.
        Game.Do("click SettingsButton");
        Assert.True(Shown("SoundPanel") && !Shown("AboutPanel"));
    }

    [Theory]
    [InlineData("TournamentTransform", 0, "TournamentPanel")]
    [InlineData("PlayButtonTransform", 1, "BuyinPanel")]
    public void ScrollerButtonMovesToItsItemFirstThenActs(string item, int index, string panel)
    {
        Load();
        ScrollerSnap scroller = Game.Find<ScrollerSnap>("Scroller");
        // Centring another item first gives each case the same starting position.
        Game.Do("click PokerWarTransform");
        Game.Until(() => !scroller.scrollToTargetPosition);

        // At sixty frames a second, as a device runs the menu.
        Game.Do("click " + item);
        Game.Until(() => !scroller.scrollToTargetPosition, deltaTime: 1f / 60);
        // The first click only scrolls, stopping within 5 units of the item's offset; the second
        // click opens its panel.
        Assert.InRange(scroller.scrollContent.GetComponent<RectTransform>().anchoredPosition.x, scroller.xOffsets[index] - 5f, scroller.xOffsets[index] + 5f);
        Assert.False(Shown(panel));

        Game.Do("click " + item);
        Assert.True(Shown(panel));
    }

    [Fact]
    public void BuyInSliderThirdStepShowsItsBuyInAndBlinds()
    {
        Load();
        Game.Do("click PlayButtonTransform");
        Assert.StartsWith("set", Game.Do("slide BuyinSlider 2"));

        Assert.Equal("Buy In\n1000", Game.Text("BuyinPanel/Chips"));
        Assert.Equal("Blinds\n5/10", Game.Text("BuyinPanel/Blinds"));
    }

    [Fact]
    public void AnExceptionFromACommandsHandlerIsLoggedAndTheStartGoesOn()
    {
        Load();
        Game.Do("click PlayButtonTransform");

        // "two" is not a number, so the handler throws a FormatException. The command reports
        // failed, the log in the run's folder records the exception, and the next command still
        // works.
        Assert.StartsWith("failed: Canvas/", Game.Do("slide BuyinSlider two"));
        Assert.Contains("Exception: System.FormatException", File.ReadAllText(Path.Combine(Game.folder, "game.log")));
        Assert.StartsWith("set", Game.Do("slide BuyinSlider 2"));
    }

    [Fact]
    public void ShopShowsEachItemsChipsAndPrice()
    {
        Load();
        Game.Do("click ShopButton");
        Game.Frames(1);

        string shown = Game.Do("show");
        string[] items = { "Item1/Chips: 1000", "Item1/Price: $0.99", "Item4/Chips: 30000", "Item4/Price: $19.99" };
        // The trailing newline makes each value match whole, so "Chips: 1000" does not pass on a
        // longer figure.
        Assert.All(items, item => Assert.Contains("text Canvas/InAppPanel/" + item + "\n", shown));
    }
}
