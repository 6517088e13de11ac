/*
 * Checks the launcher's parts one xunit class at a time: version numbers, CSV lookup,
 * translations, Discord presence options, the options carousel, dialogs, closing, downloads, the
 * helper calls, link buttons and the logger. Tests of plain values call the statics directly. The
 * others open a Launcher in a using block, which loads the scene from clean PlayerPrefs and drives
 * frames, clicks and keys through its Do commands. Download tests also pair it with a Server on a
 * free loopback port. Launcher swaps Console.Out and resets statics, so the assembly turns off
 * parallel tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CielaSpike;
using DiscordPresence;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

/// <summary>The rules and error paths the jobs rest on, and the public calls, grouped by part.</summary>
public class VersionTests
{
    [Fact]
    public void ShortAndLongFormsParseAndFormat()
    {
        // A two-part string leaves num1 at -1, pads fullNumber to three parts and joins the digits
        // for shortNumber: "4.2" gives "4.2.0" and "420".
        Version shortForm = Version.CreateFromFullNumber("4.2");
        Assert.Equal(-1, shortForm.num1);
        Assert.Equal("4.2", shortForm.niceNumber());
        Assert.Equal("4.2.0", shortForm.fullNumber);
        Assert.Equal("420", shortForm.shortNumber);

        // With four parts the fourth is the build: niceNumber(true) drops it and niceNumber(false)
        // appends it in brackets.
        Version full = Version.CreateFromFullNumber("3.6.1.7");
        Assert.Equal("3.6.1", full.niceNumber(true));
        Assert.Equal("3.6.1 [ build 7 ]", full.niceNumber(false));
        Assert.Equal("3.6.1<size=25></size>", Version.CreateFromFullNumber("3.6.1").formattedNumber());
        // An empty string gives all zeros rather than an error.
        Assert.Equal("0.0.0.0", Version.CreateFromFullNumber("").fullNumber);
        Assert.Equal("Version: 3.6.1.7", full.ToString());

        // The integer constructor spreads the digits over the fields: 42 leaves num1 at -1 with
        // num2 4 and num3 2, while 123 and 1234 fill one to four parts in order.
        Version fromInt = new Version(42);
        Assert.Equal(new[] { -1, 4 }, new[] { fromInt.num1, fromInt.num2 });
        Assert.Equal(2f, fromInt.num3);
        Assert.Equal("1.2.3.0", new Version(123).fullNumber);
        Assert.Equal("1.2.3.4", new Version(1234).fullNumber);
        Assert.Equal("1.2.3.4", Version.CreateFromNumber(1234).fullNumber);
        // A three-digit short number gets build 0 appended to its number: "361" gives 3610.
        Assert.Equal(3610, Version.CreateFromShortNumber("361").number);
    }

    [Fact]
    public void ComparisonsGoFieldByFieldAndEqualityByTheJoinedNumber()
    {
        Version a = Version.CreateFromFullNumber("3.6.1"), b = Version.CreateFromFullNumber("3.7.0");
        Assert.True(a < b);
        Assert.True(b > a);
        Assert.True(a <= Version.CreateFromFullNumber("3.6.1.0"));
        Assert.True(Version.CreateFromFullNumber("3.6.1.2") > Version.CreateFromFullNumber("3.6.1.1"));
        // Fields compare in order from num1, so "9.9", whose num1 is -1, sorts below "0.0.1",
        // whose num1 is 0.
        Assert.True(Version.CreateFromFullNumber("9.9") < Version.CreateFromFullNumber("0.0.1"));
        // Equality goes by the joined number, so a missing build equals build 0.
        Assert.True(Version.CreateFromFullNumber("3.6.1") == Version.CreateFromFullNumber("3.6.1.0"));
        Assert.True(a.IsSameVersionDifferentBuild(Version.CreateFromFullNumber("3.6.1.4")));
        // Comparing with null gives a result rather than an exception.
        Assert.False(a == null);
        Assert.True(a != null);
        // Addition works field by field with no carry: minors 9 and 2 give 11, hence "1.11.0".
        Assert.Equal("1.11.0", (Version.CreateFromFullNumber("1.9.0") + Version.CreateFromFullNumber("0.2.0")).niceNumber());
    }
}

public class CSVReaderTests
{
    /// <summary>
    /// A header row of ID and two columns, then rows with a quoted comma, a quoted line break, an
    /// empty cell, an empty quoted cell and doubled quotes.
    /// </summary>
    const string Sheet = "ID,IFSCL,Rentavex\ncurVerNum.mac,3.6.1,1.5.0\nnotes,\"fixes, and more\",\"line one\nline two\"\nblank,,x\nquotes,\"\",\"say \"\"hi\"\", bye\"";

    [Fact]
    public void QuotedCellsKeepTheirCommasAndLineBreaks()
    {
        CSVReader csv = CSVReader.New(Sheet);
        Assert.Equal("3.6.1", csv.Parse("curVerNum.mac", "IFSCL"));
        Assert.Equal("fixes, and more", csv.Parse("notes", "IFSCL"));
        Assert.Equal("line one\nline two", csv.Parse("notes", "Rentavex"));
        Assert.Equal("", csv.Parse("quotes", "IFSCL"));
        Assert.Equal("say \"hi\", bye", csv.Parse("quotes", "Rentavex"));
        // The ID column is left out of the simple columns.
        Assert.Equal(new List<string> { "IFSCL", "Rentavex" }, csv.GetSimpleColumns());
    }

    [Fact]
    public void AMissingIdHeaderOrColumnIsReportedAndSafeParseFallsBack()
    {
        CSVReader csv = CSVReader.New(Sheet);
        // Failures come back as strings, not exceptions: an unknown row, an unknown column, a
        // sheet with no ID header and empty data each give their own message.
        Assert.Equal("Notfound: nope", csv.Parse("nope", "IFSCL"));
        Assert.Equal("Error: language undefined", csv.Parse("notes", "Other"));
        Assert.Equal("Error: language row not found", CSVReader.New("a,b\nc,d").Parse("a", "b"));
        Assert.Equal("Error: csv data undefined", CSVReader.New("").GetCellFromCSV("a", 1));

        // SafeParse swaps in the fallback for an error string; it keeps an empty cell unless the
        // fourth argument is true.
        Assert.Equal("backup", csv.SafeParse("nope", "IFSCL", "backup"));
        Assert.Equal("", csv.SafeParse("blank", "IFSCL", "backup"));
        Assert.Equal("backup", csv.SafeParse("blank", "IFSCL", "backup", true));
    }
}

public class LocalizationTests
{
    [Fact]
    public void TranslationsFallBackToTheFirstLanguage()
    {
        // Language codes match case-insensitively ("FR"). An unknown code and a language with no
        // text for a key ("es" for play) both give the English text, and a missing key gives
        // "NOTFOUND : " and the key.
        Assert.Equal("JOUER", Localization.getPatchkit("play", "fr"));
        Assert.Equal("Rejoindre", Localization.getDiscordWidget("join", "FR"));
        Assert.Equal("PLAY", Localization.getPatchkit("play", "xx"));
        Assert.Equal("PLAY", Localization.getPatchkit("play", "es"));
        Assert.Equal("Unirse", Localization.getDiscordWidget("join", "es"));
        Assert.Equal("NOTFOUND : nothing", Localization.getPatchkit("nothing", "fr"));
        // Italian maps to its own code, while German maps to "en".
        Assert.Equal("it", Localization.GetLanguage(SystemLanguage.Italian));
        Assert.Equal("en", Localization.GetLanguage(SystemLanguage.German));
        // An array of more than one string yields "ARRAY ERROR".
        Assert.Equal("ARRAY ERROR", Localization.Translate(new[] { "a", "b" }));
    }
}

public class DiscordRichPresenceTests
{
    [Fact]
    public void CheckPrefsLogicForcesSubOptionsOffWithTheirParents()
    {
        // Fresh PlayerPrefs leave every option at its default, a combination that CheckPrefsLogic
        // accepts by returning true.
        using (var l = new Launcher())
        {
            DiscordRichPresence drpc = DiscordRichPresence.instance;
            Assert.True(drpc.CheckPrefsLogic());
            // Turning a parent off makes CheckPrefsLogic report a change by returning false and
            // clear its child displayDownloadInfo, while the unrelated Rentavex info stays on.
            drpc.displayDownloads = false;
            Assert.False(drpc.CheckPrefsLogic());
            Assert.False(drpc.displayDownloadInfo);
            Assert.True(drpc.displayRentavexUpdatesInfo);

            // While closeAfterPlay is on, displayPlayingInfo reads false and CheckPrefsLogic
            // undoes setting it. The static is set back by hand.
            WindowManager.closeAfterPlay = true;
            Assert.False(drpc.displayPlayingInfo);
            drpc.displayPlayingInfo = true;
            Assert.False(drpc.CheckPrefsLogic());
            Assert.False(drpc.displayPlayingInfo);
            WindowManager.closeAfterPlay = false;

            // Turning rich presence off forces the Rentavex options off and removes the
            // DiscordRichPresence object from the scene.
            drpc.showRichPresence = false;
            Assert.False(drpc.displayRentavexUpdates);
            Assert.False(drpc.displayRentavexUpdatesInfo);
            Assert.Null(l.Find<DiscordRichPresence>());
        }
    }

    [Fact]
    public void IconKeysFollowTheGameVersionAndADownloadShowsOverPlaying()
    {
        using (var l = new Launcher())
        {
            DiscordRichPresence drpc = DiscordRichPresence.instance;
            // The icon key follows the IFSCL version: below 3.6 it is "ifscl_unk", 3.6.x gives
            // "ifscl_36x" and 4.0.x gives "ifscl_40x". Rentavex takes no version.
            Assert.Equal("ifscl_unk", drpc.TypeToKey(DiscordRichPresence.Type.IFSCL, Version.CreateFromFullNumber("3.5.9")));
            Assert.Equal("ifscl_36x", drpc.TypeToKey(DiscordRichPresence.Type.IFSCL, Version.CreateFromFullNumber("3.6.0")));
            Assert.Equal("ifscl_40x", drpc.TypeToKey(DiscordRichPresence.Type.IFSCL, Version.CreateFromFullNumber("4.0.2")));
            Assert.Equal("rentavex", drpc.TypeToKey(DiscordRichPresence.Type.Rentavex, null));

            drpc.type = DiscordRichPresence.Type.IFSCL;
            drpc.version = Version.CreateFromFullNumber("4.0.2");
            drpc.description = "Downloading IFSCL 4.0.2";
            // With both playing and downloading set, SetValues writes the presence to the console
            // that Launcher captures. The download's "Updating" text and small image win over
            // playing.
            drpc.playing = true;
            drpc.downloading = true;
            drpc.SetValues();
            Assert.Contains("largeImageKey=ifscl_40x, largeImageText=Updating IFSCL, smallImageKey=downloading", l.output.ToString());
        }
    }
}

public class OptionsCarrouselTests
{
    [Fact]
    public void SwitchingOffTheShownOptionMovesOnAndTheEndsWrap()
    {
        using (var l = new Launcher())
        {
            RentavexVersionManager.launcherDisabled = true;
            OptionsCarrousel options = l.Game.optionsCarrousel;
            options.SwitchUpdate(true);
            options.SwitchRepair(true);
            options.SwitchCancel(true);
            // After all three are switched on, the carousel shows UPDATE. Previous from the first
            // wraps to CANCEL, and next from the last wraps back.
            Assert.Equal(OptionsCarrousel.UPDATE, options.curIndex);
            options.ShowPrev();
            Assert.Equal(OptionsCarrousel.CANCEL, options.curIndex);
            options.ShowNext();
            Assert.Equal(OptionsCarrousel.UPDATE, options.curIndex);

            // Switching off the option on show moves to the next one still on and swaps which
            // button object is active.
            options.SwitchUpdate(false);
            Assert.Equal(OptionsCarrousel.REPAIR, options.curIndex);
            Assert.True(options.Repair.gameObject.activeSelf);
            Assert.False(options.Update.gameObject.activeSelf);
            // With only Cancel left, the Previous arrow is hidden.
            options.SwitchRepair(false);
            Assert.Equal(OptionsCarrousel.CANCEL, options.curIndex);
            Assert.False(options.Previous.gameObject.activeSelf);

            // Set by index is the same as the matching Switch call: it sets the flag and shows the
            // button.
            options.Set(OptionsCarrousel.INSTALL, true);
            Assert.True(options.install);
            Assert.True(options.Install.gameObject.activeSelf);
        }
    }
}

public class DialogPopupTests
{
    /// <summary>
    /// Path prefix of the dialog's widgets as the show command prints them.
    /// </summary>
    const string Dialog = "Launcher/Popups/Dialog/Window/";

    [Fact]
    public void UntranslatedTextShowsAsItIsAndAnUnknownIdCloses()
    {
        using (var l = new Launcher())
        {
            // The "untranslated_" prefix makes the text show as given without the prefix. The show
            // output prints the line break escaped as \n.
            PopupsManager.Dialog.Show("untranslated_Hello\nthere", "untranslated_Greeting", null, true);
            Assert.Equal("Greeting", l.Text(Dialog + "Title"));
            Assert.Equal("Hello\\nthere", l.Text(Dialog + "Descr"));
            Assert.Contains("button " + Dialog + "Buttons/cancel [Cancel] clickable", l.Do("show"));

            // An id with no translation closes the dialog instead of showing it, and removes it
            // from the scene.
            PopupsManager.Dialog.Show("noSuchText");
            Assert.False(PopupsManager.Dialog.isActive);
            Assert.Null(l.Find<DialogPopup>());
        }
    }

    [Fact]
    public void EscapeClosesOnlyWhileTheCloseButtonShows()
    {
        using (var l = new Launcher())
        {
            // A wait dialog shows its Cancel button but keeps it non-interactable, so Escape
            // leaves the popup open.
            PopupsManager.Dialog.Show(DialogPopup.Type.WaitCloseGame);
            Assert.Equal("Waiting for the game to close...", l.Text(Dialog + "Descr"));
            Assert.Contains("button " + Dialog + "Buttons/cancel [Cancel] not clickable: not interactable", l.Do("show"));
            l.Do("key Escape");
            Assert.NotNull(l.Find<DialogPopup>());

            // An Info dialog closes on Escape.
            PopupsManager.Dialog.Show(DialogPopup.Type.Info, "untranslated_Info");
            l.Do("key Escape");
            Assert.Null(l.Find<DialogPopup>());
        }
    }
}

public class WindowManagerTests
{
    [Fact]
    public void AnInstallationAsksItsOwnQuestionAndLeftShiftForcesTheQuit()
    {
        using (var l = new Launcher())
        {
            // The first frame lets the scene start before the flags are set, and the second lets
            // WindowManager see the Installing state, which CantCloseCode reports as 2.
            l.Do("frames 1");
            l.Game.installationLaunched = true;
            l.Game.state = UpdaterManager.State.Installing;
            l.Do("frames 1");
            Assert.Equal(2, WindowManager.CantCloseCode());
            // Quitting mid-install brings up a dialog with the install warning, and the player
            // does not quit.
            l.Do("quit");
            Assert.Equal("An installation is in progress: quitting now cancels it.", l.Text("Launcher/Popups/Dialog/Window/Descr"));
            Assert.False(Player.quit);

            // LeftShift held over a frame makes the next quit go through without the question.
            l.Do("hold LeftShift");
            l.Do("frames 1");
            l.Do("quit");
            Assert.True(Player.quit);
        }
    }
}

public class DownloadTests
{
    /// <summary>
    /// One frame lets the scene start. The routine then writes straight to zipPath, and frames run
    /// until the state settles on Installing or Error. Until fails the test after 500 frames.
    /// </summary>
    static UpdaterManager Download(Launcher l, Server server)
    {
        l.Do("frames 1");
        UpdaterManager game = l.Game;
        game.installationLaunched = true;
        game.StartCoroutine(game.DownloadRoutine(server.Url, game.zipPath));
        l.Until(() => game.state == UpdaterManager.State.Installing || game.state == UpdaterManager.State.Error);
        return game;
    }

    [Fact]
    public void AWholeFileEndsInInstalling()
    {
        // 300000 seeded random bytes, so the file comparison checks every byte and downloadSize
        // must equal the body length.
        byte[] body = new byte[300000];
        new Random(1).NextBytes(body);
        using (var server = new Server(body))
        using (var l = new Launcher())
        {
            UpdaterManager game = Download(l, server);
            Assert.Equal(UpdaterManager.State.Installing, game.state);
            Assert.Equal(body, File.ReadAllBytes(game.zipPath));
            Assert.Equal(body.Length, game.downloadSize);
        }
    }

    [Fact]
    public void AnHttpErrorEndsInErrorWithItsCode()
    {
        // A 404 reply stores "404" as the error code, and one more frame puts "Error 404" in the
        // status text.
        using (var server = new Server(new byte[10], 404))
        using (var l = new Launcher())
        {
            UpdaterManager game = Download(l, server);
            Assert.Equal(UpdaterManager.State.Error, game.state);
            Assert.Equal("404", game.errorCode);
            l.Do("frames 1");
            Assert.Equal("Error 404", l.Text("Launcher/IFSCL/Status"));
        }
    }

    [Fact]
    public void AShortBodyEndsInError()
    {
        // The server declares 100 bytes, sends 50 and aborts the connection. The routine must end
        // in Error with some error code set.
        using (var server = new Server(new byte[50], 200, 100))
        using (var l = new Launcher())
        {
            UpdaterManager game = Download(l, server);
            Assert.Equal(UpdaterManager.State.Error, game.state);
            Assert.False(string.IsNullOrEmpty(game.errorCode));
        }
    }

    [Fact]
    public void TheRemainingTimeFollowsTheRateAndIsUnknownAtFirst()
    {
        using (var l = new Launcher())
        {
            // Rate trace: 100 bytes in 10 s is 10 B/s, and the 200 bytes left take 20 s. At 4
            // percent the estimate stays TimeSpan.Zero, while at 33 percent it is given.
            UpdaterManager game = l.Game;
            game.downloadStart = DateTime.Now.AddSeconds(-10);
            game.downloadBytes = 100;
            game.downloadSize = 300;
            game.downloadPercentage = 4;
            game.CalculateRemainingTime();
            Assert.Equal(TimeSpan.Zero, game.timeRemaining);
            game.downloadPercentage = 33;
            game.CalculateRemainingTime();
            Assert.InRange(game.timeRemaining.TotalSeconds, 19.9, 20.2);
        }
    }
}

public class PublicCallTests
{
    [Fact]
    public void ZipUtilZipsUnzipsAndRefusesAWrongPassword()
    {
        // A unique temp folder, and the working directory is saved because the test changes it and
        // must restore it before deleting the folder.
        string dir = Path.Combine(Path.GetTempPath(), "zip-" + Guid.NewGuid());
        string cwd = Directory.GetCurrentDirectory();
        try
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "A");
            // The folder z does not exist beforehand, so Zip must create the target's folder.
            ZipUtil.Zip(Path.Combine(dir, "z/plain.zip"), Path.Combine(dir, "a.txt"));
            ZipUtil.Unzip(Path.Combine(dir, "z/plain.zip"), Path.Combine(dir, "out"));
            Assert.Equal("A", File.ReadAllText(Path.Combine(dir, "out/a.txt")));
            Directory.SetCurrentDirectory(dir);
            // Relative names resolve against the working directory. An archive with no password
            // passes CheckPass with null.
            ZipUtil.Zip("bare.zip", "a.txt");
            Assert.True(ZipUtil.CheckPass(Path.Combine(dir, "bare.zip"), null));

            string locked = Path.Combine(dir, "locked.zip");
            // DotNetZip builds an archive protected by the password "pw".
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.Password = "pw";
                zip.AddEntry("b.txt", "B");
                zip.Save(locked);
            }
            Assert.False(ZipUtil.CheckPass(locked, "no"));
            Assert.True(ZipUtil.CheckPass(locked, "pw"));
            // A wrong password returns false and leaves no output folder behind.
            Assert.False(ZipUtil.UnzipWithPass(locked, Path.Combine(dir, "bad"), "no"));
            Assert.False(Directory.Exists(Path.Combine(dir, "bad")));
            Assert.True(ZipUtil.UnzipWithPass(locked, Path.Combine(dir, "good"), "pw"));
            Assert.Equal("B", File.ReadAllText(Path.Combine(dir, "good/b.txt")));

            // The stream overload gives the same results as the path one.
            Assert.False(ZipUtil.UnzipWithPass(new MemoryStream(File.ReadAllBytes(locked)), Path.Combine(dir, "bad2"), "no"));
            Assert.True(ZipUtil.UnzipWithPass(new MemoryStream(File.ReadAllBytes(locked)), Path.Combine(dir, "good2"), "pw"));
            Assert.Equal("B", File.ReadAllText(Path.Combine(dir, "good2/b.txt")));
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void TimesAddAndSubtractFromNowAndFormatAsHoursMinutesSeconds()
    {
        // TimeNow is Unix seconds, at most one second behind UtcNow.
        long now = DiscordTime.TimeNow();
        Assert.InRange(now - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -1, 0);
        // The arguments after the base are seconds, minutes and hours: 1000 + 30 + 2×60 = 1150,
        // and the subtraction also takes 3600 for one hour. A base of -1 means now.
        Assert.Equal(1150, DiscordTime.AddTime(1000, 30, 2));
        Assert.Equal(850 - 3600, DiscordTime.SubtractTime(1000, 30, 2, 1));
        Assert.InRange(DiscordTime.AddTime(-1, 10) - now, 10, 11);
        // ToHMSString leaves the hours out when they are zero.
        Assert.Equal("05:07", new TimeSpan(0, 5, 7).ToHMSString());
        Assert.Equal("01:02:03", new TimeSpan(1, 2, 3).ToHMSString());
    }

    [Fact]
    public void MyWebClientGivesUpAfterItsTimeout()
    {
        // The listener accepts connections but never answers, so only the client's timeout can end
        // the request. The elapsed range shows the timeout counts in seconds.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        try
        {
            var client = new MyWebClient { timeout = 1 };
            var started = DateTime.Now;
            var e = Assert.Throws<WebException>(() => client.DownloadString("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/"));
            Assert.Equal(WebExceptionStatus.Timeout, e.Status);
            Assert.InRange((DateTime.Now - started).TotalSeconds, 0.9, 5);
        }
        finally
        {
            silent.Stop();
        }
    }

    /// <summary>
    /// An empty MonoBehaviour that only hosts the coroutines.
    /// </summary>
    class Runner : MonoBehaviour { }

    /// <summary>
    /// Records the thread id before, after JumpBack and after JumpToUnity.
    /// </summary>
    static IEnumerator Jumps(List<int> threads)
    {
        threads.Add(Environment.CurrentManagedThreadId);
        yield return Ninja.JumpBack;
        threads.Add(Environment.CurrentManagedThreadId);
        yield return Ninja.JumpToUnity;
        threads.Add(Environment.CurrentManagedThreadId);
    }

    /// <summary>
    /// Throws once it runs off the main thread.
    /// </summary>
    static IEnumerator Throws()
    {
        yield return Ninja.JumpBack;
        throw new InvalidOperationException("in the background");
    }

    [Fact]
    public void ThreadNinjaRunsTheRoutineInTheBackgroundAndBack()
    {
        using (var l = new Launcher())
        {
            var runner = new GameObject("Runner").AddComponent<Runner>();
            var threads = new List<int>();
            Task task;
            runner.StartCoroutineAsync(Jumps(threads), out task);
            // Until runs frames, which lets the main thread pick up the routine after JumpToUnity.
            l.Until(() => task.State == TaskState.Done);
            int main = Environment.CurrentManagedThreadId;
            Assert.Equal(main, threads[0]);
            Assert.NotEqual(main, threads[1]);
            Assert.Equal(main, threads[2]);

            Task failing;
            runner.StartCoroutineAsync(Throws(), out failing);
            l.Until(() => failing.State == TaskState.Error);
            // The failure's message reaches the log after one more frame.
            l.Do("frames 1");
            Assert.Contains("in the background", Logger.GetCurrentLog());
        }
    }

    [Fact]
    public void MaterialFactoryMakesOneMaterialPerShaderAndDisposesThem()
    {
        using (var l = new Launcher())
        {
            // The factory caches one material per shader name and names it after the shader's last
            // part. An empty name throws ArgumentException.
            var factory = new MaterialFactory();
            Material blur = factory.Get("Hidden/Post FX/Blur");
            Assert.Same(blur, factory.Get("Hidden/Post FX/Blur"));
            Assert.Equal("PostFX - Blur", blur.name);
            Assert.Equal(HideFlags.DontSave, blur.hideFlags);
            Assert.NotSame(blur, factory.Get("Hidden/Post FX/Bloom"));
            Assert.Throws<ArgumentException>(() => factory.Get(""));

            // Destruction completes over a frame. Unity's == then reports the disposed material as
            // null.
            factory.Dispose();
            l.Do("frames 1");
            Assert.True(blur == null);
        }
    }
}

public class NetworkButtonTests
{
    [Fact]
    public void LinksFollowTheGameTheLanguageAndTheTrailer()
    {
        using (var l = new Launcher())
        {
            // Link URLs follow the language set here: in French the website button opens the
            // fansite URL, which is printed to the captured console.
            Localization.ChangeLanguage("fr");
            l.Do("click Launcher/IFSCL/Links/Website");
            Assert.Contains("Opening URL: http://www.fansite.example/ifscl", l.output.ToString());

            // A NetworkButton outside the launcher's hierarchy gets an empty Facebook link, and
            // after a frame its Button is no longer interactable.
            var outside = new GameObject("Outside");
            outside.AddComponent<UnityEngine.UI.Button>();
            NetworkButton facebook = outside.AddComponent<NetworkButton>();
            facebook.typeNetworkButton = NetworkButton.TypeNetworkButton.Facebook;
            l.Do("frames 1");
            Assert.Equal("", facebook.GetCurrentLink());
            Assert.False(outside.GetComponent<UnityEngine.UI.Button>().interactable);

            // The trailer URL joins the video id and list id set here, but only after Reload. Its
            // label follows the French language.
            l.Game.latTrailerID = "abc";
            l.Game.trailerListID = "PL1";
            l.Game.trailerButton.Reload();
            l.Do("click Launcher/IFSCL/Links/TrailerImage/Trailer");
            Assert.Contains("Opening URL: http://www.youtube.com/watch?v=abc&list=PL1", l.output.ToString());
            Assert.Equal("Bande-annonce", l.Text("Launcher/IFSCL/Links/TrailerImage/Trailer/Text"));
        }
    }
}

public class LoggerTests
{
    [Fact]
    public void EntriesAreColouredByTypeAndTheStencilWarningIsDropped()
    {
        // Exceptions are red and warnings orange, each with message and trace joined by a line
        // break even when the trace is empty. A plain log without a trace is just its message, and
        // ListToString joins items with line breaks.
        Assert.Equal("<color=red>boom\nat A</color>", new Logger.LogItem("boom", "at A", LogType.Exception).ToString());
        Assert.Equal("<color=orange>careful\n</color>", new Logger.LogItem("careful", "", LogType.Warning).ToString());
        Assert.Equal("plain", new Logger.LogItem("plain", "", LogType.Log).ToString());
        Assert.Equal("plain\nnext\nat B", Logger.LogItem.ListToString(new List<Logger.LogItem> { new Logger.LogItem("plain", "", LogType.Log), new Logger.LogItem("next", "at B", LogType.Log) }));

        using (var l = new Launcher())
        {
            // Warnings about the missing _Stencil property never reach the log, while an error
            // logged right after is kept.
            Debug.LogWarning("Material X doesn't have _Stencil property");
            Debug.LogError("kept");
            Assert.DoesNotContain("_Stencil", Logger.GetCurrentLog());
            Assert.Contains("<color=red>kept", Logger.GetCurrentLog());
        }
    }
}
