using Renbevia.Core;
using Renbevia.Dms.Core;
using Word = Microsoft.Office.Interop.Word;

namespace Renbevia.Dms.Office15
{
    /// <summary>
    /// The fields of Word documents taken from the document server.
    /// </summary>
    public interface IWordFieldService
    {
        /// <summary>
        /// Updates the fields of the range (the document's content when null); a field Word cannot update is logged,
        /// or, when asked for, reported as a <see cref="DmsException"/>.
        /// </summary>
        void CheckFieldsInRange(Word.Document document, Word.Range range, bool updateFields, bool throwOnFaultyField);
    }

    public class WordFieldService : IWordFieldService
    {
        public void CheckFieldsInRange(Word.Document document, Word.Range range, bool updateFields, bool throwOnFaultyField)
        {
            // Fields.Update answers the number of the first field it could not update, 0 when all were updated.
            var faultyField = updateFields ? (range ?? document.Content).Fields.Update() : 0;
            if (faultyField == 0)
            {
                return;
            }

            var message = "Das Feld " + faultyField + " des Dokuments konnte nicht aktualisiert werden.";
            if (throwOnFaultyField)
            {
                throw new DmsException(message);
            }

            ClientServiceManager.Current.GetService<ILoggingService>().Log(message, ErrorSeverity.Warning);
        }
    }
}
