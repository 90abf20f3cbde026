/*
 * Holds one model parameter for column mapping: its display name, key, whether it takes a unit and
 * how options for it are chosen. It keeps its unit in step with a bound JSON object, where the
 * unit is stored under the parameter's key. SetJsonData binds that object and either loads the
 * unit from it or seeds it. After that, each Unit change is validated through
 * UnitHelper.CheckUnit, written back and announced. RadioInfo reads the flags and updates HasSet
 * and IsDefaultUnit when options are chosen.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Newtonsoft.Json.Linq;
using DravoLio.Utilities.Helpers;

namespace DravoLio.ViewModels
{
    /*
     * key 模型自定义参数变量
     * name 转换成多语言的显示名称
     * unit 转换成多语言的显示单位
     * hasUnit 是否显示单位
     * isMulit 是否多选
     * isNecessary 标记为必选参数的会在导入时检查对应的module是否被处理
     * unitCheckResult 单位检查结果
     */
    public class ModuleMapParam : INotifyPropertyChanged
    {
        /// <summary>
        /// The unit lists are static, so every instance shares the same four collections; UnitPanes
        /// picks one by Key.
        /// </summary>
        private static ObservableCollection<string> _concUnitPanes = new ObservableCollection<string>() { "ng/mL", "ug/mL", "mg/mL", "ng/L", "ug/L", "mg/L" };
        private static ObservableCollection<string> _timeUnitPanes = new ObservableCollection<string>() { "h", "min" };
        private static ObservableCollection<string> _doseUnitPanes = new ObservableCollection<string>() { "mg", "ug", "mg/kg", "mg/(m*m)", "ug/kg", "ug/(m*m)" };
        private static ObservableCollection<string> _defaultUnitPanes = new ObservableCollection<string>() { "ng/mL", "ug/mL", "mg/mL", "mg", "ug", "h", "min" };

        /// <summary>
        /// Set only by SetJsonData; while it is null, unit changes stay local to this object.
        /// </summary>
        private JObject jObject;
        private string _unit;
        private bool _unitCheckResult;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public string Name { get; private set; }
        public string Key { get; private set; }

        public bool HasUnit { get; private set; }
        /// <summary>
        /// A change by any route clears IsDefaultUnit, so a caller that wants to keep that flag
        /// must restore it afterwards, as RadioInfo does.
        /// </summary>
        public string Unit
        {
            get
            {
                return this._unit;
            }
            set
            {
                if (this._unit != value)
                {
                    this._unit = value;
                    this.IsDefaultUnit = false;
                    // An empty or null unit counts as valid; otherwise the lower-cased text is
                    // checked, so "MG" is checked as "mg".
                    if (!string.IsNullOrEmpty(value))
                    {
                        bool result = UnitHelper.CheckUnit(this._unit.ToLower());
                        this.UnitCheckResult = result;
                    }
                    else
                    {
                        this.UnitCheckResult = true;
                    }
                    // Once bound, the JSON entry under Key is overwritten with every new unit.
                    if (this.jObject != null)
                    {
                        jObject[Key] = _unit;
                    }
                    OnPropertyChanged("Unit");
                }
            }
        }

        public bool UnitCheckResult
        {
            get
            {
                return this._unitCheckResult;
            }
            set
            {
                if (this._unitCheckResult != value)
                {
                    this._unitCheckResult = value;
                    OnPropertyChanged("UnitCheckResult");
                }
            }
        }

        /// <summary>
        /// Chosen by key: "dv" gets concentration units; "time", "duration" and "tau" get hours and
        /// minutes; "dose" gets dose units; any other key gets the mixed default list.
        /// </summary>
        public ObservableCollection<string> UnitPanes
        {
            get
            {
                if (this.Key == "dv")
                {
                    return _concUnitPanes;
                }
                else if (this.Key == "time" || this.Key == "duration" || this.Key == "tau")
                {
                    return _timeUnitPanes;
                }
                else if (this.Key == "dose")
                {
                    return _doseUnitPanes;
                }
                return _defaultUnitPanes;
            }
        }

        /// <summary>
        /// Set by RadioInfo when an option is chosen for this parameter, and cleared when its last
        /// mapping is removed.
        /// </summary>
        public bool HasSet { get; set; }
        public bool IsMulit { get; set; }
        public bool IsNecessary { get; set; }

        public ModuleMapParam(string name, string key, bool hasUnit, bool isMulit, bool isNecessary, string unit)
        {
            this.Name = name;
            this.Key = key;
            this.HasUnit = hasUnit;
            // Assigned to the field, not the property, so the constructor raises no change events;
            // the unit check result is set directly from the same rule the setter uses.
            this._unit = unit;
            this._unitCheckResult = string.IsNullOrEmpty(unit) || UnitHelper.CheckUnit(unit.ToLower());
            this.HasSet = false;
            this.IsMulit = isMulit;
            this.IsNecessary = isNecessary;
            this.IsDefaultUnit = false;
        }

        /// <summary>
        /// Form used by the module wizard, whose map lists carry no multi-choice or necessary
        /// flags.
        /// </summary>
        public ModuleMapParam(string name, string key, bool hasUnit, string unit)
            : this(name, key, hasUnit, false, false, unit)
        {
        }

        /// <summary>
        /// Set when the parameter has a fixed column name of its own and needs no mapped column.
        /// </summary>
        public bool HasName { get; set; }

        /// <summary>
        /// HasUnit is only assigned in the constructor, so this value needs no change notification.
        /// </summary>
        public Visibility UnitVisibility
        {
            get
            {
                return this.HasUnit ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the copy shares the bound JSON object and the
        /// current PropertyChanged subscribers, and unit changes on either one write to the same
        /// JSON.
        /// </summary>
        public ModuleMapParam CopySelf()
        {
            return (ModuleMapParam)this.MemberwiseClone();
        }

        public bool IsDefaultUnit { get; set; }

        /// <summary>
        /// Parameters without a unit only keep the reference, so their JSON is left untouched here.
        /// </summary>
        public void SetJsonData(JObject jObject)
        {
            this.jObject = jObject;
            if (this.HasUnit)
            {
                if (jObject.ContainsKey(Key))
                {
                    // Goes through the Unit setter, so the loaded unit is validated, clears
                    // IsDefaultUnit and is written back; for example {"dose":"mg/kg"} on key
                    // "dose" sets Unit to "mg/kg".
                    this.Unit = jObject[Key].ToString();
                }
                else
                {
                    // With the key missing, the constructor's unit is seeded into the JSON so the
                    // object carries an entry for this parameter.
                    jObject[Key] = _unit;
                }
            }
        }
    }
}
