/*
 * Defines a family of attribute classes that describe a grid column: a header name, a format
 * string, an alignment, a template resource key, minimum, fixed and maximum widths, a width unit
 * type, a visibility flag, and an ignore marker. All of them derive from one empty base class.
 * Each takes a single value in its constructor and exposes it as a read-only property. Because
 * they share the base class, code can gather mixed column settings into one DataGridAttribute
 * array, as DataGridDynamicColumn does. None declares AttributeUsage, so the language defaults
 * apply: any target, no repeats on one element, and inherited.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// The empty base carries no data; its only role is to give every column attribute one common
    /// type.
    /// </summary>
    public class DataGridAttribute : Attribute
    {
    }

    /// <summary>
    /// A pure marker whose meaning comes only from being present, since it holds no value.
    /// </summary>
    public class IgnoreAttribute : DataGridAttribute
    { }

    public class HeaderAttribute : DataGridAttribute
    {
        #region ctor
        public HeaderAttribute(string name)
        {
            Name = name;
        }
        #endregion ctor

        #region Properties
        public string Name { get; }
        #endregion Properties
    }

    public class StringFormatAttribute : DataGridAttribute
    {
        #region ctor
        public StringFormatAttribute(string format)
        {
            Format = format;
        }
        #endregion ctor

        #region Properties
        public string Format { get; }
        #endregion Properties
    }

    public class HorizontalAlignmentAttribute : DataGridAttribute
    {
        #region ctor
        public HorizontalAlignmentAttribute(HorizontalAlignment alignment)
        {
            Alignment = alignment;
        }
        #endregion ctor

        #region Properties
        public HorizontalAlignment Alignment { get; }
        #endregion Properties
    }

    public class TemplateResourceAttribute : DataGridAttribute
    {
        #region ctor
        /// <summary>
        /// The key is typed object because a WPF resource key can be any object. As an attribute
        /// argument it must still be a constant, a typeof expression or an array.
        /// </summary>
        public TemplateResourceAttribute(object resourceKey)
        {
            ResourceKey = resourceKey;
        }
        #endregion ctor

        #region Properties
        public object ResourceKey { get; }
        #endregion Properties
    }

    public class MinWidthAttribute : DataGridAttribute
    {
        #region ctor
        public MinWidthAttribute(double value)
        {
            Value = value;
        }
        #endregion ctor

        #region Properties
        public double Value { get; }
        #endregion Properties
    }

    public class WidthAttribute : DataGridAttribute
    {
        #region ctor
        public WidthAttribute(double value)
        {
            Value = value;
        }
        #endregion ctor

        #region Properties
        public double Value { get; }
        #endregion Properties
    }

    /// <summary>
    /// Holds a DataGridLengthUnitType value such as Pixel, Auto or Star. That value decides how a
    /// numeric width is read as a DataGridLength.
    /// </summary>
    public class WidthUnitTypeAttribute : DataGridAttribute
    {
        #region ctor
        public WidthUnitTypeAttribute(DataGridLengthUnitType value)
        {
            Value = value;
        }
        #endregion ctor

        #region Properties
        public DataGridLengthUnitType Value { get; }
        #endregion Properties
    }


    public class MaxWidthAttribute : DataGridAttribute
    {
        #region ctor
        public MaxWidthAttribute(double value)
        {
            Value = value;
        }
        #endregion ctor

        #region Properties
        public double Value { get; }
        #endregion Properties
    }

    public class IsVisibleAttribute : DataGridAttribute
    {
        #region ctor
        public IsVisibleAttribute(bool value)
        {
            Value = value;
        }
        #endregion ctor

        #region Properties
        public bool Value { get; }
        #endregion Properties
    }
}
