/*
 * Lists five area-of-effect shapes, with implicit values 0 (Circle) to 4 (Triangle).
 */
namespace FensaLia.Darza.Game.Objects.Aoes;

public enum AoeTypes
{
    Circle,
    Donut,
    Rectangle,
    Cone,
    Triangle
}
