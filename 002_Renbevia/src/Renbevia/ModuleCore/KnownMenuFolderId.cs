using System;

namespace Renbevia.ModuleCore
{
    /// <summary>
    /// Folder ids of the main menu (Resources/MenuTree.csv). The categories are the folders on the first level;
    /// their names are the resources "Folder_" + eight hex digits in <see cref="Resources.MenuFolderNames"/>.
    /// </summary>
    public enum KnownMenuFolderId : uint
    {
        /// <summary>A menu tree line in this folder is left out.</summary>
        _InvalidFolder = 0,
        Rewe = 0x80010000,
        JA = 0x80020000,
        Steuern = 0x80030000,
        Plan = 0x80040000,
        Orga = 0x80050000,
        PW = 0x80060000,
        Stamm = 0x80070000,
        Dienste = 0x80080000
    }

    internal static class KnownMenuCategories
    {
        /// <summary>Category index of a folder that is no category.</summary>
        internal const uint NoCategory = ushort.MaxValue;

        /// <summary>The categories in the order MenuTree.csv names them first, which is their index in the menu.</summary>
        private static readonly KnownMenuFolderId[] Categories =
        {
            KnownMenuFolderId.Rewe,
            KnownMenuFolderId.JA,
            KnownMenuFolderId.Steuern,
            KnownMenuFolderId.Plan,
            KnownMenuFolderId.Orga,
            KnownMenuFolderId.PW,
            KnownMenuFolderId.Stamm,
            KnownMenuFolderId.Dienste
        };

        internal static uint GetCategoryIndex(KnownMenuFolderId folderId)
        {
            int index = Array.IndexOf(Categories, folderId);
            return index < 0 ? NoCategory : (uint)index;
        }
    }
}
