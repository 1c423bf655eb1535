using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;

namespace Distle.Logic;

/// <summary>
/// Handles logic related to the game.
/// </summary>
public class Game
{
    private readonly HashSet<string> _wordset;
    private readonly string _answer;
    private GameState _state;
    
    public List<GameWord> Words => _state.Words;

    public int Difficulty => _state.Difficulty;

    public bool IsWin { get; private set; }
    public bool IsGameOver { get; private set; }

    /// <summary>
    /// Called when the game state changes.
    /// Which means whenever the user inputs
    /// a character or submits a row.
    /// </summary>
    public event Action? OnChange;
    
    /// <summary>
    /// Called whenever we reach a state where the
    /// game can be saved. For example after submitting
    /// a word row.
    /// Another possability would be to save after every
    /// character that is entered, but that just adds
    /// unnecessary clutter.
    /// </summary>
    public event Action? OnStableState;

    /// <summary>
    /// The first word fixes the word length for the whole set; an empty set throws from First().
    /// Every word is stored uppercase, so lookups must uppercase too.
    /// </summary>
    public Game(HashSet<string> wordSet, int words = 6, int difficulty = 1)
    {
        _state = new GameState
        {
            Day = DateTime.Now.ToString("yyyy-MM-dd"),
            WordIndex = 0,
            LetterIndex = 0,
            Difficulty = difficulty,
            WordLength = wordSet.First().Length
        };

        _wordset = new HashSet<string>();

        foreach (var word in wordSet)
        {
            if (word.Length != _state.WordLength)
            {
                throw new Exception("All words in the word list must have equal length");
            }

            _wordset.Add(word.ToUpper());
        }

        _state.Words = new List<GameWord>(words);

        for (int i = 0; i < words; i++)
        {
            _state.Words.Add(new GameWord(_state.WordLength));
        }

        // The difficulty given here takes the same clamp as one set later.
        SetDifficulty(difficulty);
        
        // The answer is computed once at construction, so a game left open past midnight keeps the
        // previous day's answer.
        _answer = GetDailyWord().ToUpper();
    }

    /// <summary>
    /// Loads the game state from a Json string.
    /// </summary>
    /// <param name="json">string</param>
    public void LoadState(string json)
    {
        var state = JsonConvert.DeserializeObject<GameState>(json);
        if (state == null)
        {
            throw new NullReferenceException();
        }

        // A save from another day is discarded and the fresh board stays; only a same-day save
        // replaces the state.
        if (DateTime.Now.ToString("yyyy-MM-dd") != state.Day)
        {
            Console.WriteLine("New day, new opportunities");
        }
        else
        {
            Console.WriteLine("State loaded");
            _state = state;
            // Distances and colours are not serialized, so they must be rebuilt from the restored
            // letters before drawing.
            Evaluate();
        }

        OnChange?.Invoke();
    }

    /// <summary>
    /// Gets the current game state serialized to Json.
    /// </summary>
    /// <returns>string</returns>
    public string GetStateJson()
    {
        return JsonConvert.SerializeObject(_state);
    }
    
    /// <summary>
    /// Handles key press events.
    /// We assume a valid class like KeyboardEventArgs is provided.
    /// We ignore modifier keys, arrow keys, etc.
    /// </summary>
    /// <param name="e">KeyboardEventArgs</param>
    public void HandleKey(KeyboardEventArgs e)
    {
        // A finished game, won or lost, freezes input.
        if (IsGameOver)
        {
            return;
        }

        if (e.Key == "Backspace")
        {
            ClearLetter();
            OnChange?.Invoke();
            return;
        }
        
        // We assume a valid class is provided
        if (e.Code == "Enter" || e.Code == "NumpadEnter" || e.Key == "Enter")
        {
            SubmitRow();

            OnChange?.Invoke();
            OnStableState?.Invoke();
            return;
        }

        // Named keys like "Shift" or "ArrowLeft" are longer than one character and are dropped
        // here; printable keys are single characters.
        if (e.Key.Length > 1)
        {
            return;
        }

        char c = e.Key.ToUpper().First();

        SetLetter(c);
        OnChange?.Invoke();
    }

