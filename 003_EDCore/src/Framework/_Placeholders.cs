// Temporary declarations so the whole part can be checked; each is replaced by its own file.
using System.ComponentModel;
using System.Windows.Forms;

namespace DradaVia.ED.Gov
{
    public class GComboBox : ComboBox { }
    public class GEditBoxButton : UserControl { public enum ButtonTypes { Ellipsis, Calculator, Calendar } }
    public class GDBControl : UserControl { }
    public class DBCtrlMovingEventArgs : CancelEventArgs { }
    public class DradaViaMask { }
    public interface IRequiredChangedControl { }
}
