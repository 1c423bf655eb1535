/*
 * One guess row: a fixed-length letter list, a saved lock flag, and per-letter distances that are
 * filled in when the row is scored against an answer.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Distle.Logic;

public class GameWord
{
    public List<GameLetter> Letters { get; set; }

    /// <summary>
    /// Marks a submitted row. It is saved with the state, so a load scores only submitted rows.
    /// </summary>
    [JsonProperty] public bool Locked { get; private set; }

    public GameWord(int length = 5)
    {
        Letters = new List<GameLetter>(length);

        for (int i = 0; i < length; i++)
        {
            Letters.Add(new GameLetter());
        }
    }

    public bool IsEvaluated()
    {
        // A row counts as scored only when every letter has a non-negative distance; new letters
        // start at -1.
        return Letters.All(l => l.Distance >= 0);
    }

    public int CalculateDistance(string answer)
    {
        int total = 0;

        for (int i = 0; i < answer.Length; i++)
        {
            if (Letters[i].IsClear())
            {
                // An empty cell makes the row total -1, so it never reads as a win, while letters
                // before it keep their new distances.
                total = -1;
                break;
            }

            // Distance is the gap in the alphabet, e.g. answer 'C' against guess 'F' gives 3.
            Letters[i].Distance = System.Math.Abs(answer[i] - Letters[i].Char);
            total += Letters[i].Distance;
        }

        return total;
    }

    public void Lock()
    {
        Locked = true;
    }

    public override string ToString()
    {
        return new string(Letters.Select(c => c.Char).ToArray());
    }
}
