/*
 * Builds the navigation entries and tool lists for the NONMEM module panel once, in the
 * constructor. The contents depend on Modules.OutputRunrecordMode, the WfnEnabled setting and the
 * current theme. Mode 0 gives only a PsN entry holding RUNRECORD. Otherwise it gives an optional
 * WFN entry with one bootstrap tool and a PsN entry with fourteen tools. Each tool's icon path is
 * built from the theme name read at construction, so a later theme change does not update these
 * paths.
 */
using DravoLio.Managers;
using DravoLio.Views.Pojo;
using Microsoft.Win32;
using NGettext.Wpf;
using System.Collections.ObjectModel;

namespace DravoLio.ViewModels {
    public class NonmemModuleViewModel : ModulesViewModel {
        /// <summary>
        /// Navigation entries, in display order: WFN (when enabled) first, then PsN.
        /// </summary>
        private ObservableCollection<ModuleItemPojo> _moduleItems;
        private ObservableCollection<NonmemModuleItemPojo> _wfnItems;
        private ObservableCollection<NonmemModuleItemPojo> _psnItems;

        /// <summary>
        /// _wfnItems is not created here, so WfnItems stays null in mode 0 and whenever WfnEnabled
        /// is false.
        /// </summary>
        public NonmemModuleViewModel() {
            _moduleItems = new ObservableCollection<ModuleItemPojo>();
            _psnItems = new ObservableCollection<NonmemModuleItemPojo>();

            // Mode 0 returns early, so the WFN check and the full PsN list are skipped entirely.
            if (Modules.OutputRunrecordMode == 0)
            {
                _moduleItems.Add(CreateNavigationItem("PsN", "P"));
                _psnItems.Add(CreateItem("RUNRECORD", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/PsN.png", "PsNRunrecord"));
                return;
            }

            if (EnvironmentManager.DravolioEnvironment.WfnEnabled) { 
                _moduleItems.Add(CreateNavigationItem("WFN", "W"));
                _wfnItems = new ObservableCollection<NonmemModuleItemPojo>();
                _wfnItems.Add(CreateItem("NMBS", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/Bootstrap.png", "WFNBootstrap"));
            }
            _moduleItems.Add(CreateNavigationItem("PsN", "P"));

            // Icon paths follow "/Views/Images/Icons/" + theme + "/file.png"; with a theme named T
            // this gives "/Views/Images/Icons/T/VPC.png". Most tools share the VPC icon; BOOTSTRAP
            // uses Bootstrap.png and RUNRECORD uses PsN.png.
            _psnItems.Add(CreateItem("VPC", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNVpc"));
            _psnItems.Add(CreateItem("NPC", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNNpc"));
            _psnItems.Add(CreateItem("BOOTSTRAP", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/Bootstrap.png", "PsNBootstrap"));
            _psnItems.Add(CreateItem("SCM", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNScm"));
            _psnItems.Add(CreateItem("SSE", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNSse"));
            _psnItems.Add(CreateItem("LINEARIZE", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNLinearize"));
            _psnItems.Add(CreateItem("SIR", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNSir"));
            _psnItems.Add(CreateItem("FREM", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNFrem"));
            _psnItems.Add(CreateItem("CROSSVAL", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNCrossval"));
            _psnItems.Add(CreateItem("MIMP", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNMimp"));
            _psnItems.Add(CreateItem("RESMOD", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNResmod"));
            _psnItems.Add(CreateItem("CDD", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNCdd"));
            _psnItems.Add(CreateItem("QA", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/VPC.png", "PsNQa"));
            _psnItems.Add(CreateItem("RUNRECORD", "/Views/Images/Icons/" + EnvironmentManager.DravolioEnvironment.CurrrentTheme + "/PsN.png", "PsNRunrecord"));
        }

        /// <summary>
        /// Its setter stores a new collection without raising PropertyChanged, unlike WfnItems and
        /// PsnItems.
        /// </summary>
        public ObservableCollection<ModuleItemPojo> ModuleItems {
            get { return _moduleItems; }
            set {
                if (_moduleItems != value) {
                    _moduleItems = value;
                }
            }
        }

        public ObservableCollection<NonmemModuleItemPojo> WfnItems {
            get { return _wfnItems; }
            set {
                if (_wfnItems != value) {
                    _wfnItems = value;
                    OnPropertyChanged("WfnItems");
                }
            }
        }

        public ObservableCollection<NonmemModuleItemPojo> PsnItems {
            get { return _psnItems; }
            set {
                if (_psnItems != value) {
                    _psnItems = value;
                    OnPropertyChanged("PsnItems");
                }
            }
        }

        /// <summary>
        /// Title is the label shown to the user, and CustomTitle is the key stored with the item,
        /// such as "PsNVpc".
        /// </summary>
        private static NonmemModuleItemPojo CreateItem(string title, string iconString, string customTitle) {
            return new NonmemModuleItemPojo { Title = title, IconPath = iconString, CustomTitle = customTitle };
        }

        /// <summary>
        /// IconString here is a one-letter label ("P" or "W") stored in IconPath, not a file path.
        /// </summary>
        private ModuleItemPojo CreateNavigationItem(string title, string iconString) {
            return new ModuleItemPojo { Title = title, IconPath = iconString };
        }
    }
}
