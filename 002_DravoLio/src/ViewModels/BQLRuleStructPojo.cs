/*
 * Wraps one JSON rule object and exposes its fields to data binding as string and bool properties,
 * reading and writing nested paths under "replacements" and "replacements.options". Getters catch
 * any failure from a missing path and return a default; setters write only on a change and then
 * raise PropertyChanged. The constructor fills absent keys with defaults, so the nested paths the
 * setters use exist afterwards. BqlRuleStructParent shares one JArray of rule objects and one pane
 * collection among its rules, and the add and delete commands edit both together; they do nothing
 * until SetBqlRuleStructParent has been called.
 */
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// Holds the rule JSON array and the panes shown for it; AddStructHandler uses a pane's index
    /// as the array index, so both are expected to list the same rules in the same order.
    /// </summary>
    public class BqlRuleStructParent
    {
        public JArray RuleArray { get; set; }
        public ObservableCollection<BqlRuleStructPojo> BqlRuleStructurePanes { get; set; }
    }
    public class BqlRuleStructPojo : INotifyPropertyChanged
    {
        private BqlRuleStructParent _parent;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name, doing nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #region Normol Property
        /// <summary>
        /// A missing "code" key makes the indexer yield null, ToString then throws, and the catch
        /// returns "BQL".
        /// </summary>
        public string Code
        {
            get
            {
                try
                {
                    return RuleStruct["code"].ToString();
                }
                catch
                {

                }
                return "BQL";
            }
            set
            {
                // Writes when the key is absent or its text differs, so assigning the same value
                // raises no notification.
                if (RuleStruct["code"] == null || RuleStruct["code"].ToString() != value)
                {
                    RuleStruct["code"] = value;
                    this.OnPropertyChanged("Code");
                }
            }
        }
        /// <summary>
        /// Value&lt;bool&gt; throws when "use_lloq" is absent or not convertible to bool, and the
        /// getter then reports false.
        /// </summary>
        public bool UseLloq
        {
            get
            {
                try
                {
                    return RuleStruct["use_lloq"].Value<bool>();
                }
                catch
                {

                }
                return false;
            }
            set
            {
                if (RuleStruct["use_lloq"] == null || RuleStruct["use_lloq"].Value<bool>() != value)
                {
                    RuleStruct["use_lloq"] = value;
                    this.OnPropertyChanged("UseLloq");
                }
            }
        }
        /// <summary>
        /// Falls back to the first entry of the shared approach list, "conditional" while that list
        /// is unchanged.
        /// </summary>
        public string Approch
        {
            get
            {
                try
                {
                    return RuleStruct["replacements"]["approch"].ToString();
                }
                catch
                {

                }
                return _approchPanes[0];
            }
            set
            {
                // Unlike the getter, the setter has no catch: it needs "replacements" to exist,
                // which InitRuleStruct ensures.
                if (RuleStruct["replacements"]["approch"] == null || RuleStruct["replacements"]["approch"].ToString() != value)
                {
                    RuleStruct["replacements"]["approch"] = value;
                    this.OnPropertyChanged("Approch");
                }
            }
        }
        /// <summary>
        /// This and the following option properties read "replacements.options.&lt;key&gt;" and
        /// return an empty string when any level of the path is missing.
        /// </summary>
        public string ReplaceAll
        {
            get
            {
                try
                {
                    return RuleStruct["replacements"]["options"]["replace_all"].ToString();
                }
                catch
                {

                }
                return "";
            }
            set
            {
                // Needs "replacements.options" to be present, as created by InitRuleStruct; every
                // option setter shares this precondition.
                if (RuleStruct["replacements"]["options"]["replace_all"] == null || RuleStruct["replacements"]["options"]["replace_all"].ToString() != value)
                {
                    RuleStruct["replacements"]["options"]["replace_all"] = value;
                    this.OnPropertyChanged("ReplaceAll");
                }
            }
        }
        /// <summary>
        /// Each option property name must equal its JSON key as converted by InitReplacementOptions
        /// (split on underscores, first character of each part upper-cased), because that method
        /// raises change notifications under the derived name.
        /// </summary>
        public string BeforeTmax
        {
            get
            {
                try
                {
                    return RuleStruct["replacements"]["options"]["before_tmax"].ToString();
                }
                catch
                {

                }
                return "";
            }
            set
            {
                if (RuleStruct["replacements"]["options"]["before_tmax"] == null || RuleStruct["replacements"]["options"]["before_tmax"].ToString() != value)
                {
                    RuleStruct["replacements"]["options"]["before_tmax"] = value;
                    this.OnPropertyChanged("BeforeTmax");
                }
            }
        }
        public string AfterTmax
        {
            get
            {
                try
                {
                    return RuleStruct["replacements"]["options"]["after_tmax"].ToString();
                }
                catch
                {

                }
                return "";
            }
            set
            {
                if (RuleStruct["replacements"]["options"]["after_tmax"] == null || RuleStruct["replacements"]["options"]["after_tmax"].ToString() != value)
                {
                    RuleStruct["replacements"]["options"]["after_tmax"] = value;
                    this.OnPropertyChanged("AfterTmax");
                }
            }
        }


        public string FirstConsecutiveAfterTmax
        {
            get
            {
                try
                {
                    return RuleStruct["replacements"]["options"]["first_consecutive_after_tmax"].ToString();
                }
                catch
                {

                }
                return "";
            }
            set
            {
                if (RuleStruct["replacements"]["options"]["first_consecutive_after_tmax"] == null || RuleStruct["replacements"]["options"]["first_consecutive_after_tmax"].ToString() != value)
                {
                    RuleStruct["replacements"]["options"]["first_consecutive_after_tmax"] = value;
                    this.OnPropertyChanged("FirstConsecutiveAfterTmax");
                }
            }

        }

        public string AfterFirstConsecutiveAfterTmax
        {
            get
            {
                try
                {
                    return RuleStruct["replacements"]["options"]["after_first_consecutive_after_tmax"].ToString();
                }
                catch
                {

                }
                return "";
            }
            set
            {
                if (RuleStruct["replacements"]["options"]["after_first_consecutive_after_tmax"] == null || RuleStruct["replacements"]["options"]["after_first_consecutive_after_tmax"].ToString() != value)
                {
                    RuleStruct["replacements"]["options"]["after_first_consecutive_after_tmax"] = value;
                    this.OnPropertyChanged("AfterFirstConsecutiveAfterTmax");
                }
            }

        }

        public string AllEntriesAfter2ConsecutiveAfterTmax
        {
            get
            {
                try
                {
                    return RuleStruct["replacements"]["options"]["all_entries_after_2_consecutive_after_tmax"].ToString();
                }
                catch
                {

                }
                return "";
            }
            set
            {
                if (RuleStruct["replacements"]["options"]["all_entries_after_2_consecutive_after_tmax"] == null || RuleStruct["replacements"]["options"]["all_entries_after_2_consecutive_after_tmax"].ToString() != value)
                {
                    RuleStruct["replacements"]["options"]["all_entries_after_2_consecutive_after_tmax"] = value;
                    this.OnPropertyChanged("AllEntriesAfter2ConsecutiveAfterTmax");
                }
            }

        }

        public string CensorColumnNames
        {
            get
            {
                try
                {
                    return RuleStruct["replacements"]["options"]["censor_column_names"].ToString();
                }
                catch
                {

                }
                return "";
            }
            set
            {
                if (RuleStruct["replacements"]["options"]["censor_column_names"] == null || RuleStruct["replacements"]["options"]["censor_column_names"].ToString() != value)
                {
                    RuleStruct["replacements"]["options"]["censor_column_names"] = value;
                    this.OnPropertyChanged("CensorColumnNames");
                }
            }
        }

        /// <summary>
        /// Holds the same JObject passed to the constructor, so setters edit that instance in
        /// place; for rules made by AddStructHandler it is the very object inserted into the
        /// parent's RuleArray.
        /// </summary>
        public JObject RuleStruct
        {
            get;
            private set;
        }
        #endregion

        #region Pane Property
        /// <summary>
        /// Static, so one list serves every instance; the Approch fallback, the InitRuleStruct
        /// default and the InitReplacementOptions check all read it, and the setter below replaces
        /// it for all instances while notifying only this one.
        /// </summary>
        private static ObservableCollection<string> _approchPanes = new ObservableCollection<string>() { "conditional", "all", "censor" };
        public ObservableCollection<string> ApprochPanes
        {
            get
            {
                return _approchPanes;
            }
            set
            {
                if (_approchPanes != value)
                {
                    _approchPanes = value;
                    this.OnPropertyChanged("ApprochPanes");
                }
            }
        }

        #endregion

        #region Default Key Value
        /// <summary>
        /// Option defaults for the three approaches; InitReplacementOptions writes the keys of all
        /// three into options whatever known approach is chosen, skipping keys that already exist.
        /// </summary>
        private static Dictionary<string, string> _allDefaultKeyValue = new Dictionary<string, string>
        {
            { "replace_all","MISSING"}
        };
        private static Dictionary<string, string> _conditionalDefaultKeyValue = new Dictionary<string, string>
        {
            { "before_tmax","0"},
            { "after_tmax","MISSING"},
            { "first_consecutive_after_tmax","MISSING"},
            { "after_first_consecutive_after_tmax","MISSING"},
            { "all_entries_after_2_consecutive_after_tmax","MISSING"},
        };
        private Dictionary<string, string> _censorDefaultKeyValue = new Dictionary<string, string>
        {
            { "censor_column_names",""}
        };
        #endregion

        #region Event Handler
        /// <summary>
        /// Bound commands created in the constructor and backed by the handlers below.
        /// </summary>
        public RelayCommand AddStructCommand { get; set; }
        public RelayCommand DeleteStructCommand { get; set; }
        private void AddStructHandler()
        {
            if (_parent == null)
            {
                return;
            }
            // The new rule goes right after this one, in the panes and in the JSON array alike.
            int index = _parent.BqlRuleStructurePanes.IndexOf(this);
            JObject jObject = new JObject();
            // The new pojo's constructor fills the empty object with defaults before it enters the
            // array.
            BqlRuleStructPojo pojo = new BqlRuleStructPojo(jObject);
            pojo.SetBqlRuleStructParent(_parent);
            _parent.RuleArray.Insert(index + 1, jObject);
            _parent.BqlRuleStructurePanes.Insert(index + 1, pojo);
        }
        private void DeleteStructHandler()
        {
            // Returns without change when no parent is set or only one rule remains, so the array
            // keeps at least one rule.
            if (_parent == null || _parent.RuleArray.Count == 1)
            {
                return;
            }
            // Blanks "code" and raises a Code change before the rule is detached from the array
            // and the panes.
            Code = string.Empty;
            _parent.RuleArray.Remove(RuleStruct);
            _parent.BqlRuleStructurePanes.Remove(this);
        }
        #endregion

        /// <summary>
        /// Keeps the given object as RuleStruct and fills its missing keys at once; a null object
        /// makes InitRuleStruct throw. The commands stay inert until a parent is set.
        /// </summary>
        public BqlRuleStructPojo(JObject jObject)
        {
            RuleStruct = jObject;

            AddStructCommand = new RelayCommand(AddStructHandler);
            DeleteStructCommand = new RelayCommand(DeleteStructHandler);
            InitRuleStruct();
        }

        /// <summary>
        /// Adds only keys that are absent, leaving existing values untouched, and raises a change
        /// for each property so bindings reread them. The order matters: "replacements" must exist
        /// before "approch" and "options" are written beneath it, and the cast requires it to be a
        /// JSON object.
        /// </summary>
        public void InitRuleStruct()
        {
            if (!RuleStruct.ContainsKey("code"))
            {
                //默认BQL
                RuleStruct["code"] = "BQL";
            }
            this.OnPropertyChanged("Code");

            if (!RuleStruct.ContainsKey("use_lloq"))
            {
                //默认设置为不设置大于0值才可转换
                RuleStruct["use_lloq"] = false;
            }
            this.OnPropertyChanged("UseLloq");

            if (!RuleStruct.ContainsKey("replacements"))
            {
                RuleStruct["replacements"] = new JObject();
            }
            if (!((JObject)RuleStruct["replacements"]).ContainsKey("approch"))
            {
                RuleStruct["replacements"]["approch"] = _approchPanes[0];
            }
            this.OnPropertyChanged("Approch");
            if (!((JObject)RuleStruct["replacements"]).ContainsKey("options"))
            {
                RuleStruct["replacements"]["options"] = new JObject();
            }
            // Option defaults are filled only when the stored approach is one of the known ones.
            InitReplacementOptions(RuleStruct["replacements"]["approch"].ToString());
        }

        /// <summary>
        /// For a known approach, adds every missing default option key and raises a change under a
        /// property name derived from the key; an unknown approach returns early, leaving options
        /// as they are.
        /// </summary>
        private void InitReplacementOptions(string approch)
        {
            if (!_approchPanes.Contains(approch))
            {
                return;
            }

            List<Dictionary<string, string>> keyValues = new List<Dictionary<string, string>>();
            keyValues.Add(_allDefaultKeyValue);
            keyValues.Add(_conditionalDefaultKeyValue);
            keyValues.Add(_censorDefaultKeyValue);
            foreach (Dictionary<string, string> kv in keyValues)
            {
                foreach (KeyValuePair<string, string> item in kv)
                {
                    // Existing option values are kept; only absent keys get a default.
                    if (!((JObject)RuleStruct["replacements"]["options"]).ContainsKey(item.Key))
                    {
                        RuleStruct["replacements"]["options"][item.Key] = item.Value;
                    }
                    string propName = string.Empty;
                    // "before_tmax" becomes "BeforeTmax", and
                    // "all_entries_after_2_consecutive_after_tmax" becomes
                    // "AllEntriesAfter2ConsecutiveAfterTmax" since "2" is unchanged by ToUpper. An
                    // empty part, as from two adjacent underscores, would make Substring throw.
                    foreach (string s in item.Key.Split('_'))
                    {
                        propName += s.Substring(0, 1).ToUpper() + s.Substring(1);
                    }
                    OnPropertyChanged(propName);
                }
            }
        }

        /// <summary>
        /// Links this rule to its parent collections, which the add and delete commands need.
        /// </summary>
        public void SetBqlRuleStructParent(BqlRuleStructParent parent)
        {
            this._parent = parent;
        }
    }
}
