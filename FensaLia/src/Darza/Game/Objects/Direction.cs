namespace FensaLia.Darza.Game.Objects;

/// <summary>
/// Values 0 to 3, so (d + 1) % 4 steps Right, Up, Left, Down and wraps; the opposite side is (d +
/// 2) % 4.
/// </summary>
public enum Direction
{
    Right,
    Up,
    Left,
    Down,
};

public enum AnimationState
{
    Still,
    Move,
    Attack,
    /// <summary>
    /// Another name for Still, the resting state; its value 0 also indexes an object's first
    /// animation.
    /// </summary>
    Idle = Still
};
