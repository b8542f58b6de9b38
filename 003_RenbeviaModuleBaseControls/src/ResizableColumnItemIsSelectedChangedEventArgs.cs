/*
 * Carries one flag telling handlers whether a selection change came from a Ctrl-held click.
 */
using System;

namespace Renbevia.ModuleBase.Controls
{
    internal class ResizableColumnItemIsSelectedChangedEventArgs : EventArgs
    {
        public ResizableColumnItemIsSelectedChangedEventArgs(bool multiselect)
        {
            Multiselect = multiselect;
        }

        public bool Multiselect { get; }
    }
}
