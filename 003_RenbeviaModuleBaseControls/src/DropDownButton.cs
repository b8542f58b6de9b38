/*
 * A button that opens a drop-down menu of Items, rendered through the template part
 * PART_MainMenuItem. Each instance gets its own ObservableCollection, since the Items property
 * registers no default. When the part's submenu opens, a direct SubmenuOpened routed event is
 * raised on this control. ShowDropDownMenu opens the submenu and focuses the menu item from code.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Renbevia.ModuleBase.Controls;

[ContentProperty("Items")]
public class DropDownButton : IconButtonBase
{
	public DropDownButton()
	{
		// SetCurrentValue gives this instance its own list without making it a local value, so a
		// binding or style on Items can still replace it.
		SetCurrentValue(ItemsProperty, new ObservableCollection<object>());
	}

	public static readonly DependencyProperty
		ItemsProperty = DependencyProperty.Register
		("Items", typeof(IList), typeof(DropDownButton));

	public static readonly DependencyProperty
		ItemTemplateProperty = DependencyProperty.Register
		("ItemTemplate", typeof(DataTemplate), typeof(DropDownButton),
		 new PropertyMetadata());

	public static readonly DependencyProperty
		ItemContainerStyleProperty = DependencyProperty.Register
		("ItemContainerStyle", typeof(Style), typeof(DropDownButton),
		 new PropertyMetadata());

	static DropDownButton()
	{
		DefaultStyleKeyProperty.OverrideMetadata(
			typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();

		// A template without this part still works, but SubmenuOpened is then never raised.
		var mainMenuItem = GetTemplateChild("PART_MainMenuItem") as MenuItem;
		if (mainMenuItem != null)
		{
			mainMenuItem.SubmenuOpened += MainMenuItemOnSubmenuOpened;
		}
	}

	public static readonly DependencyProperty
		IconWidthProperty = DependencyProperty.Register
		("IconWidth", typeof(double), typeof(DropDownButton),
		 new PropertyMetadata());

	public static readonly DependencyProperty
		IconHeightProperty = DependencyProperty.Register
		("IconHeight", typeof(double), typeof(DropDownButton),
		 new PropertyMetadata());

	/// <summary>
	/// Direct routing delivers the event only to handlers attached to this DropDownButton; it
	/// neither bubbles nor tunnels.
	/// </summary>
	public static readonly RoutedEvent
		SubmenuOpenedEvent = EventManager.RegisterRoutedEvent(
		"SubmenuOpened", RoutingStrategy.Direct, typeof(RoutedEventHandler),
		typeof(DropDownButton));

	private void MainMenuItemOnSubmenuOpened(object sender, RoutedEventArgs e)
	{
		RaiseEvent(new RoutedEventArgs(SubmenuOpenedEvent));
	}

	/// <summary>
	/// Looks the part up again on each call and does nothing if the template has not been applied
	/// or has no such MenuItem.
	/// </summary>
	public void ShowDropDownMenu()
	{
		var mainMenuItem = GetTemplateChild("PART_MainMenuItem") as MenuItem;
		if (mainMenuItem != null)
		{
			mainMenuItem.IsSubmenuOpen = true;
			mainMenuItem.Focus();
		}
	}

	public IList Items
	{
		get => (IList)GetValue(ItemsProperty);
		set => SetValue(ItemsProperty, value);
	}

	[Bindable(true)]
	public DataTemplate ItemTemplate
	{
		get => (DataTemplate)GetValue(ItemTemplateProperty);
		set => SetValue(ItemTemplateProperty, value);
	}

	[Bindable(true), Category("Content")]
	public Style ItemContainerStyle
	{
		get => (Style)GetValue(ItemContainerStyleProperty);
		set => SetValue(ItemContainerStyleProperty, value);
	}

	public double IconWidth
	{
		get => (double)GetValue(IconWidthProperty);
		set => SetValue(IconWidthProperty, value);
	}

	public double IconHeight
	{
		get => (double)GetValue(IconHeightProperty);
		set => SetValue(IconHeightProperty, value);
	}

	/// <summary>
	/// Wraps the routed event as a CLR event, so handlers can be attached in XAML or code.
	/// </summary>
	public event RoutedEventHandler SubmenuOpened
	{
		add { AddHandler(SubmenuOpenedEvent, value); }
		remove { RemoveHandler(SubmenuOpenedEvent, value); }
	}
}
