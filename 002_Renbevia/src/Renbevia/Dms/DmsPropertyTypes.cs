namespace Renbevia.Dms.Core
{
    /// <summary>
    /// Properties of a file on the document server.
    /// </summary>
    public enum DmsPropertyTypes
    {
        /// <summary>The file id.</summary>
        IDX,

        /// <summary>The text the file carries (e.g. of a text block or a mail).</summary>
        DMS_BODY,

        /// <summary>The name without its ending.</summary>
        NAME,

        /// <summary>The ending with its dot (".docx").</summary>
        ENDING,
    }
}
