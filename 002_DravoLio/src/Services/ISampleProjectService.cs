using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Web;
using System.Windows.Interactivity;
using GalaSoft.MvvmLight;
using Kveer.XmlRPC;
using Kveer.XmlRPC.Server;
using DravoLio.Common.Resource;
using DravoLio.Managers;
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using DravoLio.Views.Pojo.Tree;
using DravoLio.Views.Pojo.WorkflowTree;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace DravoLio.Services
{
    /// <summary>
    /// Supplies the sample projects offered to the user as selectable options.
    /// </summary>
    public interface ISampleProjectService
    {
        /// <summary>
        /// Returns a new observable collection so a bound list control can show the samples.
        /// </summary>
        ObservableCollection<Option> InitSampleList();


    }
}
