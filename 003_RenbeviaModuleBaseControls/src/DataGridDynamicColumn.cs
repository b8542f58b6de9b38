/*
 * Describes a grid column built at runtime. It holds the source property name, an optional tooltip
 * property name, a column type, a write flag, and the column attributes from DataGridAttributes.
 */
using System;
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    public class DataGridDynamicColumn
    {
        #region ctor
        public DataGridDynamicColumn(string propertyName, DataGridAttribute[] attributes, string toolTipPropertyName = null)
        {
            // Null is rejected for the property name and for the attributes array. An empty array
            // is accepted.
            if (propertyName == null)
            {
                throw new ArgumentNullException(nameof(propertyName));
            }
            if (attributes == null)
            {
                throw new ArgumentNullException(nameof(attributes));
            }

            PropertyName = propertyName;
            Attributes = attributes;
            ToolTipPropertyName = toolTipPropertyName;
        }

        /// <summary>
        /// Chains to the first constructor so its null checks run first. The first constructor
        /// alone leaves ColumnType at its default value and CanWrite false.
        /// </summary>
        public DataGridDynamicColumn(string propertyName, DataGridAttribute[] attributes, ColumnType columnType, string toolTipPropertyName = null, bool canWrite = false)
            : this(propertyName, attributes, toolTipPropertyName)
        {
            ColumnType = columnType;
            CanWrite = canWrite;
        }
        #endregion ctor

        #region Properties
        public string PropertyName { get; }
        public string ToolTipPropertyName { get; }
        public ColumnType ColumnType { get; }
        public bool CanWrite { get; }
        public DataGridAttribute[] Attributes { get; }
        #endregion Properties
    }
}
