/*
 * Runs xUnit tests of the launcher as a user drives it: each test opens a Launcher in a using
 * block, sets the game updater's fields or player prefs by hand, then advances frames and sends
 * clicks, keys and typed text as command strings naming scene paths. The tests check texts, the
 * listing that "show" returns, prefs, files and updater states. Buttons and Dialog hold path
 * prefixes that several tests extend. The install tests pair the launcher with a Server holding a
 * zip from GameZip, and InstallUpToThePassword carries a launcher from Install to the password
 * popup that both of them start from.
 */
using System;
using System.IO;
using Ionic.Zip;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test a job of shared/jobs.md, through the scene as a user drives it.</summary>
public class JobTests
{
    /// <summary>
    /// Settings buttons are addressed by appending their index, so Buttons + "4" names Button4; the
    /// same path also reaches the buttons of the Discord page once it is shown.
    /// </summary>
    const string Buttons = "Launcher/Popups/Settings/Window/Buttons/Button";
    /// <summary>
    /// Ends with a slash so tests append Title, Descr or Buttons/ plus a button name.
    /// </summary>
    const string Dialog = "Launcher/Popups/Dialog/Window/";

    [Fact]
    public void StartShowsTitleAndCreditsFixesTheWindowAndRefreshes()
    {
        using (var l = new Launcher())
        {
            // Finished and in error before the first frame, so seeing Connecting afterwards shows
            // that the first frame started a refresh.
            l.Game.checkDone = true;
            l.Game.state = UpdaterManager.State.Error;
            // A smaller, full-screen window, so the asserts below show that the launcher resized
            // it to 1024 by 600 and left full screen.
            Screen.SetResolution(800, 500, true);
            l.Do("frames 1");
            Assert.Equal("Rentavex Launcher", l.Text("Launcher/Window/Title"));
            Assert.Equal("Rentavex Launcher 1.4.2 - by the Rentavex team", l.Text("Launcher/Window/Credits"));
            Assert.Equal(1024, Screen.width);
            Assert.Equal(600, Screen.height);
            Assert.False(Screen.fullScreen);
            Assert.Equal(UpdaterManager.State.Connecting, l.Game.state);
        }
    }

    [Fact]
    public void F5TheAutoRefreshAndTheRefreshButtonRefresh()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 2");
            // Each part puts the state back to Error, so Connecting afterwards shows that this
            // trigger, F5 here, refreshed.
            l.Game.state = UpdaterManager.State.Error;
            l.Do("key F5");
            Assert.Equal(UpdaterManager.State.Connecting, l.Game.state);

            l.Game.state = UpdaterManager.State.Error;
            l.Do("frames 1");
            // The Refresh button must be listed as clickable while in Error before clicking it
            // proves anything.
            Assert.Contains("button Launcher/IFSCL/Refresh [refresh] clickable", l.Do("show"));
            l.Do("click Launcher/IFSCL/Refresh");
            Assert.Equal(UpdaterManager.State.Connecting, l.Game.state);

