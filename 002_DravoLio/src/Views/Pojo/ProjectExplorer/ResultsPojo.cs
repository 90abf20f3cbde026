/*
 * Container node for a workflow's results. It carries a Verification string that starts empty
 * rather than null and raises PropertyChanged only when a different value is assigned.
 */
namespace DravoLio.Views.Pojo.ProjectExplorer
{
    public class ResultsPojo : ProjectPojo
    {
        private string _verification = "";

        public ResultsPojo()
        {
            this._nodeType = ProjectNodeType.Results;
        }

        public string Verification
        {
            set
            {
                if (_verification != value)
                {
                    _verification = value;
                    OnPropertyChanged("Verification");
                }
            }
            get
            {
                return _verification;
            }
        }
    }
}
