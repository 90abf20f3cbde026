/*
 * A named check-box entry for the stratify variable dialog; each setter raises PropertyChanged
 * only when the value actually changes.
 */
using System.ComponentModel;

namespace DravoLio.ViewModels
{
    /*
     * Name 名称
     * IsSelected 标记为选中状态
     */
    public class StratifyVariablePojo : INotifyPropertyChanged
    {
        private string _name;
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Initial values go straight to the fields, so construction raises no events.
        /// </summary>
        public StratifyVariablePojo(string name, bool isSelected)
        {
            this._name = name;
            this._isSelected = isSelected;
        }

        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// ImportHandler reads this flag to decide which names are sent back.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                if (this._isSelected != value)
                {
                    this._isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
    }
}
