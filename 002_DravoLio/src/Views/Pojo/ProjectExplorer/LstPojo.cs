/*
 * Node for an lst entry in the project explorer. It holds sixteen string values, including From,
 * ModelAbsPath, the file paths, and values named Ofv, Dofv, Aic and Bic. Each value sits in a
 * private field behind a public property. Every setter compares the new string with the stored one
 * and, only when they differ, stores it and raises PropertyChanged with the property's own name.
 * No value is parsed or checked; all are kept as text.
 */
namespace DravoLio.Views.Pojo.ProjectExplorer
{
    /// <summary>
    /// 工作区文件pojo
    /// </summary>
    public class LstPojo : ProjectPojo
    {
        /// <summary>
        /// Backing fields start as null, so every property reads null until it is first set.
        /// </summary>
        private string _from;
        private string _modelAbsPath;
        private string _absPath;
        private string _relPath;
        private string _noId;
        private string _method;
        private string _noObs;
        private string _ofv;
        private string _dofv;
        private string _aic;
        private string _bic;
        private string _success;
        private string _boundry;
        private string _covarianceStep;
        private string _significantDigits;
        private string _notes;

        public LstPojo()
        {
            // Only the node type is set; no context menu is created here.
            this._nodeType = ProjectNodeType.Lst;
        }

        public string From
        {
            set
            {
                // String != compares by value, so assigning an equal string, or null over null,
                // raises nothing.
                if (_from != value)
                {
                    _from = value;
                    // The literal must match the property name exactly, or bindings on From will
                    // not refresh; renaming the property means updating this string.
                    OnPropertyChanged("From");
                }
            }
            get
            {
                return _from;
            }
        }

        public string ModelAbsPath
        {
            set
            {
                if (_modelAbsPath != value)
                {
                    // The value is stored before the event fires, so handlers that read
                    // ModelAbsPath see the new value.
                    _modelAbsPath = value;
                    OnPropertyChanged("ModelAbsPath");
                }
            }
            get
            {
                return _modelAbsPath;
            }
        }

        /// <summary>
        /// AbsPath and RelPath are stored separately, and nothing here keeps them consistent with
        /// each other.
        /// </summary>
        public string AbsPath
        {
            set
            {
                if (_absPath != value)
                {
                    _absPath = value;
                    OnPropertyChanged("AbsPath");
                }
            }
            get
            {
                return _absPath;
            }
        }

        public string RelPath
        {
            set
            {
                if (_relPath != value)
                {
                    _relPath = value;
                    OnPropertyChanged("RelPath");
                }
            }
            get
            {
                return _relPath;
            }
        }

        /// <summary>
        /// 编号
        /// </summary>
        public string NoId
        {
            set
            {
                if (_noId != value)
                {
                    _noId = value;
                    OnPropertyChanged("NoId");
                }
            }
            get
            {
                return _noId;
            }
        }

        public string Method
        {
            set
            {
                if (_method != value)
                {
                    _method = value;
                    OnPropertyChanged("Method");
                }
            }
            get
            {
                return _method;
            }
        }

        /// <summary>
        /// Held as a string; any text, including empty, is accepted without conversion.
        /// </summary>
        public string NoObs
        {
            set
            {
                if (_noObs != value)
                {
                    _noObs = value;
                    OnPropertyChanged("NoObs");
                }
            }
            get
            {
                return _noObs;
            }
        }

        /// <summary>
        /// Ofv, Dofv, Aic and Bic are independent, and changing one raises a notification only for
        /// itself.
        /// </summary>
        public string Ofv
        {
            set
            {
                if (_ofv != value)
                {
                    _ofv = value;
                    OnPropertyChanged("Ofv");
                }
            }
            get
            {
                return _ofv;
            }
        }

        public string Dofv
        {
            set
            {
                if (_dofv != value)
                {
                    _dofv = value;
                    OnPropertyChanged("Dofv");
                }
            }
            get
            {
                return _dofv;
            }
        }

        public string Aic
        {
            set
            {
                if (_aic != value)
                {
                    _aic = value;
                    OnPropertyChanged("Aic");
                }
            }
            get
            {
                return _aic;
            }
        }

        public string Bic
        {
            set
            {
                if (_bic != value)
                {
                    _bic = value;
                    OnPropertyChanged("Bic");
                }
            }
            get
            {
                return _bic;
            }
        }

        public string Success
        {
            set
            {
                if (_success != value)
                {
                    _success = value;
                    OnPropertyChanged("Success");
                }
            }
            get
            {
                return _success;
            }
        }

        /// <summary>
        /// The field and the property keep the Boundry spelling, and the notification literal must
        /// match it.
        /// </summary>
        public string Boundry
        {
            set
            {
                if (_boundry != value)
                {
                    _boundry = value;
                    OnPropertyChanged("Boundry");
                }
            }
            get
            {
                return _boundry;
            }
        }

        public string CovarianceStep
        {
            set
            {
                if (_covarianceStep != value)
                {
                    _covarianceStep = value;
                    OnPropertyChanged("CovarianceStep");
                }
            }
            get
            {
                return _covarianceStep;
            }
        }

        /// <summary>
        /// This is a string too and is not checked to be a number.
        /// </summary>
        public string SignificantDigits
        {
            set
            {
                if (_significantDigits != value)
                {
                    _significantDigits = value;
                    OnPropertyChanged("SignificantDigits");
                }
            }
            get
            {
                return _significantDigits;
            }
        }

        /// <summary>
        /// As with the others, setting Notes to the value it already has is a no-op and raises no
        /// event.
        /// </summary>
        public string Notes
        {
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    OnPropertyChanged("Notes");
                }
            }
            get
            {
                return _notes;
            }
        }
    }
}
