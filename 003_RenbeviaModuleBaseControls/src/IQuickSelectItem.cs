/*
 * Read-only pair of strings, Key and PlainValue, exposed by quick-select items.
 */
namespace Renbevia.ModuleBase.Controls
{
    public interface IQuickSelectItem
    {
        string Key { get; }
        string PlainValue { get; }
    }
}
