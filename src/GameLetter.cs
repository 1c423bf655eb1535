/*
 * One grid cell: a space marks it empty, and distance and color are recomputed after loading
 * rather than saved.
 */
using Newtonsoft.Json;

namespace Distle.Logic;

public class GameLetter
{
    public char Char { get; set; } = ' ';

    [JsonIgnore] public int Distance { get; set; } = -1;

    [JsonIgnore] public string Color { get; set; } = "transparent";

    public bool IsClear()
    {
        return Char == ' ';
    }

    public void Clear()
    {
        Char = ' ';
    }
}
