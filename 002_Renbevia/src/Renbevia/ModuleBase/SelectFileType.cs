namespace Renbevia.ModuleBase
{
    /// <summary>
    /// What the file selection dialog of the document server offers.
    /// </summary>
    public enum SelectFileType
    {
        File,
        Template,
        FBQTG_Folder,
        XBRLTemplate,
        FileIdIsRequired,
        MailSaved,
    }
}
