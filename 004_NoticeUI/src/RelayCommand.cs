using System;
using System.Windows.Input;

namespace NoticeUI
{
    /// <summary>
    /// 把動作包成 ICommand，一律可執行
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> mAction;

        /// <summary>
        /// CanExecute is always true, so no change is ever raised. Handlers are discarded.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public RelayCommand(Action<object> action)
        {
            mAction = action;
        }

        /// <summary>
        /// Wraps a parameterless action and ignores the command parameter.
        /// </summary>
        public RelayCommand(Action action) : this(param => action())
        {
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => mAction(parameter);
    }
}
