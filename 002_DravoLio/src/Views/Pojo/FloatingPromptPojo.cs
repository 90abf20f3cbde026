/*
 * Keeps two sets of prompt messages, errors and warnings, each keyed by a caller-supplied string,
 * and tells bound views through INotifyPropertyChanged when a set changes. Each set pairs a
 * dictionary for lookup with a key list that records order, and the most recently added or changed
 * key always sits last. UpdatePrompt adds or replaces an entry, RemovePrompt drops a key from both
 * sets, and CleanPrompt empties both. The Errors and Warnings getters build a new dictionary in
 * key-list order on every read. The PromptType member names match the property names, so
 * type.ToString() also serves as the notification name.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DravoLio.Views.Pojo
{
    public class FloatingPromptPojo : INotifyPropertyChanged
    {
        public enum PromptType 
        {
            Errors,
            Warnings
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Each key list must hold exactly the keys of its dictionary. The getters index the
        /// dictionary by every listed key, so a key that is listed but not stored would throw
        /// KeyNotFoundException.
        /// </summary>
        private List<string> _errorsKeys = new List<string>();

        private List<string> _warningskeys = new List<string>();

        private Dictionary<string, string> _errors = new Dictionary<string, string>();
        public Dictionary<string, string> Errors
        {
            get
            {
                // Each read returns a new dictionary filled in key-list order, so changing the
                // returned dictionary does not touch the stored prompts.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                foreach(var key in _errorsKeys)
                {
                    dic.Add(key, _errors[key]);
                }
                return dic;
            }
            // Assigning does nothing; only UpdatePrompt, RemovePrompt and CleanPrompt change the
            // stored prompts.
            set { }
        }

        private Dictionary<string, string> _warnings = new Dictionary<string, string>();
        public Dictionary<string, string> Warnings
        {
            get
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                foreach (var key in _warningskeys)
                {
                    dic.Add(key, _warnings[key]);
                }
                return dic;
            }
            set { }
        }

        public string Key
        {
            get
            {
                // Returns this instance's GetHashCode as decimal text. The class does not override
                // GetHashCode, so the default object hash is used.
                return this.GetHashCode().ToString();
            }
        }

        public void UpdatePrompt(string hashCode,string prompt,PromptType type)
        {
            // A null or empty key or message is ignored without a notification.
            if(string.IsNullOrEmpty(hashCode) || string.IsNullOrEmpty(prompt))
            {
                return;
            }

            Dictionary<string, string> targetPrompt;
            List<string> targetKeys;
            if (type == PromptType.Errors)
            {
                targetPrompt = _errors;
                targetKeys = _errorsKeys;
            }
            else
            {
                targetPrompt = _warnings;
                targetKeys = _warningskeys;
            }

            // There are three cases. An existing key with different text has its text replaced, is
            // moved to the end of the key list, and triggers a notification. A new key is appended
            // and triggers a notification. An existing key with the same text changes nothing and
            // raises no event. For example, with keys [a, b], updating a with new text gives [b,
            // a].
            if (targetPrompt.ContainsKey(hashCode) && targetPrompt[hashCode] != prompt)
            {
                targetPrompt[hashCode] = prompt;
                targetKeys.Remove(hashCode);
                targetKeys.Add(hashCode);
                OnPropertyChanged(type.ToString());
            }
            else if(!targetPrompt.ContainsKey(hashCode))
            {
                targetPrompt.Add(hashCode, prompt);
                targetKeys.Add(hashCode);
                OnPropertyChanged(type.ToString());
            }
        }

        /// <summary>
        /// A key can be present in both sets. It is removed from each set that holds it, with one
        /// notification per affected set. An absent key changes nothing.
        /// </summary>
        public void RemovePrompt(string hashCode)
        {
            if(_warnings.ContainsKey(hashCode))
            {
                _warnings.Remove(hashCode);
                _warningskeys.Remove(hashCode);
                OnPropertyChanged("Warnings");
            }
            if (_errors.ContainsKey(hashCode))
            {
                _errors.Remove(hashCode);
                _errorsKeys.Remove(hashCode);
                OnPropertyChanged("Errors");
            }
        }

        /// <summary>
        /// A notification is raised only for a set that actually had entries, so cleaning an
        /// already empty set stays silent.
        /// </summary>
        public void CleanPrompt()
        {
            if(_warnings != null && _warnings.Count > 0)
            {
                _warnings.Clear();
                _warningskeys.Clear();
                OnPropertyChanged("Warnings");
            }
            if (_errors != null && _errors.Count > 0)
            {
                _errors.Clear();
                _errorsKeys.Clear();
                OnPropertyChanged("Errors");
            }
        }
    }
}
