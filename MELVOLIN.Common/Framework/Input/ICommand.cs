/*
 * Command that says whether it can run with a parameter, runs, and signals when that answer
 * changes.
 */
using System;

namespace MELVOLIN.Common.Framework.Input
{
    public interface ICommand
    {
        event EventHandler CanExecuteChanged;

        bool CanExecute(object parameter);

        void Execute(object parameter);
    }
}