    /// <summary>
    /// Sets the difficulty.
    /// Implicitly clamps between 1 and the highest difficulty whose gradient keeps two stops.
    /// </summary>
    /// <param name="diff">int</param>
    public void SetDifficulty(int diff)
    {
        _state.Difficulty = diff;

        if (_state.Difficulty < 1)
        {
            _state.Difficulty = 1;
        }

        if (_state.Difficulty > _state.MaxDistance - 2)
        {
            _state.Difficulty = _state.MaxDistance - 2;
        }
        
        UpdateColors();
        OnChange?.Invoke();
    }

    /// <summary>
    /// IsWin only ever turns on here. Every submitted (locked) row is recomputed; a row that was
    /// typed but refused, and saved that way, stays unscored after a load.
    /// </summary>
    private void Evaluate()
    {
        foreach (GameWord word in _state.Words.Where(w => w.Locked))
        {
            IsWin |= word.CalculateDistance(_answer) == 0;
        }

        // The game ends when MaxGuesses rows are fully evaluated or any row matches the answer.
        IsGameOver = GetScore() == _state.MaxGuesses || IsWin;

        UpdateColors();
    }

    private void UpdateColors()
    {
        foreach (GameWord word in _state.Words)
        {
            foreach (GameLetter letter in word.Letters)
            {
                // Letters with no distance yet, or with no character, stay uncoloured.
                letter.Color = letter.Distance < 0 || letter.IsClear() ? "transparent" : CssHeatMapColor(letter.Distance, 0, _state.MaxDistance);
            }
        }
    }

    private bool IsValidWord(string word)
    {
        return _wordset.Contains(word.ToUpper());
    }

    private static bool IsValidChar(char c)
    {
        return c is >= 'A' and <= 'Z';
    }

    private void SubmitRow()
    {
        // The cursor stops on the last cell instead of passing it, so a full row means the last
        // index is reached and that cell holds a letter.
        if (_state.LetterIndex != _state.WordLength - 1 || _state.CurrentLetter.IsClear())
        {
            return;
        }

        // A word not in the list is rejected with no change; the row stays editable.
        if (!IsValidWord(_state.CurrentWord.ToString()))
        {
            return;
        }
        
        // Evaluation must come before NextWord, because NextWord moves CurrentWord to the next
        // row.
        _state.CurrentWord.Lock();
        Evaluate();
        
        _state.NextWord();
    }

    private void ClearLetter()
    {
        // A filled cell is cleared in place. Only an already empty cell moves the cursor back,
        // which lets the filled last cell of a row be cleared without moving.
        if (!_state.CurrentLetter.IsClear())
        {
            _state.CurrentLetter.Clear();
            return;
        }
        
        _state.PreviousLetter();
        _state.CurrentLetter.Clear();
    }

    private bool SetLetter(char c)
    {
        // Refusing a filled cell stops typing over the last cell once the cursor is held there.
        if (!IsValidChar(c) || !_state.CurrentLetter.IsClear())
        {
            return false;
        }

        _state.CurrentLetter.Char = c;
        _state.NextLetter();
        return true;
    }

    private int GetScore()
    {
        int count = 0;
        foreach (GameWord word in _state.Words)
        {
            if (word.IsEvaluated())
            {
                count++;
            }
        }

        return count;
    }

    private string GetScoreMessage()
    {
        int score = GetScore();
        string result = score.ToString();
        if (score == _state.MaxGuesses && !IsWin)
        {
            result = "X";
        }

        // This uses the clock at share time, not the saved Day.
        return $"Distle {DateTime.Now:yyyy-MM-dd} {result}/{_state.MaxGuesses}";
    }
    
    /// <summary>
    /// Generates the HeatMap.
    /// </summary>
    public List<string> GenerateHeatMap()
    {
        List<string> heatmap = new List<string>();
        
        // The zero is the last element.
        // The top value is at index 0.
        // So we go from high to zero
        for (int i = _state.MaxDistance; i >= 0; i--)
        {
            heatmap.Add(CssHeatMapColor(i, 0, _state.MaxDistance));
        }

        return heatmap;
    }

    public string GetShareMessage()
    {
        var message = GetScoreMessage();
        message += "\n\n";
        foreach (var word in _state.Words)
        {
            if (!word.IsEvaluated())
            {
                break;
            }

            string line = "";

            foreach (var letter in word.Letters)
            {
                line += UnicodeHeatMapIcon(letter.Distance, 0, _state.MaxDistance);
            }

            message += line + "\n";
        }

        return message;
    }
    
