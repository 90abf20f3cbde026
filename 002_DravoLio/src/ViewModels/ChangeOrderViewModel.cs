/*
 * Backs a dialog that shows an observable list of VariableItemPojo items and offers three commands
 * bound from the view. OKCommand closes the RadWindow passed to it as the command parameter.
 */
using GalaSoft.MvvmLight.Command;
using DravoLio.Views.Pojo;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace DravoLio.ViewModels
{
    public class ChangeOrderViewModel : ViewModelBase
    {
        private ObservableCollection<VariableItemPojo> _orderItems;

        public ChangeOrderViewModel()
        {
            _orderItems = new ObservableCollection<VariableItemPojo>();

            InitCommands();
        }

        /// <summary>
        /// Assigning a new collection raises OrderItems so bindings switch to it; adding or
        /// removing items in the current collection is announced by the ObservableCollection
        /// itself.
        /// </summary>
        public ObservableCollection<VariableItemPojo> OrderItems
        {
            get { return _orderItems; }
            set
            {
                if (_orderItems != value)
                {
                    _orderItems = value;
                    OnPropertyChanged("OrderItems");
                }
            }
        }

        public RelayCommand<object> PrevSectionCommand { get; set; }
        public RelayCommand<object> NextSectionCommand { get; set; }
        public RelayCommand<object> OKCommand { get; set; }

        private void InitCommands()
        {
            PrevSectionCommand = new RelayCommand<object>(x => { PrevSectionHandler(x); });
            NextSectionCommand = new RelayCommand<object>(x => { NextSectionHandler(x); });
            OKCommand = new RelayCommand<object>(x => { OKHandler(x); });
        }
        private void PrevSectionHandler(object args)
        {

        }

        private void NextSectionHandler(object args)
        {

        }

        /// <summary>
        /// The command parameter must be the RadWindow hosting the dialog, since it is cast and
        /// closed directly.
        /// </summary>
        private void OKHandler(object args)
        {
            (args as RadWindow).Close();
        }
    }
}
