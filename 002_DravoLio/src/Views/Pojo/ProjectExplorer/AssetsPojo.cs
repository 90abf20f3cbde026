/*
 * Container node for an asset group. It holds four observable child collections for plots, lsts,
 * tables and webpages, and the constructor creates each one empty so callers can add to them at
 * once.
 */
namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class AssetsPojo : ProjectPojo
    {
        public AssetsPojo()
        {
            this._nodeType = ProjectNodeType.Assets;
            Plots = new System.Collections.ObjectModel.ObservableCollection<PlotPojo>();
            Lsts = new System.Collections.ObjectModel.ObservableCollection<LstPojo>();
            Tbls = new System.Collections.ObjectModel.ObservableCollection<TablePojo>();
            Webpages = new System.Collections.ObjectModel.ObservableCollection<WebpagePojo>();
        }

        /// <summary>
        /// Replacing a collection through its setter raises no PropertyChanged; only adds and
        /// removes on the existing collection notify.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PlotPojo> Plots { set; get; }

        public System.Collections.ObjectModel.ObservableCollection<LstPojo> Lsts { set; get; }

        public System.Collections.ObjectModel.ObservableCollection<TablePojo> Tbls { set; get; }

        public System.Collections.ObjectModel.ObservableCollection<WebpagePojo> Webpages { set; get; }
    }
}
