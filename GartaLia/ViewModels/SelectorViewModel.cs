/*
 * Exposes directory items to a view as an observable collection filled from the list passed to the
 * constructor. Replacing DirItems raises PropertyChanged, while adding or removing items is
 * reported by the collection itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GartaLia;
using GartaLia.CommonModels;

namespace GartaLia.ViewModels
{
    public class SelectorViewModel : INotifyPropertyChanged
    {
        #region variables

        private ObservableCollection<DirectoryItem> _dirItems;

        public SelectorViewModel(List<DirectoryItem> variables)
        {
            // The items are copied into a new collection, so later changes to the caller's list do
            // not show up in the view.
            DirItems = new ObservableCollection<DirectoryItem>(variables);
        }

        public ObservableCollection<DirectoryItem> DirItems
        {
            get { return _dirItems; }
            set
            {
                _dirItems = value;
                OnPropertyChanged(nameof(DirItems));
            }
        }

        #endregion

        #region Events

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
