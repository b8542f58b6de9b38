/*
 * A themed combo box that, while read-only but enabled, blocks the mouse wheel and the Up and Down
 * arrows so the selection cannot be changed through them. It also exposes a popup placement, an
 * arbitrary AsyncTask object and a required mode as plain dependency properties. A separate value
 * type pairs a display string with an ArrayList and renders as that string.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    public class ComboBox : System.Windows.Controls.ComboBox
    {
        static ComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBox), new FrameworkPropertyMetadata(typeof(ComboBox)));
        }

        /// <summary>
        /// The popup opens below the box unless PopupPlacement is set otherwise.
        /// </summary>
        public static readonly DependencyProperty PopupPlacementProperty =
            DependencyProperty.Register("PopupPlacement", typeof(PlacementMode), typeof(ComboBox), new PropertyMetadata(PlacementMode.Bottom));
        public PlacementMode PopupPlacement
        {
            get => (PlacementMode)GetValue(PopupPlacementProperty);
            set => SetValue(PopupPlacementProperty, value);
        }

        public static readonly DependencyProperty AsyncTaskProperty =
            DependencyProperty.Register("AsyncTask", typeof(object), typeof(ComboBox), new PropertyMetadata(null));
        public object AsyncTask
        {
            get => GetValue(AsyncTaskProperty);
            set => SetValue(AsyncTaskProperty, value);
        }

        /// <summary>
        /// The default RequiredMode.None applies until a value is set.
        /// </summary>
        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.Register("IsRequired", typeof(RequiredMode), typeof(ComboBox), new PropertyMetadata(RequiredMode.None));
        public RequiredMode IsRequired
        {
            get => (RequiredMode)GetValue(IsRequiredProperty);
            set => SetValue(IsRequiredProperty, value);
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Handling the tunneling preview event stops the wheel before the base combo box can
            // step the selection. When the box is not read-only, base handling runs as usual.
            if (IsReadOnly && IsEnabled)
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewMouseWheel(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // 읽기 전용일때는 위/아래 화살표를 통해 ComboBox 항목 선택 불가능
            if (IsReadOnly && IsEnabled && (e.Key == Key.Up || e.Key == Key.Down))
            {
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }
    } // class
} // namespace

namespace Renbevia.ModuleBase.Controls
{
    // Combo 에서 추가 정보를 줄 수 있음. OG80795
    public class ComboTextValue
    {
        private string internalValue;
        private ArrayList internalList;
        /// <summary>
        /// Value may be null, and ToString returns it unchanged, so the combo box shows this string
        /// as the item's text.
        /// </summary>
        public string Value { get => internalValue; set => internalValue = value; }
        public ComboTextValue() { }
        public ComboTextValue(string val)
        {
            Value = val;
        }
        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// The list is held by reference; assigning it does not copy it.
        /// </summary>
        public ArrayList List { get => internalList; set => internalList = value; }

        /// <summary>
        /// Only Value is copied, and the copy's List starts out null, so a clone never shares the
        /// original's list.
        /// </summary>
        public ComboTextValue ClonePartial()
        {
            return new ComboTextValue(Value);
        }
    } // class
} // namespace
