/*
 * Exercises Game and its helpers directly, without rendering, typing through Play and checking
 * rows, colours and saved state. It covers the cursor and backspace, lockout after a loss,
 * clamping of an out-of-range difficulty by both SetDifficulty and the constructor, loading a
 * saved state, per-letter distance, the Util helpers and the share icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Distle.Logic;
using Xunit;

namespace Distle.Tests;

public class RulesTests
{
    [Fact]
    public void TheCursorHoldsOnTheLastCellAndBackspaceWalksBack()
    {
        var game = Play.NewGame();

        // x and 1 arrive after the fifth letter and Shift is sent raw, yet the row stays NIKAU:
        // the cursor holds on the last cell.
        Play.Type(game, "nikaux1");
        game.HandleKey(new() { Key = "Shift" });
        Assert.Equal("NIKAU", game.Words[0].ToString());

        Play.Type(game, "\b\b");
        Assert.Equal("NIK  ", game.Words[0].ToString());

        // Four backspaces against three letters leave a blank row, and the extra one does no harm.
        Play.Type(game, "\b\b\b\b");
        Assert.Equal("     ", game.Words[0].ToString());
    }

    [Fact]
    public void AfterALossKeysChangeNoRow()
    {
        var game = Play.NewGame();
        Play.Type(game, string.Concat(Play.Losing.Select(w => w + "\n")));
        Assert.True(game.IsGameOver);
        Assert.False(game.IsWin);

        // Backspace, a letter, the answer and Enter after the loss change no row and cannot turn
        // it into a win.
        Play.Type(game, "\bx" + Play.Answer() + "\n");
        Assert.Equal(Play.Losing.Select(w => w.ToUpper()), game.Words.Select(w => w.ToString()));
        Assert.False(game.IsWin);
        Assert.StartsWith($"Distle {DateTime.Now:yyyy-MM-dd} X/6", game.GetShareMessage());
    }

    [Fact]
    public void ADifficultyPastTheTopStillGivesALegendAndScoresARow()
    {
        var game = Play.NewGame();
        // 25 is clamped to 23, yet the heat map keeps its 26 entries, the last one green.
        game.SetDifficulty(25);
        Assert.Equal(23, game.Difficulty);

        var heatMap = game.GenerateHeatMap();
        Assert.Equal(26, heatMap.Count);
        Assert.Equal("rgb(57,172,57)", heatMap[^1]);

        Play.Type(game, "nikau\n");
        Assert.All(game.Words[0].Letters, l => Assert.NotEqual("transparent", l.Color));

        // The constructor's third argument clamps the same way and gives identical colours for the
        // same guess.
        var built = new Game(new HashSet<string>(DefaultWordList.Words), 6, 25);
        Assert.Equal(23, built.Difficulty);
        Play.Type(built, "nikau\n");
        Assert.Equal(game.Words[0].Letters.Select(l => l.Color), built.Words[0].Letters.Select(l => l.Color));
    }

    [Fact]
    public void ALoadScoresOnlySubmittedRows()
    {
        var game = Play.NewGame();
        // SWACX stays unsubmitted, so after loading it keeps its letters but no colour.
        Play.Type(game, "nikau\nswacx\n");

        var loaded = Play.NewGame();
        loaded.LoadState(game.GetStateJson());
        Assert.NotEqual("transparent", loaded.Words[0].Letters[0].Color);
        Assert.Equal("SWACX", loaded.Words[1].ToString());
        Assert.All(loaded.Words[1].Letters, l => Assert.Equal("transparent", l.Color));

        // Loading the JSON literal null throws NullReferenceException, and this test pins that
        // behaviour.
        Assert.Throws<NullReferenceException>(() => loaded.LoadState("null"));
    }

    [Fact]
    public void DistanceIsPerLetterAndABlankRowGivesMinusOne()
    {
        var word = new GameWord();
        word.Letters[0].Char = 'B';
        // With four blank letters the total is -1 and the word is not evaluated, though B against
        // D already has distance 2.
        Assert.Equal(-1, word.CalculateDistance("DDDDD"));
        Assert.Equal(2, word.Letters[0].Distance);
        Assert.False(word.IsEvaluated());

        foreach (var letter in word.Letters.Skip(1))
        {
            letter.Char = 'F';
        }

        // B to D is 2 and each F to D is 2, so the total is 2 + 4 × 2 = 10.
        Assert.Equal(10, word.CalculateDistance("DDDDD"));
        Assert.True(word.IsEvaluated());
    }

    [Fact]
    public void UtilMapsAndHashesStably()
    {
        // Linear map: 5 lies halfway across 0..10, so the result lies halfway across 10..15, which
        // is 12.5.
        Assert.Equal(12.5, Util.Map(5, 0, 10, 10, 15));
        Assert.NotEqual(Util.StableStringHashCode("ab"), Util.StableStringHashCode("ac"));
        // A string and the same string extended after a NUL character hash alike.
        Assert.Equal(Util.StableStringHashCode("ab"), Util.StableStringHashCode("ab\0c"));
    }

    [Fact]
    public void ShareIconsRunFromGreenToBlack()
    {
        var game = Play.NewGame();

        // Across the range 0..25, distance 0 gives the green square, 1 the yellow one and 25 the
        // black one.
        Assert.Equal("\U0001F7E9", game.UnicodeHeatMapIcon(0, 0, 25));
        Assert.Equal("\U0001F7E8", game.UnicodeHeatMapIcon(1, 0, 25));
        Assert.Equal("\u2B1B", game.UnicodeHeatMapIcon(25, 0, 25));
    }
}
