/*
 * Edits one variance structure stored as a JObject with "formula", "subject", "hasIntercept", an
 * optional "group" and a "structure" object holding "type" and "args" (x, y). Each property reads
 * and writes that JSON directly and raises PropertyChanged, and getters fall back to defaults when
 * an entry cannot be read. The available types, and which of x and y each takes, come from a stats
 * service over XML-RPC and are cached in a static table. A regex ties Formula and HasIntercept
 * together. The add and delete commands keep the parent's JSON array and view collection in step.
 */
using GalaSoft.MvvmLight.Command;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using static DravoLio.Utilities.Handlers.XmlRpcHandler;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace DravoLio.ViewModels
{
    /*
     * AddStructCommand 增加结构命令
     * DeleteStructCommand 删除结构命令
     * HasIntercept 包含截距标记如果formula包含1时为true，否则为false
     * HeaderParameters RandomEffect 或 GroupFactor 的可用表头
     * FormulaHeaderParameters 加载到公式的 RandomEffect 参数
     * StructTypePanes 结构类型加载的支持类型ComplexSymmetry, CompoundSymmetry, DiagonalConstant, DiagonalIdentity, DiagonalValues, FirstOrderAutoregressive, FirstOrderAutoregressiveMoving, ToeplitzConstant, UnstructuredCorrelation, UnstructuredCovariance, DiagonalIdentity, UnstructuredCorrelation, UnstructuredCovariance, Power, Exponential, Gaussian, LinearRatio, Rational, Spherical dimention为 x、y、或x,y、或空
     * StructType jobject相关的结构类型
     * X y dimention为 x、y、或x,y、或空
     * Formula jobject相关的公式
     * Subject jobject相关的绑定测量值
     * Group jobject相关具有 GroupFactor类型的分组
     * 
     */
    public class VarianceStructurePojo : INotifyPropertyChanged
    {
        public delegate bool ValidateBeforeChangeValue(RadioInfo info = null);

        /// <summary>
        /// Maps each structure type to the argument names it accepts, such as "x" or "y"; shared by
        /// all instances.
        /// </summary>
        private static Dictionary<String, String[]> _supportedStructures;
        /// <summary>
        /// An intercept is either a "+ 1" term anywhere or a formula that is only "1": "age + 1"
        /// and " 1 " match, "age" does not.
        /// </summary>
        private static Regex regex = new Regex(@"(\+\s*1)|^\s*1\s*$");
        private RandomVarianceStructureParent _parent;
        private string[] _headerParameters;
        private ObservableCollection<string> _formulaHeaderParameters;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public RelayCommand AddStructCommand { get; set; }
        public RelayCommand DeleteStructCommand { get; set; }
        
        public JObject VarianceStruct { get; private set; }
        public VarianceStructureMode Mode { get; private set; }
        public bool HasIntercept
        {
            get
            {
                try
                {
                    return VarianceStruct["hasIntercept"].Value<bool>();
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            set
            {
                // The JSON flag is written before the formula is touched. When the Formula setter
                // calls back into HasIntercept with the same value, this check then fails and the
                // recursion stops.
                if (!VarianceStruct.ContainsKey("hasIntercept") || VarianceStruct["hasIntercept"].Value<bool>() != value)
                {
                    VarianceStruct["hasIntercept"] = value;
                    OnPropertyChanged("HasIntercept");

                    // The formula is adjusted only when it disagrees with the flag. Turning the
                    // flag on turns "" into "1" and "age" into "age + 1". Turning it off removes
                    // the matched text, so "age + 1" becomes "age".
                    if (value != regex.IsMatch(Formula))
                    {
                        if (value)
                        {
                            if (string.IsNullOrEmpty(Formula))
                            {
                                this.Formula = "1";
                            }
                            else
                            {
                                this.Formula = Formula.Trim() + " + 1";
                            }
                        }
                        else
                        {
                            this.Formula = Formula.Replace(regex.Match(Formula).Value, string.Empty).Trim();
                        }
                    }
                }
            }
        }
        public ObservableCollection<string> HeaderParameters { get; private set; }
        public ObservableCollection<string> FormulaHeaderParameters
        {
            get
            {
                return _formulaHeaderParameters;
            }
            set
            {
                if (this._formulaHeaderParameters != value)
                {
                    this._formulaHeaderParameters = value;
                    OnPropertyChanged("FormulaHeaderParameters");
                }
            }
        }
        /// <summary>
        /// Built fresh from the service's table on each read, in the dictionary's enumeration
        /// order; index 0 serves as the default type, so at least one supported type is needed.
        /// </summary>
        public ObservableCollection<string> StructTypePanes
        {
            get
            {
                return new ObservableCollection<string>(_supportedStructures.Keys);
            }
        }
        public string StructType
        {
            get
            {
                try
                {
                    return ((JObject)VarianceStruct["structure"])["type"].ToString();
                }
                catch (Exception ex)
                {
                    // A missing structure or type reads as the first supported type, without
                    // writing it to the JSON.
                    return StructTypePanes[0];
                }
            }
            set
            {
                // Expects the "structure" object and its "type" entry to exist, as the constructor
                // ensures.
                if (((JObject)VarianceStruct["structure"])["type"].ToString() != value)
                {
                    ((JObject)VarianceStruct["structure"])["type"] = value;
                    OnPropertyChanged("StructType");
                    // Runs after the new type is stored, because the X and Y setters it may call
                    // check StructType to see whether the argument is allowed.
                    CheckArgs(value);
                }
            }
        }

        /// <summary>
        /// Aligns "args" with a type. An empty type drops x and y. A known type adds each argument
        /// it takes, defaulting to 2, and drops the ones it does not take. An unknown type leaves
        /// args untouched. For example, switching to a type whose args are {"x"} with empty args
        /// yields {"x": 2}.
        /// </summary>
        private void CheckArgs(string type)
        {           
            if (String.IsNullOrEmpty(type))
            {
                if (((JObject)((JObject)VarianceStruct["structure"])["args"]).ContainsKey("x"))
                {
                    ((JObject)((JObject)VarianceStruct["structure"])["args"]).Remove("x");
                }
                if (((JObject)((JObject)VarianceStruct["structure"])["args"]).ContainsKey("y"))
                {
                    ((JObject)((JObject)VarianceStruct["structure"])["args"]).Remove("y");
                }              
            }
            else if(_supportedStructures.ContainsKey(type))
            {
                if (_supportedStructures[type].Contains("x"))
                {
                    if(!((JObject)((JObject)VarianceStruct["structure"])["args"]).ContainsKey("x"))
                    {
                        this.X = 2;
                    }
                }
                else
                {
                    if (((JObject)((JObject)VarianceStruct["structure"])["args"]).ContainsKey("x"))
                    {
                        ((JObject)((JObject)VarianceStruct["structure"])["args"]).Remove("x");
                    }
                }
                if (_supportedStructures[type].Contains("y"))
                {
                    if (!((JObject)((JObject)VarianceStruct["structure"])["args"]).ContainsKey("y"))
                    {
                        this.Y = 2;
                    }
                }
                else
                {
                    if (((JObject)((JObject)VarianceStruct["structure"])["args"]).ContainsKey("y"))
                    {
                        ((JObject)((JObject)VarianceStruct["structure"])["args"]).Remove("y");
                    }
                }
            }                    
        }
        public string Formula
        {
            get
            {
                try
                {
                    return VarianceStruct["formula"].ToString();
                }
                catch (Exception ex)
                {
                    return "";
                }
            }
            set
            {
                // Null and unchanged values are ignored; a change refreshes the formula
                // suggestions and then syncs HasIntercept, so setting "1" turns HasIntercept on.
                if (VarianceStruct["formula"].ToString() != value && value != null)
                {
                    VarianceStruct["formula"] = value;
                    OnPropertyChanged("Formula");
                    UpdateFormulaHeaderParamsByIntercept(value);
                    HasIntercept = regex.IsMatch(value);
                }
            }
        }
        public string Subject
        {
            get
            {
                try
                {
                    return VarianceStruct["subject"].ToString();
                }
                catch (System.Exception ex)
                {
                    return "";
                }
            }
            set
            {
                if (VarianceStruct["subject"].ToString() != value)
                {
                    VarianceStruct["subject"] = value;
                    OnPropertyChanged("Subject");
                }
            }
        }
        /// <summary>
        /// Only Repeat-mode structures keep a "group" entry; the getter reads "" when it is absent.
        /// </summary>
        public string Group
        {
            get
            {
                try
                {
                    return VarianceStruct["group"].ToString();
                }
                catch (System.Exception ex)
                {
                    return "";
                }
            }
            set
            {
                if (VarianceStruct["group"].ToString() != value)
                {
                    VarianceStruct["group"] = value;
                    OnPropertyChanged("Group");
                }
            }
        }
        public double X
        {
            get
            {
                try
                {
                    // A missing or unreadable value reads as 2, the same default CheckArgs writes.
                    return VarianceStruct["structure"]["args"]["x"].Value<double>();
                }
                catch (System.Exception ex)
                {
                    return 2;
                }
            }
            set
            {                             
                // Ignored unless the current type lists "x" among its arguments.
                if(_supportedStructures.ContainsKey(this.StructType) && _supportedStructures[this.StructType].Contains("x"))
                {
                    if (VarianceStruct["structure"]["args"]["x"] == null || VarianceStruct["structure"]["args"]["x"].Value<double>() != value)
                    {
                        // Stored as an integer, so 2.7 is saved as 2.
                        VarianceStruct["structure"]["args"]["x"] = (int)value;
                        OnPropertyChanged("X");
                    }
                }             
            }
        }
        public double Y
        {
            get
            {
                try
                {
                    return VarianceStruct["structure"]["args"]["y"].Value<double>();
                }
                catch (Exception ex)
                {
                    return 2;
                }
            }
            set
            {
                // Same rules as X: applied only for types that accept y, and stored truncated to
                // an integer.
                if (_supportedStructures.ContainsKey(this.StructType) && _supportedStructures[this.StructType].Contains("y"))
                {
                    if (VarianceStruct["structure"]["args"]["y"] == null || VarianceStruct["structure"]["args"]["y"].Value<double>() != value)
                    {
                        VarianceStruct["structure"]["args"]["y"] = (int)value;
                        OnPropertyChanged("Y");
                    }
                }
            }
        }

        public VarianceStructurePojo(JObject jObject, string[] parameters, VarianceStructureMode varianceStructureMode = VarianceStructureMode.Random)
        {
            // Null input leaves the object unconfigured: no JSON, header list or commands are set.
            if (jObject == null || parameters == null)
            {
                return;
            }

            // The type table is loaded first, because the type default and CheckArgs below depend
            // on it.
            GetSupportedStructures();

            this.VarianceStruct = jObject;
            this.Mode = varianceStructureMode;
            this._headerParameters = parameters;
            this.HeaderParameters = new ObservableCollection<string>(_headerParameters);

            AddStructCommand = new RelayCommand(AddStructHandler);
            DeleteStructCommand = new RelayCommand(DeleteStructHandler);

            // Missing entries are filled with defaults, because the setters compare against the
            // existing values.
            if (!this.VarianceStruct.ContainsKey("formula"))
            {
                this.VarianceStruct["formula"] = "";
            }
            OnPropertyChanged("Formula");

            if (!this.VarianceStruct.ContainsKey("subject"))
            {
                this.VarianceStruct["subject"] = "";
            }
            OnPropertyChanged("Subject");

            if (!this.VarianceStruct.ContainsKey("hasIntercept"))
            {
                this.VarianceStruct["hasIntercept"] = false;
            }
            OnPropertyChanged("HasIntercept");

            // Only Repeat mode keeps a group; Random mode removes any group already present.
            if (this.Mode == VarianceStructureMode.Repeat)
            {
                if (!this.VarianceStruct.ContainsKey("group"))
                {
                    this.VarianceStruct["group"] = "";
                }
                OnPropertyChanged("Group");
            }
            else if (this.Mode == VarianceStructureMode.Random)
            {
                if (this.VarianceStruct.ContainsKey("group"))
                {
                    this.VarianceStruct.Remove("group");
                }
            }

            if (!this.VarianceStruct.ContainsKey("structure"))
            {
                this.VarianceStruct["structure"] = new JObject();
            }
            // A missing type defaults to the first supported one, and args are then aligned with
            // it.
            if (!((JObject)this.VarianceStruct["structure"]).ContainsKey("type"))
            {
                ((JObject)this.VarianceStruct["structure"])["type"] = StructTypePanes[0];
            }
            OnPropertyChanged("StructType");
            if (!((JObject)this.VarianceStruct["structure"]).ContainsKey("args"))
            {
                ((JObject)this.VarianceStruct["structure"])["args"] = new JObject();
            }
            CheckArgs(((JObject)VarianceStruct["structure"])["type"].ToString());

            // Suggestions and the intercept flag are derived from the stored formula, so a formula
            // of "1" sets hasIntercept to true even if the JSON said false.
            UpdateFormulaHeaderParamsByIntercept(VarianceStruct["formula"].ToString());
            HasIntercept = regex.IsMatch(Formula);
        }

        /// <summary>
        /// With an intercept, the suggestions are "1" followed by each header with " + 1";
        /// otherwise they are the plain headers. For example, headers {"ID"} with formula "1" give
        /// {"1", "ID + 1"}.
        /// </summary>
        private void UpdateFormulaHeaderParamsByIntercept(String formula)
        {
            if (regex.IsMatch(formula))
            {
                FormulaHeaderParameters = new ObservableCollection<string>();
                FormulaHeaderParameters.Add("1");
                foreach (var item in _headerParameters)
                {
                    FormulaHeaderParameters.Add(item + " + 1");
                }
            }
            else
            {
                FormulaHeaderParameters = new ObservableCollection<string>(_headerParameters);
            }
            OnPropertyChanged("FormulaHeaderParameters");
        }

        private void GetSupportedStructures()
        {
            // Loaded once per process and kept in a static field; while the table is empty, the
            // service is asked again on the next call.
            if (_supportedStructures != null && _supportedStructures.Count > 0)
            {
                return;
            }

            _supportedStructures = new Dictionary<string, string[]>();

            // Queries the XML-RPC service on the local host at Common.EbtPort, under the path
            // "/stats".
            IModuleImporterXmlRpcProxy moduleImporterXmlRpcProxy = XmlRpcHandler.GetModuleImporterProxy();
            moduleImporterXmlRpcProxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/stats";
            var result = moduleImporterXmlRpcProxy.GetSupportedStructures();
            // Only a status of 0 fills the table.
            if (result != null && result.ContainsKey("status") && result.ContainsKey("status") && (int)result["status"] == 0)
            {
                // Each entry carries a "type" name and an "args" array of argument names; a
                // repeated type would make Dictionary.Add throw.
                foreach (var item in (object[])result["supported_structures"])
                {
                    Hashtable varFunc = (Hashtable)item;
                    string structure = (string)varFunc["type"];
                    object[] parameters = (object[])varFunc["args"];
                    if (parameters.Length > 0)
                    {
                        _supportedStructures.Add(structure, (string[])parameters);
                    }
                    else
                    {
                        _supportedStructures.Add(structure, new string[] { });
                    }
                }
            }
        }

        /// <summary>
        /// Without a parent, both commands do nothing.
        /// </summary>
        public void SetRandomVarianceStructureParent(RandomVarianceStructureParent parent)
        {
            this._parent = parent;
        }

        public RandomVarianceStructureParent GetRandomVarianceStructureParent()
        {
            return _parent;
        }

        private void AddStructHandler()
        {
            if (_parent == null)
            {
                return;
            }
            // The new structure goes right after this one, in the view and in the JSON array alike.
            int index = _parent.RandomVarianceStructurePanes.IndexOf(this);
            // The new pojo fills the empty JObject with defaults, using the same headers and mode,
            // before it is inserted. If this pojo is not in the collection, IndexOf gives -1 and
            // the new one goes first.
            JObject jObject = new JObject();
            VarianceStructurePojo pojo = new VarianceStructurePojo(jObject, this.HeaderParameters.ToArray(), this.Mode);
            pojo.SetRandomVarianceStructureParent(this._parent);
            this._parent.RandomArray.Insert(index + 1, jObject);
            this._parent.RandomVarianceStructurePanes.Insert(index + 1, pojo);
        }

        private void DeleteStructHandler()
        {
            // The last remaining structure is never deleted.
            if (_parent == null || _parent.RandomArray.Count == 1)
            {
                return;
            }
            // Clearing through the setters raises change notifications and turns hasIntercept off
            // before the entry is removed; group is cleared only where the key exists.
            this.Formula = string.Empty;
            this.Subject = string.Empty;
            if (this.VarianceStruct.ContainsKey("group"))
            {
                this.Group = string.Empty;
            }

            // The same JObject instance is removed from the array as this pojo from the view
            // collection.
            _parent.RandomArray.Remove(this.VarianceStruct);
            _parent.RandomVarianceStructurePanes.Remove(this);
        }
    }
}
