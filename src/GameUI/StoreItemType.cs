namespace GameUI
{
    /// <summary>
    /// Kinds of store item; each kind is owned, selected and applied separately.
    /// </summary>
    public enum StoreItemType
    {
        Character,
        SkinTexture,
        FinishDance
    }
}
