/// <summary>
/// Eight directions: the four diagonals come first, then the four straight ones.
/// </summary>
public enum Direction
{
    UpLeft,
    UpRight,
    DownRight,
    DownLeft,
    Left,
    Right,
    Up,
    Down
}
