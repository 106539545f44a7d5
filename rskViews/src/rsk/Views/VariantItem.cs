/*
 * Model of one variant tab, holding its header, content control, linked variant object and header
 * visibility, with change notification for the header and the visibility.
 */
using System;
using System.Windows.Controls;

using System.ComponentModel;

using telrara.Buses;
using telrara.Objects;
using System.Windows;

namespace rsk.Views
{
    public class VariantItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _Header=string.Empty;
        private Visibility _tabHeaderVisible;

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs by Object.Equals, then
        /// returns whether it changed. CallerMemberName fills in the property name, so setters pass
        /// nothing.
        /// </summary>
        public virtual bool SetProperty<T>(ref T storage, T value,
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (Object.Equals(storage, value))
                return false;

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
        public void RaisePropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Header starts as an empty string; VariantViewModel.AddTab keeps the first tab with an
        /// empty header at the end of the list.
        /// </summary>
        public String Header { get { return _Header; } set { SetProperty(ref _Header, value); } }
        public UserControl Content { get; set; }
        /// <summary>
        /// Forwards to the owning view model, so ViewModel must be set first, as AddTab does.
        /// </summary>
        public VariantViewModel.ViewModelCommand DeleteVariantCommand { get { return ViewModel.DeleteVariantCommand; } }

        public VariantViewModel ViewModel { get; internal set; }

        /// <summary>
        /// Ссылка на Вариант, с которым связана текущая вкладка
        /// </summary>
        public IObject Variant { get; set; }

        //Видимость заголовка
        public Visibility TabHeaderVisible
        {
            get
            {
                return _tabHeaderVisible;
            }
            set
            {
                SetProperty(ref _tabHeaderVisible, value);
            }
        }
    }
}
