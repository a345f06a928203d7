/*
 * Gives view models property change notification and a shared IsBusy flag. Derived setters call
 * SetProperty, which stores the value and then raises PropertyChanged under the calling property's
 * name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QUARENEX.Mobiles.Models
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        private bool _isBusy;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Notifies even when the new value equals the old one. The name comes from
        /// CallerMemberName, for example "Brands" when called from that setter.
        /// </summary>
        protected void SetProperty<T>(ref T prop, T val, [CallerMemberName] string name = null)
        {
            prop = val;
            OnPropertyChanged(name);
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }
    }
}
