namespace JalbeVia.Data
{
    /// <summary>
    /// Implicit values from 0; appending keeps the existing numbers.
    /// </summary>
    public enum SoundEffectAction
    {
        Default,
        Shoot,
        Use,
        Hit,
        Death,
        Spawn,

        // Other names for Shoot, as the client code writes them.
        SHOOT = Shoot,
        Attack = Shoot
    }
}
