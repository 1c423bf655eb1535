/*
 * Drives the rendered App through bUnit the way a player would, sending characters as key-downs on
 * the board and reading letters and inline colours back from the row cells. Every helper finds
 * cells under .board or .legend, then reads their text or their style attribute. The tests cover
 * accepting and refusing words, winning, losing and the share text, saving to and restoring from
 * localStorage through JS interop, the difficulty input and its clamping, the legend order, and
 * that every answer is also a guessable word.
 */
using System;
using System.Linq;
using AngleSharp.Dom;
using Bunit;
using Distle.Logic;
using Xunit;

namespace Distle.Tests;

public class PageTests : BunitContext
{
    /// <summary>
    /// Style colour for an exact letter; the last legend cell and every cell of a winning row carry
    /// it.
    /// </summary>
    private const string Green = "rgb(57,172,57)";

    public PageTests()
    {
        // Loose mode makes unconfigured JS calls such as localStorage return defaults instead of
        // throwing, so a plain render starts with no saved game; one test later sets up getItem to
        // feed a save in.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>
    /// Each character becomes a key-down on the board through Play.Key; the tests use \n to submit
    /// a row and \b to erase a letter.
    /// </summary>
    private static void Type(IRenderedComponent<App> page, string keys)
    {
        foreach (var c in keys)
        {
            page.Find(".board").KeyDown(Play.Key(c));
        }
    }

    /// <summary>
    /// Counts only .row elements under .board, so legend cells never shift the row index.
    /// </summary>
    private static IHtmlCollection<IElement> Cells(IRenderedComponent<App> page, int row)
    {
        return page.FindAll(".board .row")[row].QuerySelectorAll(".cell");
    }

    private static string Text(IRenderedComponent<App> page, int row)
    {
        return string.Concat(Cells(page, row).Select(c => c.TextContent));
    }

    /// <summary>
    /// A row counts as scored only when no cell's style still contains transparent.
    /// </summary>
    private static bool Coloured(IRenderedComponent<App> page, int row)
    {
        return Cells(page, row).All(c => !c.GetAttribute("style")!.Contains("transparent"));
    }

    private static string[] Legend(IRenderedComponent<App> page)
    {
        return page.FindAll(".legend .cell").Select(c => c.GetAttribute("style")!).ToArray();
    }

    private static string[] Row(IRenderedComponent<App> page)
    {
        return Cells(page, 0).Select(c => c.GetAttribute("style")!).ToArray();
    }

    [Fact]
    public void PlayScoresAWordOfTheListAndRefusesTheRest()
    {
        var page = Render<App>();

        // Three letters and Enter: the row keeps its two blanks and stays unscored.
        Type(page, "nik\n");
        Assert.Equal("NIK  ", Text(page, 0));
        Assert.False(Coloured(page, 0));

        // NIKAX fills the row but is not accepted, so it stays unscored and still editable.
        Type(page, "ax\n");
        Assert.Equal("NIKAX", Text(page, 0));
        Assert.False(Coloured(page, 0));

        // Backspace swaps X for U; NIKAU is accepted and scored, while the next row stays
        // untouched.
        Type(page, "\bu\n");
        Assert.Equal("NIKAU", Text(page, 0));
        Assert.True(Coloured(page, 0));
        Assert.False(Coloured(page, 1));
    }

    [Fact]
    public void TheDaysAnswerWinsAndLaterKeysChangeNothing()
    {
        var page = Render<App>();

        Type(page, Play.Answer() + "\n");
        Assert.All(Cells(page, 0), c => Assert.Contains(Green, c.GetAttribute("style")));
        // The share text in the pre element reports a win on the first of six rows.
        Assert.Contains("1/6", page.Find("pre").TextContent);

        Type(page, "nikau\n");
        // After the win, further typing reaches no row.
        Assert.Equal("     ", Text(page, 1));
    }

    [Fact]
    public void ALostGameSharesItsScoredRows()
    {
        var page = Render<App>();
        // No share text exists until the game ends.
        Assert.Empty(page.FindAll("pre"));

        Type(page, string.Concat(Play.Losing.Select(w => w + "\n")));

        var share = page.Find("pre").TextContent.Split('\n');
        Assert.EndsWith(" X/6", share[0]);
        // Skips the header and the line after it, then expects one non-empty line per losing row.
        Assert.Equal(6, share.Skip(2).Count(l => l.Length > 0));
    }

    [Fact]
    public void EnterSavesAndASameDaySaveComesBackButAnotherDaysIsDropped()
    {
        var page = Render<App>();
        Type(page, "nikau\n");
        // Submitting a row makes exactly one setItem call under the key state, with letters
        // serialised as Char fields.
        var saved = JSInterop.Invocations["localStorage.setItem"].Single().Arguments;
        Assert.Equal("state", saved[0]);
        Assert.Contains("\"Char\":\"N\"", (string)saved[1]!);

        // Builds a save outside the UI at difficulty 5, to be fed back through getItem.
        var game = Play.NewGame();
        game.SetDifficulty(5);
        Play.Type(game, "nikau\n");
        var json = game.GetStateJson();

        JSInterop.Setup<string?>("localStorage.getItem", "state").SetResult(json);
        var resumed = Render<App>();
        Assert.Equal("NIKAU", Text(resumed, 0));
        Assert.True(Coloured(resumed, 0));
        Assert.Equal("5", resumed.Find("input").GetAttribute("value"));

        // Swapping today's date in the JSON for an old one makes it another day's save, so App
        // drops it: a blank row and difficulty 1.
        JSInterop.Setup<string?>("localStorage.getItem", "state").SetResult(json.Replace(DateTime.Now.ToString("yyyy-MM-dd"), "2000-01-01"));
        var fresh = Render<App>();
        Assert.Equal("     ", Text(fresh, 0));
        Assert.Equal("1", fresh.Find("input").GetAttribute("value"));
    }

    [Fact]
    public void DifficultyChangesTheLegendAndIsClampedOnTheInput()
    {
        var page = Render<App>();
        Type(page, "nikau\n");
        var before = Legend(page);
        var row = Row(page);

        // Difficulty 10 recolours both the legend and the row that was already scored.
        page.Find("input").Change("10");
        Assert.Equal("10", page.Find("input").GetAttribute("value"));
        Assert.NotEqual(before, Legend(page));
        Assert.NotEqual(row, Row(page));

        // 0 is raised to 1, which restores exactly the earlier colours, so the game starts at
        // difficulty 1.
        page.Find("input").Change("0");
        Assert.Equal("1", page.Find("input").GetAttribute("value"));
        Assert.Equal(before, Legend(page));
        Assert.Equal(row, Row(page));
    }

    [Fact]
    public void LegendRunsFromTheFarthestDistanceToZero()
    {
        var page = Render<App>();
        var labels = page.FindAll(".legend .cell").Select(c => c.TextContent).ToArray();

        // Twenty-six labels running from 25 down to 0, one per possible letter distance.
        Assert.Equal(Enumerable.Range(0, 26).Reverse().Select(i => i.ToString()), labels);
        Assert.Contains("rgb(0,0,0)", Legend(page).First());
        Assert.Contains(Green, Legend(page).Last());
    }

    [Fact]
    public void EveryAnswerCanBeGuessed()
    {
        // There are at least 365 answers and each is also in the guess list, so any day's answer
        // can be typed and accepted.
        Assert.True(DefaultAnswers.Words.Length >= 365);
        Assert.All(DefaultAnswers.Words, w => Assert.Contains(w, DefaultWordList.Words));
    }
}
