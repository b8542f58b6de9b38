// Stand-in for Xceed.Wpf.DataGrid.Cell and DataCell (Xceed WPF DataGrid): one column's value of
// one row; a DataCell takes the keyboard and can be edited.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Xceed.Wpf.DataGrid
{
    public abstract class Cell : ContentControl
    {
        private static readonly DependencyPropertyKey IsBeingEditedPropertyKey =
            DependencyProperty.RegisterReadOnly("IsBeingEdited", typeof(bool), typeof(Cell), new PropertyMetadata(false));

        public static readonly DependencyProperty IsBeingEditedProperty = IsBeingEditedPropertyKey.DependencyProperty;

        public Column ParentColumn { get; private set; }

        public string FieldName => this.ParentColumn?.FieldName;

        public bool IsBeingEdited
        {
            get => (bool)this.GetValue(IsBeingEditedProperty);
            protected set => this.SetValue(IsBeingEditedPropertyKey, value);
        }

        internal DataGridControl ParentGrid => this.ParentColumn?.ParentGrid;

        internal void Attach(Column column)
        {
            this.ParentColumn = column;
            this.SetBinding(WidthProperty, new Binding(nameof(Column.Width)) { Source = column });
            this.SetBinding(ContentTemplateProperty, new Binding(nameof(Column.CellContentTemplate)) { Source = column });
            this.SetBinding(ContentProperty, string.IsNullOrEmpty(column.FieldName)
                ? new Binding()
                : new Binding(column.FieldName) { Mode = BindingMode.OneWay });
        }

        internal void Detach()
        {
            BindingOperations.ClearAllBindings(this);
            this.ParentColumn = null;
        }
    }

    [TemplatePart(Name = EditorHostName, Type = typeof(Decorator))]
    public class DataCell : Cell
    {
        private const string EditorHostName = "PART_CellEditorHost";

        static DataCell()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataCell), new FrameworkPropertyMetadata(typeof(DataCell)));
        }

        internal bool CanEdit => this.ParentColumn != null && !this.ParentColumn.ReadOnly && !string.IsNullOrEmpty(this.FieldName);

        internal bool StartEdit()
        {
            if (!this.CanEdit || !(this.GetTemplateChild(EditorHostName) is Decorator host))
            {
                return false;
            }

            FrameworkElement editor;
            if (this.ParentColumn.CellEditorTemplate != null)
            {
                editor = this.ParentColumn.CellEditorTemplate.LoadContent() as FrameworkElement;
                if (editor == null)
                {
                    return false;
                }
            }
            else
            {
                editor = new TextBox();
                editor.SetBinding(TextBox.TextProperty, new Binding(this.FieldName) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.Explicit });
            }

            host.Child = editor;
            this.IsBeingEdited = true;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => FocusEditor(editor)));
            return true;
        }

        internal void StopEdit(bool commit)
        {
            var host = this.GetTemplateChild(EditorHostName) as Decorator;
            if (host?.Child != null && commit)
            {
                foreach (var textBox in FindTextBoxes(host.Child))
                {
                    BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty)?.UpdateSource();
                }
            }

            bool hadFocus = this.IsKeyboardFocusWithin;
            if (host != null)
            {
                host.Child = null;
            }

            this.IsBeingEdited = false;
            if (hadFocus)
            {
                this.Focus();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!this.IsBeingEdited)
            {
                this.ParentGrid?.OnCellMouseDown(this, e.ClickCount);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || !this.IsBeingEdited || this.ParentGrid == null)
            {
                return;
            }

            if (e.Key == Key.Escape)
            {
                this.ParentGrid.FinishEdit(false);
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                this.ParentGrid.FinishEdit(true);
                e.Handled = true;
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            // Focus leaving the edited cell ends the edit and keeps the value.
            if (!(bool)e.NewValue && this.IsBeingEdited)
            {
                this.ParentGrid?.FinishEdit(true);
            }
        }

        private static void FocusEditor(FrameworkElement editor)
        {
            if (!editor.IsLoaded)
            {
                return;
            }

            foreach (var textBox in FindTextBoxes(editor))
            {
                if (textBox.Focus())
                {
                    textBox.SelectAll();
                    return;
                }
            }

            editor.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        private static IEnumerable<TextBox> FindTextBoxes(DependencyObject root)
        {
            if (root is TextBox textBox)
            {
                yield return textBox;
            }

            if (!(root is Visual))
            {
                yield break;
            }

            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                foreach (var inner in FindTextBoxes(VisualTreeHelper.GetChild(root, i)))
                {
                    yield return inner;
                }
            }
        }
    }
}
