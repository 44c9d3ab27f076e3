using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.Objects.Aoes;

/// <summary>
/// An area shape drawn on the ground by the AoeObjectLayer. The layer hides its children and
/// draws them itself inside the batch of their AoeType, so the node keeps updating while hidden
/// and removes itself once its LifeTime (in seconds) has run out.
/// </summary>
public abstract class AoeNode : Node
{
    /// <summary>
    /// Seconds left before the node removes itself. It never ends unless set.
    /// </summary>
    public float LifeTime = float.PositiveInfinity;

    protected AoeNode()
    {
        UpdateOnHidden = true;
    }

    public abstract AoeTypes AoeType { get; }

    public override void Update(ClientTime time)
    {
        base.Update(time);

        LifeTime -= time.ElapsedSec;
        if (LifeTime <= 0)
            RemoveFromParent();
    }

    /// <summary>
    /// The layer calls this inside the batch of the node's shape; Hidden is set by the layer and
    /// is therefore not checked here.
    /// </summary>
    public override void Draw(GameRenderer renderer, float alpha)
    {
        DrawShape(renderer, CurrentColor * (alpha * Alpha));
    }

    protected abstract void DrawShape(GameRenderer renderer, Color color);
}
