/*
 * Menu entry that holds child menus in an observable collection, looked up by name.
 */
using System.Collections.ObjectModel;

namespace MELVOLIN.Common.Framework
{
    public interface ICompositeMenu : IMenu
    {
        ObservableCollection<IMenu> Items { get; set; }
        IMenu this[string subMenu] { get; }
        IMenu Find(string name);
    }
}
