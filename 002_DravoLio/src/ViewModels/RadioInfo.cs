/*
 * Represents one radio option in a mapping grid. Choosing it maps a model parameter, matched by
 * Key, to a mapping item's ID inside the bound JSON's "dict_var_names" object. Each option knows
 * its horizontal siblings, where selecting one clears the others. It also knows a vertical set of
 * options for the same parameter, which keeps a single-select parameter on one item.
 * SetModuleMapParam, SetMappingItemObject and the sibling lists are set first; then SetJsonData
 * binds the JSON and restores the selection. From then on the IsSelected setter runs validation,
 * updates siblings and writes the JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace DravoLio.ViewModels
{
    /*
     * GroupName 组名来源mpfarguments的键名
     * Key 自定义的模块名key
     * IsSelected 标记为选中状态
     * ModuleMapParam 模型自定义参数变量，选中后设定参数
     * MappingItemObject 模块参数选项参数对象
     */
    public class RadioInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns false to refuse a selection; it is consulted only when an option is being
        /// selected, never on deselection.
        /// </summary>
        public delegate bool ValidateBeforeChangeValue(RadioInfo info = null);

        private bool _isSelected;
        private JObject jObject;
        private ModuleMapParam moduleMapParam;
        private MappingItemObject mappingItemObject;
        /// <summary>
        /// Both lists start empty until they are replaced by the setters below.
        /// </summary>
        private ObservableCollection<RadioInfo> _horizontalRadioInfos;
        private ObservableCollection<RadioInfo> _verticalRadioInfos;
        private ValidateBeforeChangeValue _validateBeforeChangeValue;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public string GroupName { get; private set; }
        public string Key { get; private set; }
        public string Unit { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (this._isSelected != value)
                {
                    // Read first, so jObject must already be set by SetJsonData; a JSON without a
                    // "dict_var_names" object skips the mapping writes, while the selection itself
                    // still changes.
                    JObject dict_var_names = (jObject["dict_var_names"]) as JObject;
                    if (value && _validateBeforeChangeValue != null)
                    {
                        // A refusal leaves the field false but still raises the event, so a bound
                        // radio button that already shows itself checked re-reads the value and
                        // unchecks.
                        if (!_validateBeforeChangeValue(this))
                        {
                            OnPropertyChanged("IsSelected");
                            return;
                        }
                    }
                    if (value)
                    {
                        // Deselecting a sibling runs that sibling's own setter, which removes its
                        // mapping from the JSON.
                        foreach (var item in _horizontalRadioInfos)
                        {
                            if (item != this)
                            {
                                if (item.IsSelected)
                                {
                                    item.IsSelected = false;
                                }
                            }
                        }
                        // For a single-select parameter, each other item whose row already maps
                        // this parameter is reset to its "none" option. Selecting "none" there
                        // deselects that row's option, and that option's setter removes the
                        // parameter's key from dict_var_names. The key for this item is therefore
                        // written only further down, after this loop.
                        if (Key != "none" && !moduleMapParam.IsMulit)
                        {
                            foreach (var item in _verticalRadioInfos)
                            {
                                if (item != this)
                                {
                                    if (item.IsSelected)
                                    {
                                        foreach (var horizontalInfo in item.GetHorizontalRadioInfos())
                                        {
                                            if (horizontalInfo.Key == "none")
                                            {
                                                horizontalInfo.IsSelected = true;
                                            }
                                            else
                                            {
                                                horizontalInfo.IsSelected = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Marks the parameter as mapped; the deselection branch below clears it
                        // again.
                        moduleMapParam.HasSet = true;
                        if (!string.IsNullOrEmpty(this.Unit) && moduleMapParam.HasUnit)
                        {
                            // The option's unit replaces the parameter's unit only when that unit
                            // is empty or still a default. The Unit setter clears IsDefaultUnit,
                            // so the flag is saved and restored. For example, a default "h" with
                            // an option unit of "min" becomes "min" and stays marked default, so a
                            // later choice can still replace it. A unit the user entered is kept.
                            if (moduleMapParam.IsDefaultUnit || string.IsNullOrEmpty(moduleMapParam.Unit))
                            {
                                var wasDefaultUnit = this.moduleMapParam.IsDefaultUnit;
                                this.moduleMapParam.Unit = this.Unit;
                                this.moduleMapParam.IsDefaultUnit = wasDefaultUnit;
                            }
                        }
                        if (dict_var_names != null)
                        {
                            if (Key != "none")
                            {
                                if (!this.moduleMapParam.IsMulit)
                                {
                                    // Single-select: the key holds one ID, which overwrites any
                                    // previous one.
                                    dict_var_names[this.moduleMapParam.Key] = this.mappingItemObject.ID;
                                }
                                else
                                {
                                    // Multi-select: the key holds an array of IDs, created on
                                    // first use, and an ID already present is not added twice.
                                    if (!dict_var_names.ContainsKey(this.moduleMapParam.Key))
                                    {
                                        dict_var_names[this.moduleMapParam.Key] = new JArray();
                                    }

                                    if (!((JArray)dict_var_names[this.moduleMapParam.Key]).Values<string>().Contains(this.mappingItemObject.ID))
                                    {
                                        ((JArray)dict_var_names[this.moduleMapParam.Key]).Add(this.mappingItemObject.ID);
                                    }                                   
                                }
                            }
                        }
                    }
                    else
                    {
                        if (dict_var_names != null)
                        {
                            if (Key != "none")
                            {
                                // Deselecting a single-select mapping removes the key and marks
                                // the parameter as unset.
                                if (!this.ModuleMapParam.IsMulit && dict_var_names.ContainsKey(this.ModuleMapParam.Key))
                                {
                                    dict_var_names.Remove(this.ModuleMapParam.Key);
                                    this.ModuleMapParam.HasSet = false; 
                                }
                                else if (this.ModuleMapParam.IsMulit && dict_var_names.ContainsKey(Key))
                                {
                                    // Matching entries are collected first and removed afterwards,
                                    // so the array is not changed while it is being enumerated;
                                    // every copy of this ID is removed.
                                    List<JValue> listValues = new List<JValue>();
                                    foreach (JValue item in ((JArray)dict_var_names[this.ModuleMapParam.Key]).Children())
                                    {
                                        if (item.Value<string>() == this.mappingItemObject.ID)
                                        {
                                            listValues.Add(item);
                                        }
                                    }

                                    foreach (var item in listValues)
                                    {
                                        ((JArray)dict_var_names[this.ModuleMapParam.Key]).Remove(item);
                                    }                                     

                                    // HasSet drops only when the last ID for the parameter is
                                    // gone; for example, removing "c2" from ["c1","c2"] leaves it
                                    // set.
                                    if(((JArray)dict_var_names[this.ModuleMapParam.Key]).Children().Count() == 0)
                                    {
                                        this.ModuleMapParam.HasSet = false;
                                    }
                                }
                            }
                        }
                    }
                    // The field changes only after the JSON has been updated, and only on paths
                    // that were not refused.
                    this._isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public ModuleMapParam ModuleMapParam
        {
            get
            {
                return this.moduleMapParam;
            }
        }

        /// <summary>
        /// The initial selection goes straight to the field, so no validation, sibling update or
        /// JSON write runs.
        /// </summary>
        public RadioInfo(string goupName, string key, bool isSelected = false)
        {
            this.GroupName = goupName;
            this.Key = key;
            this._isSelected = isSelected;
            _horizontalRadioInfos = new ObservableCollection<RadioInfo>();
            _verticalRadioInfos = new ObservableCollection<RadioInfo>();
        }

        public MappingItemObject MappingItemObject
        {
            get
            {
                return mappingItemObject;
            }
        }
                
        /// <summary>
        /// The unit given here is what this option offers to its parameter when it is selected.
        /// </summary>
        public RadioInfo(string goupName, string key, string unit, bool isSelected = false)
        {
            this.GroupName = goupName;
            this.Key = key;
            this.Unit = unit;
            this._isSelected = isSelected;
            _horizontalRadioInfos = new ObservableCollection<RadioInfo>();
            _verticalRadioInfos = new ObservableCollection<RadioInfo>();
        }

        /// <summary>
        /// Restores the selection from JSON through the setter, so validation and sibling updates
        /// run as for a user click. A single value equal to the item's ID selects the option, and
        /// so does an array containing that ID. Nothing is restored when no mapping item is set or
        /// the key is absent.
        /// </summary>
        public void SetJsonData(JObject jObject)
        {
            this.jObject = jObject;
            JObject dict_var_names = (jObject["dict_var_names"]) as JObject;
            if (dict_var_names != null)
            {
                if (this.mappingItemObject != null)
                {
                    if (dict_var_names.ContainsKey(Key))
                    {
                        if (dict_var_names.ContainsKey(Key))
                        {
                            if (dict_var_names[Key] is JValue)
                            {
                                if (this.mappingItemObject.ID == dict_var_names[Key].ToString())
                                {
                                    this.IsSelected = true;
                                }
                            }
                            else if (dict_var_names[Key] is JArray)
                            {
                                foreach (JValue item in ((JArray)dict_var_names[this.ModuleMapParam.Key]).Children())
                                {
                                    if (item.Value<string>() == this.mappingItemObject.ID)
                                    {
                                        this.IsSelected = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The list is held by reference, so all options in a row can share one collection.
        /// </summary>
        public void SetHorizontalRadioInfos(ObservableCollection<RadioInfo> horizontalRadioInfos)
        {
            this._horizontalRadioInfos = horizontalRadioInfos;
        }

        public ObservableCollection<RadioInfo> GetHorizontalRadioInfos()
        {
            return this._horizontalRadioInfos;
        }
        
        /// <summary>
        /// Takes the first parameter whose Key equals this option's Key; with no match, the current
        /// parameter is kept.
        /// </summary>
        public void SetModuleMapParam(ObservableCollection<ModuleMapParam> moduleMapParamDic)
        {
            foreach (var item in moduleMapParamDic)
            {
                if (this.Key == item.Key)
                {
                    this.moduleMapParam = item;
                    break;
                }
            }
        }
        /// <summary>
        /// Held by reference, like the horizontal list.
        /// </summary>
        public void SetVerticalRadioInfos(ObservableCollection<RadioInfo> verticallRadioInfos)
        {
            this._verticalRadioInfos = verticallRadioInfos;
        }

        public ObservableCollection<RadioInfo> GetVerticalRadioInfos()
        {
            return this._verticalRadioInfos;
        }

        public void SetMappingItemObject(MappingItemObject itemObject)
        {
            this.mappingItemObject = itemObject;
        }

        /// <summary>
        /// Without a delegate, every selection is accepted.
        /// </summary>
        public void SetValidateDelegate(ValidateBeforeChangeValue validateBeforeChangeValue)
        {
            _validateBeforeChangeValue = validateBeforeChangeValue;
        }
    }
}
