/*
 * Represents one column of an NM data file in the mapping grid: its name, its unit and the role it
 * is mapped to. Every row keeps a reference to the collection holding all rows, so that choosing a
 * role that must be unique, such as "ID", on one row resets any other row holding it to None. Unit
 * and role changes are reported through the two delegates, and the role delegate can refuse a
 * change, which restores the previous role. Unit and role choices come from static lists shared by
 * every row.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using System.ComponentModel;
using GalaSoft.MvvmLight.Messaging;
using CustomResources = DravoLio.Startup.Localization.Languages.DataImport.Resources;
using DravoLio.Utilities.Helpers;


namespace DravoLio.ViewModels
{
    public class NmColumnDataInfo : INotifyPropertyChanged
    {
        private string _name;
        private string _unit;

        /// <summary>
        /// Fixed at the name given to the constructor, while Name can later be edited.
        /// </summary>
        private string _key;

        private string _selectedMapping;

        private ObservableCollection<NmColumnDataInfo> _parent;

        private UpdateUnitDelegate _updateUnitDelegate;
        private UpdateDataTypeDelegate _updateDataTypeDelegate;

        private static ObservableCollection<String> _defaultUnitPanes = new ObservableCollection<string>
                    {
                        "ng/mL",
                        "ug/mL",
                        "mg/mL",
                        "mg",
                        "ug",
                        "h",
                        "min"
                    };

        /// <summary>
        /// The first entry, None, is the fallback role; the first five are localized display texts,
        /// and the rest are column names matched against a column's upper-cased name.
        /// </summary>
        private static ObservableCollection<String> _mappingCollection =
                new ObservableCollection<string>
                    {
                        CustomResources.None,
                        CustomResources.Ignore,
                        CustomResources.Regressor,
                        CustomResources.ContinueCovariate,
                        CustomResources.CategoricalCovariate,
                        "DV",
                        "ID",
                        "TIME",
                        "DATE",
                        "DVID",
                        "MDV",
                        "AMT",
                        "EVID",
                        "CMT",
                        "RATE",
                        "ADDL",
                        "II",
                        "SS"
                    };

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Starts true, so a row counts as valid until a unit fails the check.
        /// </summary>
        private bool _unitCheckResult = true;
        /// <param name="selectedMapping">the saved data type, can be recovered from project xml.</param>
        public NmColumnDataInfo(string name, string unit, ObservableCollection<NmColumnDataInfo> parent
            , UpdateUnitDelegate updateUnitDelegate, UpdateDataTypeDelegate updateDataTypeDelegate, string selectedMapping = null)
        {
            this._name = name;
            _key = name;
            this._parent = parent;
            this._unit = unit;
            _updateUnitDelegate = updateUnitDelegate;
            _updateDataTypeDelegate = updateDataTypeDelegate;

            // initialize SelectedMapping
            if (!string.IsNullOrEmpty(selectedMapping))
            {
                // Stored keys are turned into display text, matched exactly as spelled, so
                // "regressor" gives the localized Regressor text; any other value, such as "DV",
                // is kept unchanged. The field is set directly, so no delegate runs during
                // construction.
                switch (selectedMapping)
                {
                    case "categorical_covariate":
                        this._selectedMapping = CustomResources.CategoricalCovariate;
                        break;
                    case "continous_covariate":
                        this._selectedMapping = CustomResources.ContinueCovariate;
                        break;
                    case "regressor":
                        this._selectedMapping = CustomResources.Regressor;
                        break;
                    case "ignore":
                        this._selectedMapping = CustomResources.Ignore;
                        break;
                    case "None":
                        this._selectedMapping = CustomResources.None;
                        break;
                    default:
                        this._selectedMapping = selectedMapping;
                        break;
                }

            }
        }

        #region Common

        public bool UnitCheckResult
        {
            get
            {
                return _unitCheckResult;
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

        public String Key { get { return this._key; } }

        public String Name
        {
            get
            {
                return this._name;
            }

            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public String Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                if (_unit != value)
                {
                    _unit = value;
                    // A non-empty unit is checked in lower case and, only if valid, reported with
                    // the column name and current role; an empty unit or a missing delegate marks
                    // the row valid again.
                    if (!string.IsNullOrEmpty(value) && _updateUnitDelegate != null)
                    {
                        var result = UnitHelper.CheckUnit(_unit.ToLower());

                        UnitCheckResult = result;

                        if (result)
                        {
                            _updateUnitDelegate(_name, _selectedMapping, value);
                        }
                    }
                    else {
                        UnitCheckResult = true;
                    }
                }
                // "Unit" is notified even when the value did not change.
                OnPropertyChanged("Unit");
            }
        }
        public String SelectedMapping
        {
            get
            {
                // With no role yet, one is derived from the name and stored: "cid" gives "ID",
                // "Conc" gives "DV", "time" gives "TIME" because its upper-case form is in the
                // list, and an unknown name such as "WT" gives None.
                if (string.IsNullOrEmpty(_selectedMapping))
                {
                    if (_name.ToUpper() == "CID")
                    {
                        _selectedMapping = "ID";
                    }
                    else if (_name.ToUpper() == "CONC")
                    {
                        _selectedMapping = "DV";
                    }
                    else if (_mappingCollection.Contains(_name.ToUpper()))
                    {
                        _selectedMapping = _name.ToUpper();
                    }
                    else
                    {
                        _selectedMapping = _mappingCollection[0];
                    }
                }
                return _selectedMapping;
            }
            set
            {
                if (_selectedMapping != value)
                {
                    var previousMapping = _selectedMapping;
                    _selectedMapping = value;

                    if (_updateDataTypeDelegate != null)
                    {
                        // The delegate can veto the change: on false the previous role is restored
                        // and notified so the view reverts, and the duplicate check below is
                        // skipped.
                        if (_updateDataTypeDelegate(_name, value, _unit))
                        {
                            _selectedMapping = value;
                        }
                        else
                        {
                            _selectedMapping = previousMapping;
                            OnPropertyChanged("SelectedMapping");
                            return;
                        }
                    }

                    // Roles other than None and the three shared categories may appear on only one
                    // row. Choosing "ID" on row B while row A holds "ID" sets A to None through
                    // A's own setter, so A's delegate runs too.
                    if (_selectedMapping != CustomResources.None &&
                        _selectedMapping != CustomResources.CategoricalCovariate &&
                        _selectedMapping != CustomResources.ContinueCovariate &&
                        _selectedMapping != CustomResources.Ignore)
                    {
                        foreach (var item in _parent)
                        {
                            if (item != this && item.SelectedMapping == _selectedMapping)
                            {
                                item.SelectedMapping = CustomResources.None;
                            }
                        }
                    }


                    OnPropertyChanged("SelectedMapping");
                    // UnitEnable depends on the role, so the view is told to read it again.
                    OnPropertyChanged("UnitEnable");
                }
            }
        }


        public Boolean UnitEnable
        {
            get
            {
                // Only DV, TIME, AMT, RATE and continuous covariate take a unit; for any other
                // role the getter also clears Unit, so reading this property can change the row.
                bool enable = false;
                if (_selectedMapping == "DV" || _selectedMapping == "TIME"
                    || _selectedMapping == "AMT" || _selectedMapping == "RATE"
                    || _selectedMapping == CustomResources.ContinueCovariate)
                {
                    enable = true;
                }
                else
                {
                    Unit = "";
                }
                return enable;
            }
        }

        /// <summary>
        /// Both lists are the same static instances for every row.
        /// </summary>
        public ObservableCollection<String> DefaultUnitPanes
        {
            get
            {
                return _defaultUnitPanes;
            }
        }

        public ObservableCollection<String> MappingCollection
        {
            get
            {
                return _mappingCollection;
            }
        }

        #endregion
    }
}
