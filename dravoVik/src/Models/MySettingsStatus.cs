/*
 * A bindable set of boolean options for kinds of browsing data. Each setter stores its value and
 * raises PropertyChanged with the property's name, so bound views refresh. Setters raise the event
 * even when the new value equals the old one.
 */
using System.ComponentModel;

namespace dravoVik.Models
{
    public class MySettingsStatus : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a NullReferenceException.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private bool _isAddressBarHistory;
        public bool IsAddressBarHistory
        {
            get { return _isAddressBarHistory; }
            set
            {
                _isAddressBarHistory = value;
                // The string passed must match the property name exactly, or bindings will not
                // pick up the change; the same holds for every setter below.
                OnPropertyChanged("IsAddressBarHistory");
            }
        }

        private bool _isWebsiteHistory;
        public bool IsWebsiteHistory
        {
            get { return _isWebsiteHistory; }
            set
            {
                _isWebsiteHistory = value;
                OnPropertyChanged("IsWebsiteHistory");
            }
        }

        private bool _isTemporaryInternetFiles;
        public bool IsTemporaryInternetFiles
        {
            get { return _isTemporaryInternetFiles; }
            set
            {
                _isTemporaryInternetFiles = value;
                OnPropertyChanged("IsTemporaryInternetFiles");
            }
        }

        private bool _isBrowserCache;
        public bool IsBrowserCache
        {
            get { return _isBrowserCache; }
            set
            {
                _isBrowserCache = value;
                OnPropertyChanged("IsBrowserCache");
            }
        }

        private bool _isFlashCookies;
        public bool IsFlashCookies
        {
            get { return _isFlashCookies; }
            set
            {
                _isFlashCookies = value;
                OnPropertyChanged("IsFlashCookies");
            }
        }

        private bool _isMicrosoftSilverlight;
        public bool IsMicrosoftSilverlight
        {
            get { return _isMicrosoftSilverlight; }
            set
            {
                _isMicrosoftSilverlight = value;
                OnPropertyChanged("IsMicrosoftSilverlight");
            }
        }
    }
}
