/*
 * View model for a set of variant tabs. It holds the Tabs collection and two commands that call
 * the delete and add actions given to its constructor, passing on the command parameter. AddTab
 * keeps the first tab with an empty header at the end of the list.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Linq;
using telrara.Buses;
using telrara.Objects;

using System.Windows;
using System.Windows.Controls;

using rsk.Views;
using rsk.Objects;


namespace rsk.Views
{
    public class VariantViewModel
    {
        public VariantItem SelectedVariantItem
        {
            get;
            set;
        }


        private ViewModelCommand deleteVariantCommand;
        public ViewModelCommand DeleteVariantCommand
        {
            get
            {
                return deleteVariantCommand;
            }
        }

        private ViewModelCommand addVariantCommand;
        public ViewModelCommand AddVariantCommand
        {
            get
            {
                return addVariantCommand;
            }
        }

        public ObservableCollection<VariantItem> Tabs { get; set; } = new ObservableCollection<VariantItem>();


        public VariantViewModel(Action<object> actionDelete, Action<object> actionAdd)
        {
            this.deleteVariantCommand = new ViewModelCommand(actionDelete, true);
            this.addVariantCommand = new ViewModelCommand(actionAdd, true);
        }




        /// <summary>
        /// For example, with Tabs [A, empty], AddTab("B") removes the empty tab, adds B and re-adds
        /// the empty tab, giving [A, B, empty]. With no empty-header tab, the new tab is simply
        /// appended. A null or empty header makes the new tab count as the empty one for later
        /// calls.
        /// </summary>
        public VariantItem AddTab(string header)
        {
            VariantItem newItem = new VariantItem { ViewModel = this, Header = header };
            VariantItem toDeleteItem = Tabs.FirstOrDefault(x => string.IsNullOrEmpty(x.Header));
            if (toDeleteItem != null)
                Tabs.Remove(toDeleteItem);
            Tabs.Add(newItem);
            if (toDeleteItem != null)
            {
                Tabs.Add(toDeleteItem);
            }
            return newItem;
        }

        /// <summary>
        /// A parameter that is not a VariantItem throws InvalidCastException; a tab that is not in
        /// Tabs is ignored.
        /// </summary>
        public void DeleteTab(object parameter)
        {
            Tabs.Remove((VariantItem)parameter);
        }

        
        /// <summary>
        /// ICommand whose CanExecute always returns the flag given to its constructor;
        /// CanExecuteChanged is never raised, so the enabled state stays fixed.
        /// </summary>
        public class ViewModelCommand : ICommand
        {
            protected Action<object> _action;
            private bool _canExecute;

            public ViewModelCommand(Action<object> action, bool canExecute)
            {
                _action = action;
                _canExecute = canExecute;
            }
            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return _canExecute;
            }

            public void Execute(object parameter)
            {
                _action(parameter);
            }
        }
    }
}
