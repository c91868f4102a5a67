using System.Windows.Input;

namespace SolveNor
{
    /// <summary>
    /// A command whose CanExecuteChanged can be raised by its owner.
    /// </summary>
    public interface IDelegateCommand : ICommand
    {
        void RaiseCanExecuteChanged();
    }
}
