/*
 * Builds docked document panes for the editor. The constructor loads a XAML resource dictionary
 * and gives its normal and italic tab header templates to one header template converter, which
 * every pane shares. GetDocumentInstance picks a user control for the document type and has the
 * control's view model open either a file or a titled document. On success it wraps the control in
 * a RadPane whose header text and header template both follow the view model's DocumentState
 * through bindings. Unknown types and failed opens return null.
 */
using DravoLio.Factorys.Services;
using DravoLio.ViewModels;
using DravoLio.Views;
using DravoLio.Views.Converters;
using NLog;
using System;
using DravoLio.Services;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DravoLio.Factorys
{
    /// <summary>
    /// 编辑中文档工厂
    /// </summary>
    public class DocumentFactory : IDocumentFactoryService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Relative URI resolved against the application; the dictionary it names must define
        /// CtlTabHeaderTemplate and ItalicCtlTabHeaderTemplate for the constructor.
        /// </summary>
        private const string RESOURCE_FILE_PATH = "\\Views\\Resources\\Document_Resources.xaml";

        private PaneHeaderConverter _paneHeaderConverter;
        private PaneHeaderTemplateConverter _nonmemHeaderTemplateConverter;
        private ResourceDictionary _resourceDictionary;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DocumentFactory()
        {
            _paneHeaderConverter = new PaneHeaderConverter();
            _nonmemHeaderTemplateConverter = new PaneHeaderTemplateConverter();

            _resourceDictionary = new ResourceDictionary { Source = new Uri(RESOURCE_FILE_PATH, UriKind.Relative) };

            // A value that is not a DataTemplate makes this cast throw, so construction fails.
            _nonmemHeaderTemplateConverter.NormalDataTemplate = (DataTemplate)_resourceDictionary["CtlTabHeaderTemplate"];
            _nonmemHeaderTemplateConverter.ItalicDataTemplate = (DataTemplate)_resourceDictionary["ItalicCtlTabHeaderTemplate"];
        }

        /// <summary>
        /// Returns this same object, so callers share one factory and its converters.
        /// </summary>
        public IDocumentFactoryService GetInstance()
        {
            return this;
        }

        /// <summary>
        /// 获取文档实例
        /// </summary>
        /// <param name="documentType">文档类型</param>
        /// <param name="documentHeader">文档标题</param>
        /// <param name="filePath">文件路径</param>
        /// <returns>实例</returns>
        public RadPane GetDocumentInstance(DocumentViewModelBase.DocumentType documentType, string documentHeader, string filePath = null, object[] args = null)
        {
            var instance = new RadPane();
            UserControl usercontrol = null;
            PaneHeaderTemplateConverter converter = null;

            // Each handled type uses the same header template converter and tags the pane
            // DocumentHost; any other type leaves usercontrol null and is logged below.
            switch (documentType)
            {
                case DocumentViewModelBase.DocumentType.NONMEM:
                    usercontrol = new NONMEMDocument();
                    converter = _nonmemHeaderTemplateConverter;
                    instance.Tag = "DocumentHost";
                    break;
                case DocumentViewModelBase.DocumentType.Xlsx:
                    usercontrol = new SpreadsheetDataDocument();
                    converter = _nonmemHeaderTemplateConverter;
                    instance.Tag = "DocumentHost";
                    break;
                case DocumentViewModelBase.DocumentType.CustomCsvSpreadsheet:
                    usercontrol = new SpreadsheetCustomCsvDataDocument();
                    converter = _nonmemHeaderTemplateConverter;
                    instance.Tag = "DocumentHost";
                    break;
                case DocumentViewModelBase.DocumentType.Module:
                    usercontrol = new ModuleImportDocument();
                    converter = _nonmemHeaderTemplateConverter;
                    instance.Tag = "DocumentHost";
                    break;

                default:
                    break;
            }
            if (usercontrol != null)
            {
                ((DocumentViewModelBase)usercontrol.DataContext).DocType = documentType;

                // The control's DataContext must be a DocumentViewModelBase that also implements
                // IDocument, or these casts throw InvalidCastException.
                var document = (IDocument)usercontrol.DataContext;

                // A file path takes precedence, and documentHeader is used only when filePath is
                // null; a false return from either open ends the method with null before any
                // binding is made.
                if (filePath != null)
                {
                    if (!document.OpenFile(filePath, args))
                    {
                        return null;
                    }
                }
                else
                {
                    if (!document.Open(documentHeader, args))
                    {
                        return null;
                    }
                }

                // 设置标签标题
                var documentHeaderBing = new Binding("DocumentState");
                // Both bindings read DocumentState one way from the same view model, so tab text
                // and template change together; the view model itself goes along as the converter
                // parameter.
                documentHeaderBing.Source = usercontrol.DataContext;
                documentHeaderBing.Mode = System.Windows.Data.BindingMode.OneWay;
                documentHeaderBing.Converter = _paneHeaderConverter;
                documentHeaderBing.ConverterParameter = (DocumentViewModelBase)usercontrol.DataContext;

                // 设置样式模板转换
                var styleConverterBinding = new Binding("DocumentState");
                styleConverterBinding.Source = usercontrol.DataContext;
                styleConverterBinding.Mode = BindingMode.OneWay;
                styleConverterBinding.Converter = converter;

                instance.SetBinding(HeaderedContentControl.HeaderProperty, documentHeaderBing);
                instance.SetBinding(HeaderedContentControl.HeaderTemplateProperty, styleConverterBinding);

                // Size used when the pane is floated out of the docking layout; tab width stays
                // between 120 and 480.
                instance.SetValue(RadDocking.FloatingSizeProperty, new Size(700, 600));
                instance.Content = usercontrol;
                instance.MinWidth = 120;
                instance.MaxWidth = 480;
                
                return instance;
            }
            else
            {
                // Reached only for document types without a case above.
                _logger.Error("创建实例为空。");
                return null;
            }
        }
    }
}
