/*
 * Describes one menu entry: its name, checkable, checked and enabled state, the command and
 * parameter it runs, a separator flag and a hot key.
 */
using System;
using MELVOLIN.Common.Framework.Input;

namespace MELVOLIN.Common.Framework
{
    public interface IMenu
    {
        string Name { get; set; }
        bool IsCheckable { get; set; }
        bool IsChecked { get; set; }
        bool IsEnabled { get; set; }
        ICommand Command { get; set; }
        Object CommandParameter { get; set; }
        bool IsSeparator { get; set; }
        KeyGesture HotKey { get; set; }
    }
}
