/*
 * Serializable game progress: the rows, the limits, and a word-and-letter cursor that the move
 * methods below keep inside the grid.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Distle.Logic;

public class GameState
{
    public string? Day { get; set; }
    public List<GameWord> Words { get; set; }
    public int WordLength { get; set; }
    public int MaxGuesses { get; set; } = 6;
    public int MaxDistance { get; set; } = 25;
    public int Difficulty { get; set; }
    public int WordIndex { get; set; }
    public int LetterIndex { get; set; }

    [JsonIgnore] public GameWord CurrentWord => Words[WordIndex];

    [JsonIgnore] public GameLetter CurrentLetter => CurrentWord.Letters[LetterIndex];

    public void NextWord()
    {
        LetterIndex = 0;
        WordIndex++;

        // Clamping on the last row leaves the cursor on that row after the final submission
        // instead of indexing past it.
        if (WordIndex >= MaxGuesses)
        {
            WordIndex = MaxGuesses - 1;
        }
    }

    public void NextLetter()
    {
        LetterIndex++;

        // Typing into the last cell keeps the cursor there, so with WordLength 5 it stays at 4,
        // which SubmitRow expects.
        if (LetterIndex >= WordLength)
        {
            LetterIndex = WordLength - 1;
        }
    }

    public void PreviousLetter()
    {
        LetterIndex--;

        if (LetterIndex < 0)
        {
            LetterIndex = 0;
        }
    }
}
