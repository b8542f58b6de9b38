namespace Renbevia.Core
{
    /// <summary>
    /// The button of a feedback dialog that has the focus: Yes is the first (Yes or OK), No the
    /// second (No or Cancel).
    /// </summary>
    public enum DefaultButton
    {
        None,
        Yes,
        No,
    }
}
