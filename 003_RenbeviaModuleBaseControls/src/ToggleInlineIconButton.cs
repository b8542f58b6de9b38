/*
 * An icon button whose click flips a bindable IsChecked flag instead of holding a toggle state of
 * its own. Because IsChecked binds two-way by default, each flip is written straight back to the
 * bound model. It also stores an alternate icon and tooltip and a pair of commands with parameters
 * for the checked and unchecked states. Clicks fire on mouse press rather than release. For
 * automation, the control presents a ToggleButton found in its own visual tree when the template
 * contains one.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    public class ToggleInlineIconButton : IconButtonBase
    {
        static ToggleInlineIconButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleInlineIconButton), new FrameworkPropertyMetadata(typeof(ToggleInlineIconButton)));
            // OG92421 DA149855_toggle의 컨트롤은 current row를 바꾸는 기능이 없다
            ClickModeProperty.OverrideMetadata(typeof(ToggleInlineIconButton), new FrameworkPropertyMetadata(ClickMode.Press));
        }

        public static readonly DependencyProperty UncheckedIconProperty =
            DependencyProperty.Register("UncheckedIcon", typeof(Brush), typeof(ToggleInlineIconButton));
        public Brush UncheckedIcon
        {
            get => (Brush)GetValue(UncheckedIconProperty);
            set => SetValue(UncheckedIconProperty, value);
        }

        public static readonly DependencyProperty UncheckedToolTipProperty =
            DependencyProperty.Register("UncheckedToolTip", typeof(string), typeof(ToggleInlineIconButton));
        public string UncheckedToolTip
        {
            get => (string)GetValue(UncheckedToolTipProperty);
            set => SetValue(UncheckedToolTipProperty, value);
        }

        public static readonly DependencyProperty CheckedCommandProperty =
            DependencyProperty.Register("CheckedCommand", typeof(ICommand), typeof(ToggleInlineIconButton));
        public ICommand CheckedCommand
        {
            get => (ICommand)GetValue(CheckedCommandProperty);
            set => SetValue(CheckedCommandProperty, value);
        }

        public static readonly DependencyProperty CheckedCommandParameterProperty =
            DependencyProperty.Register("CheckedCommandParameter", typeof(object), typeof(ToggleInlineIconButton));
        public object CheckedCommandParameter
        {
            get => GetValue(CheckedCommandParameterProperty);
            set => SetValue(CheckedCommandParameterProperty, value);
        }

        public static readonly DependencyProperty UncheckedCommandProperty =
            DependencyProperty.Register("UncheckedCommand", typeof(ICommand), typeof(ToggleInlineIconButton));
        public ICommand UncheckedCommand
        {
            get => (ICommand)GetValue(UncheckedCommandProperty);
            set => SetValue(UncheckedCommandProperty, value);
        }

        public static readonly DependencyProperty UncheckedCommandParameterProperty =
            DependencyProperty.Register("UncheckedCommandParameter", typeof(object), typeof(ToggleInlineIconButton));
        public object UncheckedCommandParameter
        {
            get => GetValue(UncheckedCommandParameterProperty);
            set => SetValue(UncheckedCommandParameterProperty, value);
        }

        /// <summary>
        /// The default is false. With BindsTwoWayByDefault, a plain binding in markup pushes every
        /// click's flip back to the source without needing Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(ToggleInlineIconButton), new FrameworkPropertyMetadata()
            {
                DefaultValue = false,
                BindsTwoWayByDefault = true
            });
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// The flag is flipped before base.OnClick runs, so whatever the base click triggers
        /// already sees the new value. For example, a bound flag at false becomes true, and the
        /// base click then runs with true.
        /// </summary>
        protected override void OnClick()
        {
            // 컨트롤이 Toggle로 변경이 되는게 아니고 내부의 Model값이 변경
            // Target에 Binding되 있음
            SetCurrentValue(IsCheckedProperty, !(IsChecked));

            base.OnClick();
        }

        /// <summary>
        /// If the template holds a ToggleButton, automation clients get a toggle peer for that
        /// child. Without one, the base peer is returned.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            var toggleBtn = Helpers.FindVisualChild<ToggleButton>(this);
            return toggleBtn == null ? base.OnCreateAutomationPeer() : new ToggleButtonAutomationPeer(toggleBtn);
        }
    }
}
