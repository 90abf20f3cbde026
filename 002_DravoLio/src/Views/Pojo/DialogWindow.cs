/*
 * Holds the settings that describe a dialog window: header text, a content object, height and
 * width, whether to hide the minimize and maximize buttons, and the resize mode. Unless a caller
 * sets them, the size is 800 wide by 600 high, both caption buttons are hidden, and resizing is
 * allowed. The class does not implement INotifyPropertyChanged, and its setters store a changed
 * value without raising any event.
 */
using System;
using System.Windows;

namespace DravoLio.Views.Pojo
{
    public class DialogWindow
    {
        /// <summary>
        /// These defaults apply to every new instance until a caller assigns a different value.
        /// </summary>
        private double _windowHeight = 600;
        private double _windowWidth = 800;
        /// <summary>
        /// true means the button is hidden, so by default both the minimize and the maximize
        /// buttons are hidden.
        /// </summary>
        private Boolean _hideMinimizeButton = true;
        private Boolean _hideMaximizeButton = true;
        /// <summary>
        /// Despite its name, this holds a full ResizeMode value rather than a flag; the default is
        /// ResizeMode.CanResize.
        /// </summary>
        private ResizeMode _canResize = ResizeMode.CanResize;
        private String _windowHeader;
        private Object _windowContent;

        public string WindowHeader
        {
            get
            {
                // Reading turns a null header into an empty string and stores it, so callers never
                // receive null. For example, a header that was never set reads as "".
                if (string.IsNullOrEmpty(_windowHeader))
                {
                    _windowHeader = "";
                }
                return _windowHeader;
            }
            set
            {
                // The inequality check only skips assigning a value that is already stored; the
                // setter has no other effect.
                if (_windowHeader != value)
                {
                    _windowHeader = value;
                }
            }
        }

        public object WindowContent
        {
            get
            {
                return _windowContent;
            }
            set
            {
                if (_windowContent != value)
                {
                    _windowContent = value;
                }
            }
        }

        public double WindowHeight
        {
            get
            {
                return _windowHeight;
            }
            set
            {
                if (_windowHeight != value)
                {
                    _windowHeight = value;
                }
            }
        }

        public double WindowWidth
        {
            get
            {
                return _windowWidth;
            }
            set
            {
                if (_windowWidth != value)
                {
                    _windowWidth = value;
                }
            }
        }

        public Boolean HideMinimizeButton
        {
            get
            {
                return _hideMinimizeButton;
            }
            set
            {
                if (_hideMinimizeButton != value)
                {
                    _hideMinimizeButton = value;
                }
            }
        }

        public Boolean HideMaximizeButton
        {
            get
            {
                return _hideMaximizeButton;
            }
            set
            {
                if (_hideMaximizeButton != value)
                {
                    _hideMaximizeButton = value;
                }
            }
        }

        public ResizeMode CanResize
        {
            get
            {
                return _canResize;
            }
            set
            {
                if (_canResize != value)
                {
                    _canResize = value;
                }
            }
        }
    }
}
