/*
 * A command that can never run and does nothing, so its change event ignores subscribers.
 */
using System;
using System.Windows.Input;

namespace BelneLia.TorroRex.ExternalAssaySupport
{
    public class DisableCommandFallbackForExport : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return false;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public void Execute(object parameter)
        {
        }
    }
}
