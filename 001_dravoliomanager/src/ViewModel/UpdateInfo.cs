/*
 * Holds one update entry for binding: name, key, version and release line, update log, icon and a
 * nested download list. Each settable property raises PropertyChanged only when its value changes.
 * Version and ReleaseLine notify VersionTag, the combined text the view displays. MoreCommand
 * expands the log by collapsing the More button and re-raising UpdateLog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls;
using dravolio_manager.Utility;
using System.Windows;
using dravolio_manager.Manager;
using NGettext.Wpf;

namespace dravolio_manager.ViewModel
{
    public class UpdateInfo : INotifyPropertyChanged
    {
        private string _name;

        private string _key;

        private string _updateData;

        private string _version;

        private string _releaseLine;

        private string _updateLog;

        /// <summary>
        /// Each inner list is one group of strings. The property raises no notification, so it is
        /// read as it stands when used.
        /// </summary>
        private List<List<string>> _downloadList;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
            }
        }

        private Visibility _moreBtnVisibility = Visibility.Visible;

        private Visibility _wholeVisibility = Visibility.Visible;

        /// <summary>
        /// This default image is used until IconSource is assigned.
        /// </summary>
        private string _iconSource = "/Images/DravoLio-Studio.png";

        public UpdateInfo()
        {
            MoreCommand = new RelayCommand<object>(x => MoreDescription(x), false);
        }

        public RelayCommand<object> MoreCommand { get; set; }

        public string Name
        {
            get { return _name; }
            set
            {
                if(_name!=value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string Key
        {
            get { return _key; }
            set
            {
                if (_key != value)
                {
                    _key = value;
                    OnPropertyChanged("Key");
                }
            }
        }

        public string UpdateData
        {
            get { return _updateData; }
            set
            {
                if (_updateData != value)
                {
                    _updateData = value;
                    OnPropertyChanged("UpdateData");
                }
            }
        }

        /// <summary>
        /// Raises VersionTag rather than Version, because the combined tag is the value that
        /// depends on it.
        /// </summary>
        public string Version
        {
            get { return _version; }
            set
            {
                if (_version != value)
                {
                    _version = value;
                    OnPropertyChanged("VersionTag");
                }
            }
        }

        public string ReleaseLine
        {
            get { return _releaseLine; }
            set
            {
                if (_releaseLine != value)
                {
                    _releaseLine = value;
                    OnPropertyChanged("VersionTag");
                }
            }
        }

        /// <summary>
        /// Computed on each read. For example, Version "1.2.0" and ReleaseLine "beta" give "v1.2.0
        /// beta"; null parts are treated as empty, so both null give "v ".
        /// </summary>
        public string VersionTag
        {
            get { return "v" + _version + " " + _releaseLine; }
        }

        public string UpdateLog
        {
            get
            {
                return this._updateLog;
            }
            set
            {
                if (_updateLog != value)
                {
                    _updateLog = value;
                    OnPropertyChanged("UpdateLog");
                }
            }
        }

        public string IconSource
        {
            get { return _iconSource; }
            set
            {
                if (_iconSource != value)
                {
                    _iconSource = value;
                    OnPropertyChanged("IconSource");
                }
            }
        }



        public List<List<string>> DownloadList
        {
            get { return _downloadList; }
            set { if (_downloadList != value)  _downloadList = value; }
        }

        public Visibility WholeVisibility
        {
            get { return _wholeVisibility; }
            set
            {
                if (_wholeVisibility != value)
                {
                    _wholeVisibility = value;
                    OnPropertyChanged("WholeVisibility");
                }
            }
        }

        /// <summary>
        /// The getter stores Collapsed whenever the log is 88 characters or fewer, so the button
        /// appears only for longer logs. Collapsed takes no layout space, whereas Hidden in
        /// ModuleInfo keeps the space. UpdateLog itself is never shortened here.
        /// </summary>
        public Visibility MoreBtnVisibility
        {
            get
            {
                if (_updateLog.Length <= 88)
                {
                    _moreBtnVisibility = Visibility.Collapsed;
                }
                return _moreBtnVisibility;
            }
            set
            {
                if (_moreBtnVisibility != value)
                {
                    _moreBtnVisibility = value;
                    OnPropertyChanged("MoreBtnVisibility");
                }
            }
        }

        /// <summary>
        /// Collapsing the button and re-raising UpdateLog lets the view refresh the log text after
        /// expansion.
        /// </summary>
        private void MoreDescription(object sender)
        {
            MoreBtnVisibility = Visibility.Collapsed;
            OnPropertyChanged("UpdateLog");
        }
    }
}
