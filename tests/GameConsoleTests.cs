using System;
using System.Linq;
using Solvira.Utility;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameConsoleTests : SceneTest
{
    /// <summary>
    /// The Count child sits on the template, so each row made from it carries its own counter text.
    /// </summary>
    GameConsole MakeConsole()
    {
        GameObject managers = Make("Managers");
        GameConsole console = managers.AddComponent<GameConsole>();
        GameObject panel = Make("Panel", managers.transform);
        panel.SetActive(false);
        GameObject template = Make("Template", panel.transform);
        Make("Count", template.transform).AddComponent<Text>();
        GameObject container = Make("Container", panel.transform);
        container.AddComponent<OptimizedVerticalLayoutGroup>();
        console.mainPanel = panel;
        console.template = template.AddComponent<Text>();
        console.container = container.transform;
        return console;
    }

    /// <summary>
    /// Opens the panel and plays frames until the row of that title is made; earlier tests'
    /// entries stay queued, as the console keeps them all.
    /// </summary>
    static Transform Row(GameConsole console, string title)
    {
        // Quote is pressed only when the panel is hidden, because pressing it on an open panel
        // closes it, as the last assertion of the first test shows.
        Engine.Frame(console.mainPanel.activeSelf ? new string[0] : new[] { "Quote" });
        // The 200-frame cap makes a row that never appears come back as null instead of looping
        // forever.
        for (int i = 0; i < 200 && console.container.Find(title) == null; i++)
        {
            Engine.Frame();
        }
        return console.container.Find(title);
    }

    static string Count(Transform row) => row.Find("Count").GetComponent<Text>().text;

    [Fact]
    public void EntriesBecomeRowsWhileThePanelIsOpen()
    {
        // Logged before any console exists, yet it still becomes a row later.
        GameConsole.Log("[Test] early", "before the console");
        GameConsole console = MakeConsole();
        for (int i = 0; i < 3; i++)
        {
            GameConsole.Log("[Test] repeated");
        }
        Engine.Frame();
        // The panel is still hidden, so a frame makes no rows.
        Assert.Equal(0, console.container.childCount);

        Assert.Equal("<b>[Test] early</b>\n<i>before the console</i>", Row(console, "[Test] early").GetComponent<Text>().text);
        Transform repeated = Row(console, "[Test] repeated");
        Assert.Equal("3", Count(repeated));
        // Rows are stacked 30 apart from 0, so with four rows the last sits at y = -90.
        Assert.Equal(-30f * (console.container.childCount - 1), console.container.GetChild(console.container.childCount - 1).localPosition.y);

        // A new console's rows replace the counters of the old one's.
        UnityEngine.Object.Destroy(console.gameObject);
        console = MakeConsole();
        // The count of 3 survives destroying the console and building a new one.
        Assert.Equal("3", Count(Row(console, "[Test] repeated")));

        Engine.Frame("Quote");
        Assert.False(console.mainPanel.activeSelf);
    }

    [Fact]
    public void RowsAreBatchedCountedAndColoured()
    {
        GameConsole console = MakeConsole();
        GameConsole.Log("[Test] caught up");
        Row(console, "[Test] caught up");
        int rows = console.container.childCount;
        for (int i = 0; i < 30; i++)
        {
            GameConsole.Log("[Batch] " + i);
        }
        Engine.Frame();
        // Of 30 entries logged at once, one frame is expected to add 25 rows.
        Assert.Equal(rows + 25, console.container.childCount);

        for (int i = 0; i < 1000; i++)
        {
            GameConsole.Log("[Test] flood");
        }
        GameConsole.Log("[Test] flood");
        Transform flood = Row(console, "[Test] flood");
        for (int i = 0; i < 50; i++)
        {
            Engine.Frame();
        }
        // 1001 identical entries display as "999+" rather than the exact number.
        Assert.Equal("999+", Count(flood));
        Assert.Equal(2, Enumerable.Range(0, console.container.childCount).Count(i => console.container.GetChild(i).name == "[Test] flood"));

        GameConsole.LogWarning("[Test] warning");
        GameConsole.LogException("[Test] exception", new InvalidOperationException("broken"));
        GameConsole.Log("[Test] red", "", false, new Color(1, 0, 0));
        Assert.StartsWith("<color=#FFB440><b>", Row(console, "[Test] warning").GetComponent<Text>().text);
        // An exception row puts its message in italics under the bold title, all in #FF4040.
        Assert.Equal("<color=#FF4040><b>[Test] exception</b>\n<i>broken</i></color>", Row(console, "[Test] exception").GetComponent<Text>().text);
        // The colour Color(1, 0, 0) is written as hex #FF0000.
        Assert.Equal("<color=#FF0000><b>[Test] red</b></color>", Row(console, "[Test] red").GetComponent<Text>().text);

        Assert.Equal("Warning: <b>[Test]</b> echo\nmessage\n", Output(() => GameConsole.LogWarning("[Test] echo", "message")));
    }
}
