/*
 * Holds one column's editable settings for the DravoLio import grid and reports edits back through
 * two delegates. Setting Unit validates the text with UnitHelper.CheckUnit and then consults the
 * unit delegate. Setting DataType is committed only when the data-type delegate accepts it. The
 * data-type choices and default unit list are static and shared by every instance; the data-type
 * list is built with translated labels by the first constructor call.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Utilities.Helpers;
using DravoLio.Utilities.Commons;
using NGettext.Wpf;
using NLog;
using static NGettext.Wpf.Translation;

namespace DravoLio.ViewModels
{
	/// <summary>
	/// Per-column settings for a DravoLio data import: name, unit with validity check, and data type.
	/// </summary>
	public class DravolioColumnDataInfo : INotifyPropertyChanged
	{
		private static Logger _logger = LogManager.GetCurrentClassLogger();

		private static ObservableCollection<String> _dataTypeCollection = null;
		/// <summary>
		/// Suggested units shared by every column, for the unit picker.
		/// </summary>
		private static ObservableCollection<String> _defaultUnitPanes = new ObservableCollection<string>() { "ng/mL", "ug/mL", "mg/mL", "mg", "ug", "h", "min"};

		private String _name;
		private String _unit;
		private String _dataType;
		private String _currentUnit;
		/// <summary>
		/// Starts true so a column without a unit passes validation.
		/// </summary>
		private bool _unitCheckResult = true;
		private UpdateUnitDelegate _updateUnitDelegate;
		private UpdateDataTypeDelegate _updateDataTypeDelegate;

		public event PropertyChangedEventHandler PropertyChanged;
		public DataImport_DravolioDataViewModel VM { get; private set; }
		protected virtual void OnPropertyChanged(string propName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}

		public DravolioColumnDataInfo(String name, String unit, DataImport_DravolioDataViewModel vm, UpdateUnitDelegate updateUnitDelegate, UpdateDataTypeDelegate updateDataTypeDelegate)
		{
			this._name = name;
			this._unit = unit;
			this._currentUnit = unit;
			this._updateUnitDelegate = updateUnitDelegate;
			this._updateDataTypeDelegate = updateDataTypeDelegate;
			this.VM = vm;
			if (_dataTypeCollection == null)
			{
				_dataTypeCollection = new ObservableCollection<string>() { _("数字"), _("文本") };
			}

			// The default is the internal key "numeric", while DataTypeCollection holds translated
			// display labels.
			this._dataType = "numeric";
			
		}

		public bool UnitCheckResult
		{
			get { return _unitCheckResult; }
			set {
				if(_unitCheckResult != value)
				{
					_unitCheckResult = value;
					OnPropertyChanged("UnitCheckResult");
				}
			
			}
		}

		public String Name
		{
			get { return _name; }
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
			get { return _unit; }
			set
			{
				if (_unit != value)
				{
					_unit = value;
					// Without a unit delegate, any unit is accepted and the check result is forced
					// to true.
					if (_updateUnitDelegate != null)
					{
						if(!String.IsNullOrEmpty(_unit))
						{
							// The unit is lowercased before checking, e.g. "NG/ML" is checked as
							// "ng/ml"; an empty unit always passes.
							UnitCheckResult = UnitHelper.CheckUnit(_unit.ToLower());
						}
						else
						{
							UnitCheckResult = true;
						}

						// 无法识别的单位等于没有
						if (UnitCheckResult == true)
						{
							// A unit the service rejects fails the check too; a cleared unit stays valid.
							UnitCheckResult = _updateUnitDelegate(_name, _dataType, value) || String.IsNullOrEmpty(_unit);
						}
					}

					
					else {
						UnitCheckResult = true;
					}
					
					OnPropertyChanged("Unit");
				}
			}
		}
		public ObservableCollection<String> DataTypeCollection
		{
			get { return _dataTypeCollection; }
		}
		public ObservableCollection<String> DefaultUnitPanes
		{
			get { return _defaultUnitPanes; }
		}
		public String DataType
		{
			get { return _dataType; }
			set
			{
				if (_dataType != value)
				{
					if (_updateDataTypeDelegate != null)
					{
						// A false return vetoes the change: the value is not stored and no
						// notification is raised.
						if (_updateDataTypeDelegate(_name, value, _unit))
						{
							_dataType = value;
							OnPropertyChanged("DataType");
						}
					}
					else
					{
						_dataType = value;
						OnPropertyChanged("DataType");
					}
				}
			}
		}
	}

}
