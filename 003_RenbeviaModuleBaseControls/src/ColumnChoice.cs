/*
 * Wraps one DataGrid column as a checkable entry whose IsChecked state is the column's own
 * Visibility, so a column-picker list can show and hide grid columns. Each real change raises both
 * PropertyChanged and IsCheckedChanged, and the setter consults the grid's ColumnsVisibility
 * entries so the last checked one cannot be unchecked.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
	public class ColumnChoice : ICheckableModel, System.ComponentModel.INotifyPropertyChanged
	{
		readonly DataGrid grid;

		public event EventHandler IsCheckedChanged;

		public ColumnChoice(DataGrid grid, DataGridColumn column)
		{
			this.grid = grid;

			Column = column;
			ColumnName = DataGridHelper.GetHeaderText(column);
		}

		[Ignore]
		public DataGridColumn Column { get; }


		[Header("")]
		public Boolean IsChecked
		{
			// Hidden as well as Collapsed reads as unchecked.
			get { return Column.Visibility == Visibility.Visible; }
			set
			{
				var newVisibility = value ? Visibility.Visible : Visibility.Collapsed;

				if (Column.Visibility == newVisibility)
					return;

				if (newVisibility == Visibility.Collapsed)
				{
					// Unchecking is refused, with no events raised, when every other entry in
					// grid.ColumnsVisibility is already unchecked.
					if (grid.ColumnsVisibility.Except(new [] { this }).All(colVis => !colVis.IsChecked))
						return; //geht nicht
				}

				Column.Visibility = newVisibility;
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(IsChecked)));
				OnIsCheckedChanged(new EventArgs());

			}
		}


		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
		{
			this.PropertyChanged?.Invoke(this, e);
		}

		void OnIsCheckedChanged(EventArgs e)
		{
			this.IsCheckedChanged?.Invoke(this, e);
		}

		[Header("Spaltenname")]
		public string ColumnName { get; }
	}
}
