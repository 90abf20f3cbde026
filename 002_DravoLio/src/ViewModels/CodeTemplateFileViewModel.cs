/*
 * Models a three-level option panel: a ModuleOptionsGroup holds sibling ModuleOptions, and each
 * ModuleOptions holds ModuleOption choices. Each choice lists the keys of sibling ModuleOptions
 * that it enables or disables. Changing SelectedOptionIndex on one ModuleOptions first applies
 * that choice's lists to its siblings. It then rebuilds every sibling's enable state from the
 * current choices of the enabled siblings and gives all siblings one width based on how many are
 * enabled. Last, it raises its own notification and invokes the ChangeOptionkeys callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace DravoLio.ViewModels
{
    public class ModuleOption : INotifyPropertyChanged
    {
        private string _key;
        private string _name;

        /// <summary>
        /// Keys of sibling ModuleOptions switched on when this choice is selected;
        /// DisableModuleOptionsList names those switched off.
        /// </summary>
        public List<string> EnableModuleOptionsList = new List<string>();
        public List<string> DisableModuleOptionsList = new List<string>();

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public ModuleOption(string key, string name)
        {
            _key = key;
            _name = name;
        }

        public String Key
        {
            get
            {
                return _key;
            }
        }
        public String Name
        {
            get
            {
                return _name;
            }
        }
    }
    public class ModuleOptions : INotifyPropertyChanged
    {
        private bool _enable;
        /// <summary>
        /// Width used until the first change of any sibling's SelectedOptionIndex recomputes it.
        /// </summary>
        private double _width = 100;
        private int _selectedOptionIndex;
        private ObservableCollection<ModuleOption> _optionCollection;
        private ModuleOptionsGroup _parent;
        private string _key;
        private string _title;

        /// <summary>
        /// Invoked after every change of SelectedOptionIndex; a null value skips the call.
        /// </summary>
        private ChangeOptionkeys _changeOptionkeys;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Starts enabled, at index 0, with an empty choice collection; parent must be the group
        /// that lists this instance.
        /// </summary>
        public ModuleOptions(string key, string title, ModuleOptionsGroup parent, ChangeOptionkeys changeOptionkeys)
        {
            _key = key;
            _title = title;
            _enable = true;
            _parent = parent;
            _selectedOptionIndex = 0;
            _optionCollection = new ObservableCollection<ModuleOption>();
            _changeOptionkeys = changeOptionkeys;
        }

        /// <summary>
        /// Same as the other constructor, but it stores the given collection reference instead of
        /// creating a new one.
        /// </summary>
        public ModuleOptions(string key, string title, ModuleOptionsGroup parent, ObservableCollection<ModuleOption> options, ChangeOptionkeys changeOptionkeys)
        {
            _key = key;
            _title = title;
            _enable = true;
            _parent = parent;
            _selectedOptionIndex = 0;
            _optionCollection = options;
            _changeOptionkeys = changeOptionkeys;
        }

        public String Key
        {
            get
            {
                return _key;
            }
        }
        public String Title
        {
            get
            {
                return _title;
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                if(_width != value)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }
        /// <summary>
        /// A change raises a notification named Visibility, which is derived from _enable; no
        /// notification named Enable is raised.
        /// </summary>
        public bool Enable
        {
            get
            {
                return _enable;
            }
            set
            {
                if (_enable != value)
                {
                    _enable = value;
                    OnPropertyChanged("Visibility");
                }
            }
        }
        public Visibility Visibility
        {
            get
            {
                if (_enable) return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }
        public int SelectedOptionIndex
        {
            get
            {
                return _selectedOptionIndex;
            }
            set
            {
                if (_selectedOptionIndex != value)
                {
                    _selectedOptionIndex = value;

                    // Check current module options
                    Dictionary<string, bool> enable_disable_dict = new Dictionary<string, bool>();
                    // The field is assigned before this lookup, so the new value must index an
                    // existing choice or this line throws.
                    ModuleOption opt = _optionCollection[_selectedOptionIndex];
                    foreach(string k in opt.DisableModuleOptionsList)
                    {
                        // Add throws if a key repeats, including a key that appears in both lists
                        // of the same choice.
                        enable_disable_dict.Add(k, false);
                    }
                    foreach (string k in opt.EnableModuleOptionsList)
                    {
                        enable_disable_dict.Add(k, true);
                    }
                    // Change Enable/Disable
                    foreach (ModuleOptions mo in _parent.ModuleOptionsCollection)
                    {
                        // First pass: only the siblings named by the newly selected choice change,
                        // and all others keep their state.
                        if(enable_disable_dict.Keys.Contains(mo.Key))
                            mo.Enable = enable_disable_dict[mo.Key];
                    }
                    // Re-genertae result
                    enable_disable_dict = new Dictionary<string, bool>();
                    // Second pass: walk the siblings in order, and let each enabled one contribute
                    // its current choice's lists unless an earlier sibling already marked its key
                    // false. Later entries overwrite earlier ones. Within one choice, the enable
                    // list is applied after the disable list, so it wins for the same key.
                    foreach (ModuleOptions mo in _parent.ModuleOptionsCollection)
                    {
                        if(mo.Enable)
                        {
                            if ((enable_disable_dict.ContainsKey(mo.Key) == false) || (enable_disable_dict[mo.Key] == true))
                            {
                                // Reads each sibling's own stored index directly, so this does not
                                // re-enter the setter.
                                ModuleOption mo_opt = mo.OptionsCollection[mo.SelectedOptionIndex];
                                foreach (string k in mo_opt.DisableModuleOptionsList)
                                {
                                    if (enable_disable_dict.Keys.Contains(k) == false)
                                    {
                                        enable_disable_dict.Add(k, false);
                                    }
                                    else
                                    {
                                        enable_disable_dict[k] = false;
                                    }
                                    
                                }
                                foreach (string k in mo_opt.EnableModuleOptionsList)
                                {
                                    if(enable_disable_dict.Keys.Contains(k) == false)
                                    {
                                        enable_disable_dict.Add(k, true);
                                    }
                                    else
                                    {
                                        enable_disable_dict[k] = true;
                                    }
                                }
                            }
                        }
                    }
                    // Change Enable/Disable
                    foreach (ModuleOptions mo in _parent.ModuleOptionsCollection)
                    {
                        // Apply the rebuilt states; siblings no choice mentions keep the result of
                        // the first pass.
                        if (enable_disable_dict.Keys.Contains(mo.Key))
                            mo.Enable = enable_disable_dict[mo.Key];
                    }
                    // Calculate Width
                    int module_num = 0;
                    foreach (ModuleOptions mo in _parent.ModuleOptionsCollection)
                    {
                        if (mo.Enable)
                            module_num += 1;
                    }
                    foreach (ModuleOptions mo in _parent.ModuleOptionsCollection)
                    {
                        // Integer division, so for 3 enabled: (860 - 21) / 3 = 839 / 3 = 279.
                        // Every sibling gets this width, disabled ones too, and a count of zero
                        // throws DivideByZeroException.
                        mo.Width = (860-module_num*7) / module_num;
                    }
                    

                    // Raised only after all siblings are updated, so listeners see the final
                    // enable states and widths.
                    OnPropertyChanged("SelectedOptionIndex");
                    // Change Keywords
                    if (_changeOptionkeys != null)
                    {
                        // Lets the owner rebuild its keywords from the new selections.
                        _changeOptionkeys();
                    }
                }
            }
        }

        public ObservableCollection<ModuleOption> OptionsCollection
        {
            get
            {
                return _optionCollection;
            }
            // Replacing the collection leaves SelectedOptionIndex unchanged and does not re-run
            // the enable and width logic.
            set
            {
                if (_optionCollection != value)
                {
                    _optionCollection = value;
                    OnPropertyChanged("OptionsCollection");
                }
            }
        }

    }

    /// <summary>
    /// Holds the siblings that ModuleOptions walks through its parent reference when a selection
    /// changes.
    /// </summary>
    public class ModuleOptionsGroup : INotifyPropertyChanged
    {
        private ObservableCollection<ModuleOptions> _moduleOptionsCollection;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public ModuleOptionsGroup()
        {
            _moduleOptionsCollection = new ObservableCollection<ModuleOptions>();
        }

        /// <summary>
        /// Stores the given collection reference; the ModuleOptions inside must have been built
        /// with this group as their parent.
        /// </summary>
        public ModuleOptionsGroup(ObservableCollection<ModuleOptions> moduleOption)
        {
            _moduleOptionsCollection = moduleOption;
        }

        public ObservableCollection<ModuleOptions> ModuleOptionsCollection
        {
            get
            {
                return _moduleOptionsCollection;
            }
            set
            {
                if(_moduleOptionsCollection != value)
                {
                    _moduleOptionsCollection = value;
                    OnPropertyChanged("ModuleOptionsCollection");
                }
            }
        }


    }
}