            l.Game.state = UpdaterManager.State.Error;
            // A zero wait makes the automatic refresh due on the next frame.
            l.Find<WindowManager>().maxTimeBeforeAutoRefresh = TimeSpan.Zero;
            l.Do("frames 1");
            Assert.Equal(UpdaterManager.State.Connecting, l.Game.state);
        }
    }

    [Fact]
    public void CloseAsksWhileDownloadingAndItsQuitButtonCancelsAndQuits()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 2");
            // Imitates a download in progress without a server, which is what makes closing ask
            // first.
            l.Game.downloadingSetup = true;
            l.Game.state = UpdaterManager.State.Downloading;
            l.Do("frames 1");
            // The quit command prints nothing and the player does not quit: the close is held back
            // and the dialog shows instead.
            Assert.Equal("", l.Do("quit"));
            Assert.False(Player.quit);
            Assert.Equal("A download is in progress: quitting now cancels it.", l.Text(Dialog + "Descr"));

            // The dialog's quit button both quits and cancels the download, which puts the state
            // back to Connecting.
            l.Do("click " + Dialog + "Buttons/quit");
            Assert.True(Player.quit);
            Assert.Equal(UpdaterManager.State.Connecting, l.Game.state);
        }
    }

    [Fact]
    public void SettingsTogglesAreKeptEscapeGoesUpAndTheHeightFollowsTheButtons()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            l.Do("click Launcher/Window/Settings");
            Assert.Equal("SETTINGS", l.Text("Launcher/Popups/Settings/Window/Title"));
            // Five 40-high buttons with four gaps of 5, plus 75: 200 + 20 + 75 = 295.
            Assert.Equal(5 * 40f + 4 * 5f + 75f, l.Find<SettingsPopup>().popup.sizeDelta.y);

            // Button4 toggles auto-refresh; reading the pref with a default of 1 makes the assert
            // fail if nothing was saved, and the button's icon turns Empty.
            l.Do("click " + Buttons + "4");
            Assert.Equal(0, PlayerPrefs.GetInt("AutoRefresh", 1));
            Assert.Contains("image  " + Buttons + "4/Icon: Empty", l.Do("show"));
            // Button3 saves CloseAfterPlay as 1.
            l.Do("click " + Buttons + "3");
            Assert.Equal(1, PlayerPrefs.GetInt("CloseAfterPlay"));

            l.Do("click " + Buttons + "1");
            Assert.Equal("DISCORD RICH PRESENCE", l.Text("Launcher/Popups/Settings/Window/Title"));
            // The Discord page has seven buttons: 280 + 30 + 75 = 385, so the height follows the
            // page shown.
            Assert.Equal(7 * 40f + 6 * 5f + 75f, l.Find<SettingsPopup>().popup.sizeDelta.y);
            // The first Escape goes back from the Discord page to the settings page, and the
            // second closes the popup.
            l.Do("key Escape");
            Assert.Equal("SETTINGS", l.Text("Launcher/Popups/Settings/Window/Title"));
            l.Do("key Escape");
            Assert.Null(l.Find<SettingsPopup>());
        }
    }

    [Fact]
    public void DiscordPresenceOptionsFollowTheirParentsAndAreLoadedAtTheNextStart()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            l.Do("click Launcher/Window/Settings");
            l.Do("click " + Buttons + "1");
            // The second click hits Button1 of the Discord page and turns download display off;
            // the download-progress option below it greys out and unchecks.
            l.Do("click " + Buttons + "1");
            Assert.Contains("button " + Buttons + "2 [Show download progress] not clickable: not interactable", l.Do("show"));
            Assert.Contains("image  " + Buttons + "2/Icon: Empty", l.Do("show"));

            // Starts the launcher again so the asserts read what was loaded from the saved prefs.
            l.Start();
            Assert.True(DiscordRichPresence.instance.showRichPresence);
            Assert.False(DiscordRichPresence.instance.displayDownloads);
            Assert.False(DiscordRichPresence.instance.displayDownloadInfo);
            Assert.True(DiscordRichPresence.instance.displayRentavexUpdatesInfo);

            l.Do("click Launcher/Window/Settings");
            l.Do("click " + Buttons + "1");
            // Button0 turns the whole presence off: both prefs read 0 and the launcher-updates
            // option greys out.
            l.Do("click " + Buttons + "0");
            Assert.Equal(0, PlayerPrefs.GetInt("DRPC_show"));
            Assert.Equal(0, PlayerPrefs.GetInt("DRPC_dispKolUp"));
            Assert.Contains("button " + Buttons + "3 [Show launcher updates] not clickable: not interactable", l.Do("show"));
        }
    }

    [Fact]
    public void DiscordPresenceShowsTheLauncherThenADownload()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 2");
            // After two frames the presence describes the launcher itself, with no state text and
            // zero timestamps.
            Assert.Contains("Discord presence: details=The Rentavex Launcher, state=, start=0, end=0, largeImageKey=rentavex", l.output.ToString());

            // A known online version and a download in progress; two frames later the details name
            // 3.6.1 and the small image shows the download at 0%.
            l.Game.onlineVersion = global::Version.CreateFromFullNumber("3.6.1");
            l.Game.downloadingSetup = true;
            l.Game.state = UpdaterManager.State.Downloading;
            l.Do("frames 2");
            Assert.Contains("details=Downloading IFSCL 3.6.1, state=, start=0, end=0, largeImageKey=ifscl_36x, largeImageText=Updating IFSCL, smallImageKey=downloading, smallImageText=0%", l.output.ToString());
        }
    }

    [Fact]
    public void AFlagChangesTheLanguageKeepsItAndTranslatesEveryText()
    {
        // The locale argument makes the launcher start in French, as the JOUER label shows.
        using (var l = new Launcher("fr_FR.UTF-8"))
        {
            l.Do("frames 1");
            Assert.Equal("JOUER", l.Text("Launcher/IFSCL/Play/Text"));
            l.Do("click Launcher/Window/Settings");
            l.Do("click " + Buttons + "2");
            Assert.Equal("choix de la langue", l.Text("Launcher/Popups/Languages/Window/Title"));
            Assert.Contains("image  Launcher/Popups/Languages/Window/Flags/pt: pt", l.Do("show"));

            // Choosing en saves it and retranslates the texts already on screen, the open popup's
            // title and the credits included.
            l.Do("click Launcher/Popups/Languages/Window/Flags/en");
            Assert.Equal("en", PlayerPrefs.GetString("Language"));
            Assert.Equal("PLAY", l.Text("Launcher/IFSCL/Play/Text"));
            Assert.Equal("language selection", l.Text("Launcher/Popups/Languages/Window/Title"));
            Assert.Equal("Rentavex Launcher 1.4.2 - by the Rentavex team", l.Text("Launcher/Window/Credits"));

            l.Do("click Launcher/Popups/Languages/Window/Back");
            l.Do("frames 1");
            Assert.Equal("SETTINGS", l.Text("Launcher/Popups/Settings/Window/Title"));
            // After Back and one frame the settings page shows, and no flag of the closed language
            // popup is listed.
            Assert.DoesNotContain("Flags/fr", l.Do("show"));
        }
    }

    [Fact]
    public void ACancelDialogShowsItsButtonsAndEnterRunsItsAction()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            bool ran = false;
            // Opens a cancel-download dialog whose action only sets ran.
            PopupsManager.Dialog.Show(DialogPopup.Type.CancelDownload, () => ran = true);
            Assert.Equal("CANCEL", l.Text(Dialog + "Title"));
            Assert.Equal("Cancel the download?", l.Text(Dialog + "Descr"));
            Assert.Contains("button " + Dialog + "Buttons/yes [Yes] clickable", l.Do("show"));
            Assert.Contains("button " + Dialog + "Buttons/no [No] clickable", l.Do("show"));
            // 130.2 + 2 × 100 + 10 = 340.2, compared to three decimal places because the width is
            // a float.
            Assert.Equal(130.2f + 2 * 100f + 10f, PopupsManager.Dialog.window.sizeDelta.x, 3);

            // Return closes this dialog without running its action, so ran stays false; for the
            // Uninstall dialog below, Return runs it.
            l.Do("key Return");
            Assert.False(ran);
            Assert.Null(l.Find<DialogPopup>());

            PopupsManager.Dialog.Show(DialogPopup.Type.Uninstall, () => ran = true);
            l.Do("key Return");
            Assert.True(ran);
            Assert.False(PopupsManager.Dialog.isActive);
        }
    }

    [Fact]
    public void TheLauncherUpdateStateShowsInTheUpdaterAndTheIconAndItsButtonOpensTheDownloadPage()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            var manager = RentavexVersionManager.instance;
            // Online 1.5.0 is newer than the current 1.4.2, and 1.0.0 is at or below it, so the
            // state is Obsolete rather than Unsupported.
            manager.onlineVersion = global::Version.CreateFromFullNumber("1.5.0");
            manager.earliestSupportedVersion = global::Version.CreateFromFullNumber("1.0.0");
            manager.updateURL = "http://127.0.0.1/Rentavex.dmg";
            manager.SetStateWithOnlineData(true);
            l.Do("frames 1");
            Assert.Equal(RentavexVersionManager.State.Obsolete, manager.state);
            // \\n in the expected string is a backslash followed by n, not a line break, so the
            // status holds those two characters.
            Assert.Equal("A new version of the Rentavex Launcher is available.\\nCurrent: 1.4.2 - Latest: 1.5.0", l.Text("Launcher/Popups/SelfUpdater/Status"));
            Assert.Equal("Update available", l.Text("Launcher/StatusIcon/Text"));
            Assert.Contains("image  Launcher/StatusIcon/Icon: Rentavex_Obsolete", l.Do("show"));

            // Update opens updateURL, which shows in the output; Close hides the popup, and the
            // status icon brings it back.
            l.Do("click Launcher/Popups/SelfUpdater/Update");
            Assert.Contains("Opening URL: http://127.0.0.1/Rentavex.dmg", l.output.ToString());
            l.Do("click Launcher/Popups/SelfUpdater/Close");
            Assert.Null(l.Find<SelfUpdaterUI>());
            l.Do("click Launcher/StatusIcon");
            Assert.NotNull(l.Find<SelfUpdaterUI>());

            // The earliest supported version, 1.4.3, is above the current 1.4.2, so the launcher
            // becomes Unsupported and is disabled at once, before any frame.
            manager.earliestSupportedVersion = global::Version.CreateFromFullNumber("1.4.3");
            manager.SetStateWithOnlineData();
            Assert.Equal(RentavexVersionManager.State.Unsupported, manager.state);
            Assert.True(RentavexVersionManager.launcherDisabled);
            Assert.Equal("Deprecated", l.Text("Launcher/StatusIcon/Text"));
            l.Do("frames 1");
            // After a frame the game's status tells the user to update the launcher.
            Assert.Equal("Update the Rentavex Launcher to continue", l.Text("Launcher/IFSCL/Status"));
        }
    }

    [Fact]
    public void TheGameStateSetsTheCarouselAndTheStatusText()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            Assert.Equal("Connecting...", l.Text("Launcher/IFSCL/Status"));
            // An online version with no download address gives Unavailable.
            l.Game.onlineVersion = global::Version.CreateFromFullNumber("3.6.1");
            l.Game.SetStateWithOnlineData();
            l.Do("frames 1");
            Assert.Equal("Unavailable", l.Text("Launcher/IFSCL/Status"));

            // With an address and no game installed, the state is Uninstalled, the options show
            // install and Play cannot be clicked.
            l.Game.updateURL = "http://127.0.0.1/IFSCL.zip";
            l.Game.SetStateWithOnlineData();
            l.Do("frames 1");
            Assert.Equal(UpdaterManager.State.Uninstalled, l.Game.state);
            Assert.Equal("Not installed", l.Text("Launcher/IFSCL/Status"));
            Assert.Equal("install", l.Text("Launcher/IFSCL/Options/Install/Text"));
            Assert.Contains("button Launcher/IFSCL/Play [PLAY] not clickable: not interactable", l.Do("show"));
        }
    }

    /// <summary>
    /// Builds in memory a zip with one entry: a shell script that writes a file named played beside
    /// itself, so a test can see that the game ran.
    /// </summary>
    static byte[] GameZip(string password)
    {
        using (var zip = new ZipFile())
        using (var stream = new MemoryStream())
        {
            // Set before AddEntry, as DotNetZip encrypts the entries added after the password is
            // set.
            zip.Password = password;
            zip.AddEntry("IFSCL.app/Contents/MacOS/IFSCL", "#!/bin/sh\necho played > \"$(dirname \"$0\")/played\"\n");
            zip.Save(stream);
            return stream.ToArray();
        }
    }

    /// <summary>Clicks Install with the online sheet's data given by hand, and waits for the password popup.</summary>
    static void InstallUpToThePassword(Launcher l, Server server)
    {
        l.Do("frames 1");
        // The server's address and version 3.6.1 take the place of the online sheet, and the state
        // is then worked out from them.
        l.Game.updateURL = server.Url;
        l.Game.onlineVersion = global::Version.CreateFromFullNumber("3.6.1");
        l.Game.SetStateWithOnlineData();
        l.Do("frames 1");
        l.Do("click Launcher/IFSCL/Options/Install");
        l.Do("frames 1");
        Assert.Equal(UpdaterManager.State.Downloading, l.Game.state);
        Assert.StartsWith("Downloading 3.6.1: ", l.Text("Launcher/IFSCL/Status"));
        // Waits until the popup exists; by then the download is over and the state is Installing,
        // with Check disabled while the input is empty.
        l.Until(() => l.Find<PasswordPopup>() != null);
        Assert.Equal(UpdaterManager.State.Installing, l.Game.state);
        Assert.Equal("Installing 3.6.1...", l.Text("Launcher/IFSCL/Status"));
        Assert.Contains("button Launcher/Popups/Password/Ok [Check] not clickable: not interactable", l.Do("show"));
    }

    [Fact]
    public void InstallDownloadsAsksThePasswordUnzipsAndMakesTheGameRunnable()
    {
        using (var server = new Server(GameZip("secret")))
        using (var l = new Launcher())
        {
            InstallUpToThePassword(l, server);
            UpdaterManager game = l.Game;
            // An _old folder left from a previous install, which a finished install must remove.
            Directory.CreateDirectory(game.gamePath + "_old");
            // A wrong password shows its message two frames after Check.
            l.Do("type Launcher/Popups/Password/Input wrong");
            l.Do("click Launcher/Popups/Password/Ok");
            l.Do("frames 2");
            Assert.Equal("Wrong password", l.Text("Launcher/Popups/Password/Check"));

            l.Do("type Launcher/Popups/Password/Input secret");
            l.Do("click Launcher/Popups/Password/Ok");
            // The right password runs the install to Downloaded, leaving an executable game, no
            // zip and no _old folder.
            l.Until(() => game.state == UpdaterManager.State.Downloaded);
            Assert.True(File.GetUnixFileMode(game.exePath).HasFlag(UnixFileMode.UserExecute));
            Assert.False(File.Exists(game.zipPath));
            Assert.False(Directory.Exists(game.gamePath + "_old"));
        }
    }

    [Fact]
    public void PlayStartsTheGameAndClosesTheLauncherWhenAsked()
    {
        using (var l = new Launcher())
        {
            string exe = l.Game.exePath;
            Directory.CreateDirectory(Path.GetDirectoryName(exe));
            File.WriteAllText(exe, "#!/bin/sh\necho played > \"$(dirname \"$0\")/played\"\n");
            // 0b111_101_101 is octal 755: the owner can read, write and execute, and group and
            // others can read and execute.
            File.SetUnixFileMode(exe, (UnixFileMode)0b111_101_101);
            // CloseAfterPlay is saved before Start, so the restarted launcher loads it.
            PlayerPrefs.SetInt("CloseAfterPlay", 1);
            l.Start();
            l.Do("frames 1");
            l.Do("click Launcher/IFSCL/Play");
            // The played file appears only when the script runs, so this waits for the game to
            // start; the launcher then quits as asked.
            l.Until(() => File.Exists(Path.Combine(Path.GetDirectoryName(exe), "played")));
            Assert.True(Player.quit);
        }
    }

    [Fact]
    public void UninstallAsksThenDeletesTheGameFolder()
    {
        using (var l = new Launcher())
        {
            // A game folder for the uninstall to delete.
            Directory.CreateDirectory(l.Game.gamePath);
            l.Do("frames 1");
            // Shows the uninstall option so its button can be clicked.
            l.Game.optionsCarrousel.SwitchUninstall(true);
            l.Do("click Launcher/IFSCL/Options/Uninstall");
            Assert.Equal("Do you really want to uninstall the game?", l.Text(Dialog + "Descr"));
            // Confirming removes the folder within a frame.
            l.Do("click " + Dialog + "Buttons/uninstall");
            l.Do("frames 1");
            Assert.False(Directory.Exists(l.Game.gamePath));
        }
    }

    [Fact]
    public void CancellingTheInstallationDeletesTheZip()
    {
        using (var server = new Server(GameZip("secret")))
        using (var l = new Launcher())
        {
            InstallUpToThePassword(l, server);
            UpdaterManager game = l.Game;
            l.Do("click Launcher/Popups/Password/Cancel");
            Assert.Equal("Cancel the installation?", l.Text(Dialog + "Descr"));
            // No keeps the installation going, so the password popup stays.
            l.Do("click " + Dialog + "Buttons/no");
            Assert.NotNull(l.Find<PasswordPopup>());

            l.Do("click Launcher/Popups/Password/Cancel");
            // Yes closes the popup, deletes the zip and goes back to Connecting.
            l.Do("click " + Dialog + "Buttons/yes");
            Assert.Null(l.Find<PasswordPopup>());
            Assert.False(File.Exists(game.zipPath));
            Assert.Equal(UpdaterManager.State.Connecting, game.state);

            // Cancelled once the unzip has written files: the previous game is put back.
            Directory.CreateDirectory(game.gamePath + "/IFSCL.app");
            Directory.CreateDirectory(game.gamePath + "_old");
            File.WriteAllText(game.gamePath + "_old/old", "");
            // IFSCL.app inside gamePath makes the unzip look started, and the old file in _old is
            // what the assert then looks for in gamePath.
            PopupsManager.Password.Show(game, false);
            l.Do("click Launcher/Popups/Password/Cancel");
            l.Do("click " + Dialog + "Buttons/yes");
            Assert.True(File.Exists(game.gamePath + "/old"));
        }
    }

    [Fact]
    public void CancellingADownloadStopsIt()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            l.Game.downloadingSetup = true;
            l.Game.state = UpdaterManager.State.Downloading;
            l.Do("frames 1");
            // Cancel in the options asks first; then yes stops the download and resets canClose to
            // 0.
            l.Do("click Launcher/IFSCL/Options/Cancel");
            Assert.Equal("Cancel the download?", l.Text(Dialog + "Descr"));
            l.Do("click " + Dialog + "Buttons/yes");
            Assert.Equal(UpdaterManager.State.Connecting, l.Game.state);
            Assert.Equal(0, l.Game.canClose);
        }
    }

    [Fact]
    public void TheCarouselShowsOneOptionAtATimeWithPreviousAndNext()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            RentavexVersionManager.launcherDisabled = true;
            OptionsCarrousel options = l.Game.optionsCarrousel;
            options.SwitchInstall(true);
            options.SwitchUninstall(true);
            // With both options on, only Install shows; Next goes to Uninstall, Next again wraps
            // to Install, and Previous wraps back to Uninstall.
            Assert.True(l.Shows("Launcher/IFSCL/Options/Install"));
            Assert.False(l.Shows("Launcher/IFSCL/Options/Uninstall"));
            l.Do("click Launcher/IFSCL/Options/Next");
            Assert.False(l.Shows("Launcher/IFSCL/Options/Install"));
            Assert.True(l.Shows("Launcher/IFSCL/Options/Uninstall"));
            l.Do("click Launcher/IFSCL/Options/Next");
            Assert.True(l.Shows("Launcher/IFSCL/Options/Install"));
            l.Do("click Launcher/IFSCL/Options/Previous");
            Assert.True(l.Shows("Launcher/IFSCL/Options/Uninstall"));
        }
    }

    [Fact]
    public void TheNetworkButtonsOpenTheirPages()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            // Each click writes one Opening URL line, so the expected string checks every link and
            // the click order.
            foreach (string button in new[] { "Networks/Discord", "Networks/Youtube", "Networks/Reddit", "IFSCL/Links/Facebook", "IFSCL/Links/Changelog", "IFSCL/Links/Forum", "IFSCL/Links/Website" })
                l.Do("click Launcher/" + button);
            Assert.Contains("Opening URL: https://discord.gg/example\nOpening URL: https://www.youtube.com/playlist?list=PLACEHOLDER_PLAYLIST_ID\n"
                + "Opening URL: https://www.reddit.com/r/example/comments/placeholder/fangames/\nOpening URL: https://www.facebook.com/example-game\n"
                + "Opening URL: https://docs.google.com/document/d/PLACEHOLDER_DOCUMENT_ID/\nOpening URL: http://forum.fansite.example/viewtopic.php?p=297482\n"
                + "Opening URL: http://en.fansite.example/ifscl\n", l.output.ToString());
            // The trailer is still hidden after these clicks.
            Assert.False(l.Shows("Launcher/IFSCL/Links/TrailerImage/Trailer"));
        }
    }

    [Fact]
    public void TheWidgetHeaderSlidesThePanelUpAndDownAndHidesIt()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            Transform widget = l.Find<DiscordWidgetController>().transform;
            // The first click opens the widget, and half a second later it rests at y 0.
            l.Do("click Launcher/DiscordWidget/Header");
            Assert.True(DiscordWidgetController.instance.isActive);
            l.Do("wait 0.5");
            Assert.Equal(0f, widget.localPosition.y);

            // The second click slides it back down to -250, marks it inactive and fades the body
            // group to alpha 0.
            l.Do("click Launcher/DiscordWidget/Header");
            l.Do("wait 0.5");
            Assert.Equal(-250f, widget.localPosition.y);
            Assert.False(DiscordWidgetController.instance.isActive);
            Assert.Equal(0f, widget.Find("BodyGroup").GetComponent<CanvasGroup>().alpha);
        }
    }

    [Fact]
    public void TheKeySequenceCopiesTheLogAndSaysSo()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            // An incomplete sequence ended by a wrong key copies nothing, so the clipboard stays
            // empty.
            l.Do("key UpArrow");
            l.Do("key UpArrow");
            l.Do("key DownArrow");
            l.Do("key DownArrow");
            l.Do("key LeftArrow");
            l.Do("key RightArrow");
            l.Do("key LeftArrow");
            l.Do("key X");
            Assert.Equal("", l.Do("clipboard"));
            // The full sequence copies the log, which holds the start-up line, and a dialog says
            // so.
            foreach (string key in "UpArrow UpArrow DownArrow DownArrow LeftArrow RightArrow LeftArrow RightArrow B A".Split(' '))
                l.Do("key " + key);
            Assert.Contains("Rentavex initialization: version 1.4.2", l.Do("clipboard"));
            Assert.StartsWith("Log copied to clipboard", l.Text(Dialog + "Descr"));
        }
    }

    [Fact]
    public void TheBackgroundDimsOutOfFocus()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            Image background = l.Find<WindowManager>().background;
            // Color32 turns the alpha into 0 to 255, so losing focus dims it to 165, about 0.65,
            // and regaining focus brings back 255.
            l.Do("focus off");
            Assert.Equal(165, ((Color32)background.color).a);
            l.Do("focus on");
            Assert.Equal(255, ((Color32)background.color).a);
        }
    }

    [Fact]
    public void TheChannelControllerRemovesItselfAndItsTip()
    {
        using (var l = new Launcher())
        {
            l.Do("frames 1");
            // After the first frame the channel controller has removed itself, and the tip is gone
            // with it.
            Assert.Null(l.Find<ChannelController>());
            Assert.Null(l.Text("Launcher/Window/ChangeTip"));
        }
    }
}
