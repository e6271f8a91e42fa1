// The Preview scene answering the hosting page's calls, and the Pirated notice. The start program
// prints nothing about the preview's models, so their materials and cameras are checked on the
// scene built in this process, calling the methods by name as the page does.
using System.Threading;
using UnityEngine;
using Xunit;
using static StartProgram;

[Collection("Engine")]
public class PreviewTests
{
    // A 3x2 red PNG.
    const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAYAAACddGYaAAAAEUlEQVR42mP4z8DwH4YZkDkAm34L9Q9fJiIAAAAASUVORK5CYII=";
    // The shirt shades Start gives every model (from white).
    const string WhiteLow = "RGBA(0.667, 0.667, 0.667, 1.000)";

    static PreviewManager LoadPreview()
    {
        StartProgram.LoadScene("Preview");
        return GameObject.Find("PreviewManager").GetComponent<PreviewManager>();
    }

    static Material Mat(GameObject o, int slot)
    {
        return o.GetComponent<Renderer>().sharedMaterials[slot];
    }

    static GameObject Model(PreviewManager pm, int i)
    {
        return pm.models[i].GetComponent<Hero>().heroModelObject;
    }

    [Fact]
    public void PreviewStartsAndAnswersThePage()
    {
        string script = "frames 100\nframes 30\ncall PreviewManager SetColorFor0 ff0000\ncall PreviewManager SetTextureFromBase64For1 " + Png
            + "\ncall PreviewManager SetTextureFromWWWFor2 crest.png\ncall PreviewManager PrepareTwoPovs\n";
        string output = StartProgram.Run(StartProgram.NewDataFolder(), script, "Preview");
        // InitPreview goes to the page only after Start's two seconds (120 frames).
        Assert.True(output.IndexOf("[ExternalCall] InitPreview()") > output.IndexOf("> frames 30"), output);
        Assert.DoesNotContain("[Exception]", output);
    }

    [Fact]
    public void PageCallsRecolourSetTheCrestAndSplitTheScreen()
    {
        PreviewManager pm = LoadPreview();
        pm.gameObject.SendMessage("SetColorFor0", "ff0000");
        pm.gameObject.SendMessage("SetTextureFromBase64For1", Png);
        pm.gameObject.SendMessage("PrepareTwoPovs");
        // Red's dark and light shades on model 0's shirt and posts; model 1 keeps white's.
        foreach (GameObject o in new[] { Model(pm, 0), pm.goalPostsLeft[0], pm.goalPostsRight[0] })
        {
            Assert.Equal("RGBA(0.667, 0.000, 0.000, 1.000)", Mat(o, 0).GetColor("_Color").ToString());
            Assert.Equal("RGBA(1.000, 0.000, 0.000, 1.000)", Mat(o, 0).GetColor("_SpecColor").ToString());
        }
        Assert.Equal(WhiteLow, Mat(Model(pm, 1), 0).GetColor("_Color").ToString());
        Texture crest = Mat(Model(pm, 1), 1).mainTexture;
        Assert.Equal(3, crest.width);
        Assert.Equal(2, crest.height);
        Assert.False(pm.cameras[2].enabled || pm.cameras[3].enabled);
        Assert.Equal(new Rect(0, 0.5f, 1, 0.5f), pm.cameras[0].rect);
        Assert.Equal(new Rect(0, 0, 1, 0.5f), pm.cameras[1].rect);
    }

    [Fact]
    public void BadColourAndFailedDownloadChangeNothing()
    {
        PreviewManager pm = LoadPreview();
        Texture crest = Mat(Model(pm, 2), 1).mainTexture;
        // Fewer than six characters: the colour is left alone.
        pm.gameObject.SendMessage("SetColorFor3", "red");
        Assert.Equal(WhiteLow, Mat(Model(pm, 3), 0).GetColor("_Color").ToString());
        // domain3D cannot be reached here: the download fails and the crest stays.
        pm.gameObject.SendMessage("SetTextureFromWWWFor2", "crest.png");
        for (int i = 0; i < 1500 && Engine.DownloadsRunning > 0; i++) Thread.Sleep(10);
        Frames(2);
        Assert.Same(crest, Mat(Model(pm, 2), 1).mainTexture);
    }

    [Fact]
    public void PiratedShowsTheNoticeAndOpensTheOfficialSite()
    {
        string output = StartProgram.Run(StartProgram.NewDataFolder(), "frames 2\n", "Pirated");
        Assert.Contains("[OpenURL] " + StaticVariables.domain, output);
        Assert.Contains("[Label] You can play the game at: www.gamesite.example", output);
    }
}
