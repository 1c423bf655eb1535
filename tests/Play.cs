using System;
using System.Collections.Generic;
using System.Linq;
using Distle.Logic;
using Microsoft.AspNetCore.Components.Web;

namespace Distle.Tests;

/// <summary>
/// Drives a Game with keys as the page does, and finds the day's answer from the distances that
/// two guesses get.
/// </summary>
internal static class Play
{
    /// <summary>
    /// Six words of the list that are never an answer.
    /// </summary>
    public static readonly string[] Losing = { "nikau", "swack", "feens", "fyles", "fanes", "trode" };

    public static Game NewGame()
    {
        return new Game(new HashSet<string>(DefaultWordList.Words));
    }

    /// <summary>
    /// One key a character: '\n' is Enter, '\b' is Backspace.
    /// </summary>
    public static KeyboardEventArgs Key(char c)
    {
        return new KeyboardEventArgs { Key = c switch { '\n' => "Enter", '\b' => "Backspace", _ => c.ToString() } };
    }

    public static void Type(Game game, string keys)
    {
        foreach (var c in keys)
        {
            game.HandleKey(Key(c));
        }
    }

    public static string Answer()
    {
        var game = NewGame();
        Type(game, Losing[0] + "\n" + Losing[1] + "\n");
        var rows = game.Words.Take(2).ToList();

        return DefaultAnswers.Words.Single(a => rows.All(w => w.Letters.Select((l, i) => Math.Abs(char.ToUpper(a[i]) - l.Char) == l.Distance).All(x => x)));
    }
}
