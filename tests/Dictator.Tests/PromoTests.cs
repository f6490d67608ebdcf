/*
 * Drives the cross-promo end to end: each test starts the loopback promo server on a free port,
 * boots the player from the main menu and steps frames until the promo is ready or a banner shows.
 * Server answers arrive off the main thread, so the helpers interleave frames with real sleeps or
 * spin without frames before checking. Rewards arrive through the static OnRewardReceived event
 * into a per-test list, and server.Reports records what the client reported. The constructor must
 * run before Player.Start so the client reads the chosen URL, and Dispose undoes every static
 * change so tests stay independent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DalriVex.Center;
using DalriVex.Center.Client.Response;
using UnityEngine;
using Xunit;

// The cross-promo: SGPromo with the SDK client against the SGCenter stand-in on loopback.
public class PromoTests : IDisposable
{
    /// <summary>
    /// The default server; the broken-image test builds its own from a trimmed copy of the data
    /// folder instead.
    /// </summary>
    readonly PromoServer.Server server = new PromoServer.Server();
    /// <summary>
    /// A fresh folder per test instance, so saved player data never carries over between tests.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "promo-" + Guid.NewGuid().ToString("N"));
    readonly string url;
    readonly List<Reward> rewards = new List<Reward>();

    public PromoTests()
    {
        // Binding port 0 makes the OS pick a free port; the listener is stopped right away so the
        // promo server can bind that same port later.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        // Set before any Player.Start, so the client built at start-up talks to this test's
        // server.
        Environment.SetEnvironmentVariable(DalriVex.Center.Client.Client.UrlVariable, url);
        Directory.CreateDirectory(data);
        Player.RegisterScene("mainMenu", typeof(MainMenu), typeof(TouchHelper));
        Player.RegisterScene("game", typeof(GameBehaviour), typeof(TouchHelper));
        // The event is static, so it is unsubscribed in Dispose; otherwise later tests would keep
        // filling this instance's list.
        SGPromo.OnRewardReceived += OnRewards;
    }

    public void Dispose()
    {
        SGPromo.OnRewardReceived -= OnRewards;
        // The player is stopped before the server, so no frame runs against a server that has gone
        // away.
        Player.Stop();
        server.Stop();
        Environment.SetEnvironmentVariable(DalriVex.Center.Client.Client.UrlVariable, null);
        Directory.Delete(data, true);
    }

    void OnRewards(IEnumerable<Reward> received) => rewards.AddRange(received);

    // Frames with real time between them: the server's answers come off the main thread.
    static void RunUntil(Func<bool> done)
    {
        // At most 1000 frames with 10 ms sleeps, roughly 10 s or more, before the final assert
        // fails the test.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Player.Frame();
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    // From the menu to a new game at the easy difficulty, then the game's 3 s loading screen.
    static void StartGame()
    {
        Assert.True(Player.Tap(L._("play")));
        // Each tap is followed by a second of frames so the next screen is drawn before the next
        // tap looks for its text.
        Player.RunSeconds(1);
        Assert.True(Player.Tap(L._("new_game")));
        Player.RunSeconds(1);
        Assert.True(Player.Tap(L._("difficulty_0")));
        Player.RunSeconds(1);
        // The last argument ignores case when comparing scene names.
        Assert.Equal("game", Player.CurrentScene, true);
        Player.RunSeconds(3);
    }

    void StartGameWithPromo()
    {
        server.Start(url);
        Player.Start("mainMenu", data);
        // The server is started before the player, so the first start-up attempt succeeds.
        RunUntil(() => SGPromo.IsPromoReady);
        StartGame();
        Assert.True(SGPromo.IsShowingBanner);
    }

    // The banner's tap is answered by the server off the main thread: no frame runs until then.
    void TapBanner(float x, float y)
    {
        Player.Tap(x, y);
        // Up to 10 s for the banner to close; frames are not advanced meanwhile, then one frame
        // redraws the screen without it.
        Assert.True(SpinWait.SpinUntil(() => !SGPromo.IsShowingBanner, 10000));
        Player.Frame();
    }

    [Fact]
    public void PromoShowsWhenAGameStartsAndItsCloseAreaHidesItReportedShown()
    {
        StartGameWithPromo();
        // The reward strip ends in the reward amount, 100, which also matches the single reward
        // received.
        Assert.Contains(Player.LastScreen, i => i.Text != null && i.Text.EndsWith(" 100"));
        Assert.Equal(100, Assert.Single(rewards).amount);

        // The 1024x512 landscape image fills the 1920 px width (x1.875): its close button
        // (944,16,64,64) is x 1770..1890, y from 47 (above the reward strip) or 90 (without it).
        TapBanner(1830, 120);

        // Closing still sends exactly one report, for offer 1, with Clicked false and no link
        // opened.
        PromoServer.Report report = Assert.Single(server.Reports);
        Assert.Equal(1, report.OfferId);
        Assert.False(report.Clicked);
        Assert.Empty(Player.OpenedUrls);
        Assert.DoesNotContain(Player.LastScreen, i => i.Text != null && i.Text.EndsWith(" 100"));
    }

    [Fact]
    public void TapOnThePromoReportsItClickedAndOpensItsApplicationLink()
    {
        StartGameWithPromo();
        // A second tap while the first is being answered sends nothing more.
        Player.Tap(960, 540);
        TapBanner(960, 540);
        // Waits up to 1 s only to give a stray second report time to arrive; the next assert then
        // requires exactly one.
        SpinWait.SpinUntil(() => server.Reports.Count > 1, 1000);

        Assert.True(Assert.Single(server.Reports).Clicked);
        Assert.Equal(new[] { "market://details?id=com.example.promo" }, Player.OpenedUrls);
        // A failure inside the client's callback would be logged rather than thrown, so the log is
        // checked for it.
        Assert.DoesNotContain(Player.Log, l => l.StartsWith("SGCenter client callback failed"));
    }

    [Fact]
    public void AnOfferWhoseImageFailsToDownloadIsNotShown()
    {
        string promoData = Path.Combine(data, "PromoData");
        Directory.CreateDirectory(promoData);
        // Every data file except offer1_portrait.png is copied, so that image cannot be
        // downloaded.
        foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PromoData")))
            if (Path.GetFileName(file) != "offer1_portrait.png")
                File.Copy(file, Path.Combine(promoData, Path.GetFileName(file)));
        var brokenServer = new PromoServer.Server(promoData);
        brokenServer.Start(url);
        try
        {
            Player.Start("mainMenu", data);
            RunUntil(() => Player.Log.Any(l => l.StartsWith("SGCenter successfully initialized")));
            // About 2 s more of frames after initialization, time enough for the offer to become
            // ready if it were going to.
            for (int i = 0; i < 200; i++)
            {
                Player.Frame();
                Thread.Sleep(10);
            }
            Assert.False(SGPromo.IsPromoReady);
            StartGame();
            Assert.False(SGPromo.IsShowingBanner);
        }
        finally { brokenServer.Stop(); }
    }

    [Fact]
    public void AFailedStartIsRetriedEvery10SecondsUntilTheServerAnswers()
    {
        Player.Start("mainMenu", data);
        // No server is running yet, so the first start-up attempt fails and logs this.
        RunUntil(() => Player.Log.Any(l => l.StartsWith("Couldn't initialize SGPromo.")));
        server.Start(url);
        // Five seconds after the failure is too early for the next attempt, so the promo is still
        // not ready; the later RunUntil covers the rest of the interval.
        Player.RunSeconds(5);
        Assert.False(SGPromo.IsPromoReady);
        RunUntil(() => SGPromo.IsPromoReady);

        // The retry delivers the reward exactly once.
        Assert.Single(rewards);
    }

    [Fact]
    public void FullVersionShowsNoPromo()
    {
        server.Start(url);
        Player.Start("mainMenu", data);
        // Removing the banner after start-up but before the promo is ready still prevents it from
        // showing in the game.
        Options.RemoveBanner();
        RunUntil(() => SGPromo.IsPromoReady);
        StartGame();

        Assert.False(SGPromo.IsShowingBanner);
    }
}
