using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class RewardTests
{
    ITestOutputHelper _out;
    public RewardTests(ITestOutputHelper o) { _out = o; }

    [Fact]
    public void Explore()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup, 60));
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized && GameObject.Find("HUD/ShopButton").GetComponent<UIButton>().controlIsEnabled, 60));
        LocalPlayer p = GameManager.Instance.LocalPlayer;
        _out.WriteLine($"lvl {p.Level} xp {p.Xp} sc {p.SoftCurrency} hc {p.HardCurrency} last {p._lastDailyBonusTime:o} now {DateTime.UtcNow:o}");
        p._lastDailyBonusTime -= TimeSpan.FromHours(25);
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized, 60));
        p = GameManager.Instance.LocalPlayer;
        _out.WriteLine($"lvl {p.Level} xp {p.Xp} sc {p.SoftCurrency} hc {p.HardCurrency} last {p._lastDailyBonusTime:o}");
        p._lastDailyBonusTime -= TimeSpan.FromHours(25);
        Game.Frames(2);
        _out.WriteLine($"lvl {p.Level} xp {p.Xp} sc {p.SoftCurrency} hc {p.HardCurrency} last {p._lastDailyBonusTime:o}");
        p._lastDailyBonusTime -= TimeSpan.FromHours(49);
        Game.Frames(2);
        _out.WriteLine($"lvl {p.Level} xp {p.Xp} sc {p.SoftCurrency} hc {p.HardCurrency} last {p._lastDailyBonusTime:o}");
        Engine.Pause(true);
        _out.WriteLine(File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_PATH"), "ngserv", "notifications")));
        Engine.Pause(false);
        _out.WriteLine(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_PATH"), "ngserv", "notifications")).ToString());
    }

    void TapOn(GameObject o)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
        Game.Input(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }
}
