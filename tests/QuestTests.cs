using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class QuestTests
{
    ITestOutputHelper _out;
    public QuestTests(ITestOutputHelper o) { _out = o; }

    static bool InPark()
    {
        return Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized
            && GameObject.Find("HUD/ShopButton").GetComponent<UIButton>().controlIsEnabled;
    }

    void Dump()
    {
        var db = (QuestDatabase)typeof(QuestManager).GetField("_questDatabase", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(QuestManager.Instance);
        foreach (Quest q in db.Database.Values)
            _out.WriteLine(q.QuestName + " " + q.QuestState + " " + q.CurrentEventCount + " " + q.SendQuestbegin + " " + q.Elapsed);
        LocalPlayer p = GameManager.Instance.LocalPlayer;
        _out.WriteLine("player " + p.Level + " " + p.SoftCurrency + " " + p.HardCurrency + " " + p.Xp + " tags " + string.Join(",", QuestManager.Instance.Tags));
        _out.WriteLine(string.Join("\n", UIManager.DescribeControls().Split('\n').Where(l => !l.Contains("HUD/"))));
    }

    [Fact]
    public void Explore()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup));
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(InPark));
        Dump();
        Assert.True(Game.Until(() => GameObject.Find("QuestPopupWord(Clone)") != null, 15));
        Dump();
        Game.Input("tap QuestPopupWord(Clone)/ButtonOne");
        Dump();
        Reward r = new Reward(false); r.Xp = 60;
        GameManager.Instance.LocalPlayer.ApplyReward(r);
        Game.Frames(10);
        Dump();
        Game.Frames(330);
        Dump();
    }
}
