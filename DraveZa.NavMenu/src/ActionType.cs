namespace DraveZa.NavMenu 
{
    /// <summary>
    /// How a menu item carries out its action: Postback posts the item's id back to
    /// the control, Navigation links to the item's value.
    /// </summary>
    public enum ActionType
    {
        Postback,
        Navigation
    }
}