    /// <summary>
    /// Picks the answer of the day from the default answers.
    /// </summary>
    private string GetDailyWord()
    {
        // The seed uses a "yyyy-dd-MM" string, unlike the "yyyy-MM-dd" Day string, so changing
        // either format changes which word is picked for each day. The result is the same for
        // everyone on the same local date.
        var random = new Random(Util.StableStringHashCode(DateTime.Now.ToString("yyyy-dd-MM")));
        int at = random.Next(DefaultAnswers.Words.Length);

        return DefaultAnswers.Words[at].ToUpper();
    }

    /// <summary>
    /// This function goes from green over yellow and red to black.
    /// </summary>
    /// <returns>What you need to supply as a color attribute value in CSS</returns>
    public string CssHeatMapColor(double value, double min = 0, double max = 0)
    {
        Util.Color black = new()
        {
            R = 000,
            G = 000,
            B = 000
        };

        Util.Color deep_blue = new()
        {
            R = 57,
            G = 57,
            B = 172
        };

        Util.Color blueish_purple = new()
        {
            R = 113,
            G = 57,
            B = 172
        };

        Util.Color deep_red = new()
        {
            R = 172,
            G = 57,
            B = 57
        };

        Util.Color orange = new()
        {
            R = 172,
            G = 113,
            B = 57
        };

        Util.Color yellow = new()
        {
            R = 172,
            G = 172,
            B = 57
        };

        Util.Color deep_green = new()
        {
            R = 57,
            G = 172,
            B = 57
        };

        Util.Color[] colors = { deep_green, yellow, orange, deep_red, blueish_purple, deep_blue, black };

        // Intercept edge cases
        if (value == 0)
        {
            return deep_green.ToCssRGB();
        }

        // Map the value with the boundaries provided
        int stop_count = _state.MaxDistance - _state.Difficulty;
        // The gradient has MaxDistance - Difficulty stops, for example 25 - 1 = 24. SetDifficulty
        // keeps at least two, so Map never gets a zero-width source range.
        var blender_colors = new Util.Color[stop_count];
        
        // Create an array containing stops
        for (int i = 0; i < stop_count; i++)
        {
            // Map the current position stop to color stop interval
            double mapped = Util.Map(i, 0, stop_count - 1, 0, colors.Length - 1);
            
            // Get the colors between which we want to interpolate
            Util.Color color1 = colors[(int)Math.Floor(mapped)];
            // When mapped is a whole number, floor and ceiling pick the same colour and t is 0.
            Util.Color color2 = colors[(int)Math.Ceiling(mapped)];

            // Calculate the interpolation value
            // https://stackoverflow.com/a/2573586
            double t = mapped - Math.Truncate(mapped);

            // Create the interpolation
            var color = Util.LerpRGB(color1, color2, t);
            
            // Insert it at the current position (index) into the gradient
            blender_colors[i] = color;
        }

        // Get the array position to use
        int at = (int) Math.Ceiling(Util.Map(value, min, max, 0, stop_count - 1));
        
        // Get the corresponding color and return it as a string
        return blender_colors[at].ToCssRGB();
    }

    /// <summary>
    /// Creates a string containing a Unicode char for use in the Share Message.
    /// </summary>
    /// <returns>Unicode string.</returns>
    public string UnicodeHeatMapIcon(double value, double min = 0, double max = 1)
    {
        string icon_black = Char.ConvertFromUtf32(0x2B1B);
        string icon_blue = Char.ConvertFromUtf32(0x1F7E6);
        string icon_purple = Char.ConvertFromUtf32(0x1F7EA);
        string icon_red = Char.ConvertFromUtf32(0x1F7E5);
        string icon_orange = Char.ConvertFromUtf32(0x1F7E7);
        string icon_yellow = Char.ConvertFromUtf32(0x1F7E8);
        string icon_green = Char.ConvertFromUtf32(0x1F7E9);

        string[] icons = { icon_black, icon_blue, icon_purple, icon_red, icon_orange, icon_yellow, icon_green };

        // Intercept edge cases
        if (value == 0)
        {
            return icon_green;
        }

        // Get the Unicode char at position closest
        int at = Util.MapInt(value, max, min, 0, icons.Length - 1);

        // Return the Unicode char as a string
        return icons[at];
    }
}
