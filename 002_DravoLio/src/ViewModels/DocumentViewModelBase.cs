/*
 * Base view model for an editor document tab. It holds the tab's header text, document type,
 * display path, floating prompt object and a pane state that combines pinned/unpinned with
 * saved/unsaved. Setters raise property-change notifications for bindings, and Header and
 * DocumentState each also notify the other so the tab title and its suffix refresh together. A
 * change to DocumentState is also broadcast through the MVVM Light default messenger with the old
 * and new states. PinDocumentCommand moves an unfixed state to its fixed counterpart and keeps the
 * saved flag.
 */
using System;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DravoLio.Managers.Services;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo;

namespace DravoLio.ViewModels
{
    public class DocumentViewModelBase : ViewModelBase
    {

        /// <summary>
        /// 文档编辑 Header 标签
        /// </summary>
        protected string _header;
        
        /// <summary>
        /// 文档类型
        /// </summary>
        protected DocumentType _docType;

        /// <summary>
        /// 显示用的文件路径
        /// </summary>
        protected string _displayPath;

        /// <summary>
        /// Binding HeaderSuffix in document pane 
        /// When the value of this property changes,
        /// the header name in document pane also changes
        /// </summary>
        protected DocumentPaneState _documentState = DocumentPaneState.Unfixed_Saved;

        /// <summary>
        /// 浮动数据文档提示板 PojoData
        /// </summary>
        protected FloatingPromptPojo _floatingPromptPojo = new FloatingPromptPojo();
        

        public DocumentViewModelBase() : base()
        {
            // The command is created without a can-execute predicate, so it is always enabled; the
            // handler itself ignores states that are already fixed.
            PinDocumentCommand = new RelayCommand(PinDocumentHandler);
        }
        
        /// <summary>
        /// LayoutDocument 中header栏目这个地方的标题显示
        /// </summary>
        public virtual String Header
        {
            get => _header;
            set
            {
                // The stored value is the truncated text, so setting the same long original text
                // again compares unequal, runs truncation again and raises both notifications
                // again.
                if (_header != value)
                {
                    _header = value;

                    // A "*" anywhere in the text selects the "... *" suffix, so the unsaved marker
                    // is still shown after truncation; in both branches a trailing space is
                    // appended before the text is truncated to 26.
                    if (_header.Contains("*"))
                    {
                        /* Workbench editor tab page's text have 26 chars at most. The "*"
                         take 1 char, so that the total is 27 char. */
                        _header = FileHelper.StringTruncat(_header + " ", 26, "... *");
                    }
                    else
                    {
                        _header = FileHelper.StringTruncat(_header + " ", 26, "...");
                    }

                    OnPropertyChanged("Header");
                    // Raised together with Header so that bindings which combine the title and the
                    // state suffix re-evaluate.
                    OnPropertyChanged("DocumentState");
                }
            }
        }

        /// <summary>
        /// 固定文档panel
        /// </summary>
        public RelayCommand PinDocumentCommand { get; set;}
        
        /// <summary>
        /// On 文档的类型
        /// </summary>
        public virtual DocumentType DocType
        {
            get => _docType;
            set
            {
                if (_docType != value)
                {
                    _docType = value;
                    OnPropertyChanged("DocType");
                }
            }
        }

        /// <summary>
        /// Whether the document has unsaved changes
        /// 文档中的状态，是否已经被保存
        /// </summary>
        public virtual DocumentPaneState DocumentState
        {
            get => _documentState;

            set
            {
                if (_documentState != value)
                {
                    // The previous state is captured before it is overwritten so that the message
                    // can carry both the old and the new value.
                    DocumentPaneState changedBeforeState = _documentState;

                    _documentState = value;

                    OnPropertyChanged("DocumentState");
                    OnPropertyChanged("Header");

                    // Receivers registered for NotificationMessage<DocumentStateChangedRoute> get
                    // this; the "DocumentStateChange" notification text lets them tell it apart
                    // from other messages of the same type.
                    var notifyRoute = new DocumentStateChangedRoute()
                    {
                        source = this,
                        changedBeforeState = changedBeforeState,
                        changedAfterState = _documentState
                    };
                        
                    /* When DocumentState value changes, a notify message delivered. */
                    Messenger.Default.Send(
                        new NotificationMessage<DocumentStateChangedRoute>(this, notifyRoute, "DocumentStateChange"));
                }
            }
        }

        /// <summary>
        /// 绝对Path
        /// </summary>
        public string AbsoluteFilePath { get; set; }

        /// <summary>
        /// 相对PATH
        /// </summary>
        public virtual string DisplayPath
        {
            get { return _displayPath; }
            set
            {
                // Unlike the other setters, there is no equality check, so every assignment raises
                // DisplayPath, even with an unchanged value.
                _displayPath = value;
                OnPropertyChanged("DisplayPath");
            }
        }
        
        /// <summary>
        /// NONMEM 编辑器左侧input文件非格式内容部分浮动框中内容
        /// </summary>
        public FloatingPromptPojo PromptPojo
        {
            get => _floatingPromptPojo;
            set
            {
                // Reference comparison: a distinct but equal object still notifies, while edits
                // made inside the same object do not, which is what RefreshFloatingPrompt covers.
                if (!ReferenceEquals(_floatingPromptPojo, value))
                {
                    _floatingPromptPojo = value;
                    OnPropertyChanged("PromptPojo");
                }
            }
        }

        public void RefreshFloatingPrompt()
        {
            // Forces bindings to re-read PromptPojo after its contents were changed in place.
            OnPropertyChanged("PromptPojo");
        }

        /// <summary>
        /// Document Type
        /// </summary>
        public enum DocumentType
        {
            [System.ComponentModel.Description("NONMEM 编辑器")]
            NONMEM,
            [System.ComponentModel.Description("R 编辑器")]
            R,
            [System.ComponentModel.Description("Python 编辑器")]
            Python,
            [System.ComponentModel.Description("Xlsx 表格数据")]
            Xlsx,
            /// <summary>
            /// The explicit 5 skips 4, so the values are NONMEM 0, R 1, Python 2, Xlsx 3,
            /// CustomCsvSpreadsheet 5 and Module 6.
            /// </summary>
            [System.ComponentModel.Description("自定义 csv 表格数据")]
            CustomCsvSpreadsheet = 5,
            [System.ComponentModel.Description("算法模型文档")]
            Module
        }
        
        /// <summary>
        /// Document Pane enum
        /// </summary>
        public enum DocumentPaneState
        {
            /// <summary>
            /// New documents start as Unfixed_Saved through the field initializer, not as the zero
            /// value Unfixed_Unsaved.
            /// </summary>
            [System.ComponentModel.Description("非固定&未保存状态")]
            Unfixed_Unsaved,
            [System.ComponentModel.Description("非固定&保存状态")]
            Unfixed_Saved,
            [System.ComponentModel.Description("固定&未保存状态")]
            Fixed_UnSaved,
            [System.ComponentModel.Description("固定&保存状态")]
            Fixed_Saved
        }

        private void PinDocumentHandler()
        {
            // The state is assigned through the property, so pinning also sends the state-change
            // message; Fixed_UnSaved and Fixed_Saved match neither branch and are left as they
            // are.
            if (DocumentState == DocumentPaneState.Unfixed_Saved)
            {
                DocumentState = DocumentPaneState.Fixed_Saved;
            }
            else if (DocumentState == DocumentPaneState.Unfixed_Unsaved)
            {
                DocumentState = DocumentPaneState.Fixed_UnSaved;
            }
        }

    }
}
