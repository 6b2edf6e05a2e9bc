/*
 * Exported through MEF as an ICompatibilityTypeConverter for System.Windows.Input.ICommand, this
 * converter wraps a command in both directions by passing the source command's Execute and
 * CanExecute to a new RelayCommand. ConvertFrom turns a WPF command into a
 * Framework.Input.RelayCommand, and ConvertTo turns a Framework.Input.ICommand into an
 * Input.RelayCommand.
 */
using System;
using System.ComponentModel.Composition;
using MELVOLIN.Common.Framework.Compatibility;

namespace MELVOLIN.Common.Compatibility
{
    /// <summary>
    /// Converter used to translate WPF commands to cross-platform commands. 
    /// </summary>
    [Export(typeof(ICompatibilityTypeConverter))]
    public class CommandCompatibilityConverter : ICompatibilityTypeConverter
    {
        public Type CompatibilityType
        {
            get
            {
                return typeof(System.Windows.Input.ICommand);
            }
        }

        public object ConvertTo(object value)
        {
            // Reverse convert ICommand to RelayCommand
            var command = value as Framework.Input.ICommand;
            // Null and values of any other command type yield null rather than throwing.
            if (command == null)
                return null;

            return new Input.RelayCommand(command.Execute, command.CanExecute);
        }

        public object ConvertFrom(object value)
        {
            // Convert ICommand to RelayCommand
            var command = value as System.Windows.Input.ICommand;
            if (command == null)
                return null;

            return new Framework.Input.RelayCommand(command.Execute, command.CanExecute);
        }
    }
}
