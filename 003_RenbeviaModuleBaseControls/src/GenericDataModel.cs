/*
 * Wraps one row's values as an object array with optional tooltip strings. The data array must not
 * be null; the tooltip array may be null.
 */
using System;

using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    public class GenericDataModel: NotifyPropertyBase
    {
        public GenericDataModel(object[] data, string[] toolTips = null)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            Data = data;
            ToolTips = toolTips;
        }
        public object[] Data { get; }

        public string[] ToolTips { get; }
    }
}
