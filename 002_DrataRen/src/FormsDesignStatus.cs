namespace DrataRen
{
    /// <summary>
    /// Where the document is in a switch of Word's design mode: Disabled before any switch, then
    /// Enabling and Entered on the way in, Disabling and Exited on the way out.
    /// </summary>
    public enum FormsDesignStatus { Disabled, Enabling, Entered, Disabling, Exited }
}
