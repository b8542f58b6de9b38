/*
 * Immutable pair of a row item and the member path of one of its cells; neither value is checked
 * for null.
 */
namespace Renbevia.ModuleBase.Controls
{
    public class DataGridCellContext
    {
        #region ctors
        public DataGridCellContext(object item, string memberPath)
        {
            Item = item;
            MemberPath = memberPath;
        }
        #endregion ctors

        #region Properties
        public object Item { get; }
        public string MemberPath { get; }
        #endregion Properties
    }
}
