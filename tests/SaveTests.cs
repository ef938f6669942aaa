using System;
using System.IO;
using Xunit;

public class SaveTests
{
    // a fresh data folder and the keys GameManager sets; returns the folder the saves go to
    static string UseFreshSaveFolder()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "savetests-" + Guid.NewGuid().ToString("N")));
        SaveDocument.CurrentVersion = 1;
        SaveDocument.CurrentKey = new byte[16];
        SaveDocument.CurrentCrcKey = 0x81E265CF;
        Directory.CreateDirectory(SaveDocument.GetSavePath());
        return SaveDocument.GetSavePath();
    }

    [Fact]
    public void DocumentReadsBackWhatItWrote()
    {
        UseFreshSaveFolder();
        DateTime time = new DateTime(2013, 5, 17, 10, 30, 15, DateTimeKind.Utc).AddTicks(1234567);

        SaveArray tags = new SaveArray();
        tags.Add("circus");
        tags.Add(false);
        SaveObject player = new SaveObject();
        player["Name"] = "Ann";
        player["Coins"] = 1500;
        player["Tutorial"] = true;
        player["Tags"] = tags;
        SaveObject root = new SaveObject();
        root["LocalPlayer"] = player;
        root["LastDailyBonusTime"] = SaveUtils.SaveDateTime(time);
        root["Rotation"] = SaveUtils.SaveEnum(Placeable.RotateAngle.Angle270);

        Assert.True(new SaveDocument(root).Save("game.dat"));
        SaveDocument doc = SaveDocument.Load("game.dat");

        SaveObject loaded = (SaveObject)doc.Root["LocalPlayer"];
        Assert.Equal("Ann", (string)loaded["Name"]);
        Assert.Equal(1500, (int)loaded["Coins"]);
        Assert.True((bool)loaded["Tutorial"]);
        SaveArray loadedTags = (SaveArray)loaded["Tags"];
        Assert.Equal("circus", (string)loadedTags[0]);
        Assert.False((bool)loadedTags[1]);
        Assert.Equal(time, SaveUtils.LoadDateTime(doc.Root["LastDailyBonusTime"]));
        Assert.Equal(Placeable.RotateAngle.Angle270, SaveUtils.LoadEnum<Placeable.RotateAngle>(doc.Root["Rotation"]));
        Assert.Null(doc.Root["Missing"]);
    }

    [Fact]
    public void ChangedByteFailsTheCrcCheck()
    {
        string folder = UseFreshSaveFolder();
        SaveObject root = new SaveObject();
        root["Coins"] = 1500;
        Assert.True(new SaveDocument(root).Save("game.dat"));
        Assert.NotNull(SaveDocument.Load("game.dat"));

        // byte 8 is the first byte of the version, which would still read
        string file = Path.Combine(folder, "game.dat");
        byte[] bytes = File.ReadAllBytes(file);
        bytes[8] ^= 1;
        File.WriteAllBytes(file, bytes);

        Assert.Null(SaveDocument.Load("game.dat"));
    }
}
