/*
 * Builds the module header tree from Views\Resources\Module_Headers.xml under the application base
 * directory and refreshes bound properties on its nodes. GetModuleHeaders turns each top-level XML
 * element into a root ModuleHeadPojo with no parent, then recursively attaches nested elements as
 * children, so the tree mirrors the XML nesting. The refresh overloads walk one root and its
 * direct children, calling RefreshProperty with the given property name.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using DravoLio.Utilities.Commons;
using DravoLio.Views.Pojo;
using NLog;

namespace DravoLio.Services.Logics
{
    public class HeaderService : IHeaderService
    {
        #region property

        /// <summary>
        /// Paths to the recent-file and recent-project XML files under the user app-data folder.
        /// Both are set once in the constructor.
        /// </summary>
        private string _recentFilePath;
        private string _recentProjectFilePath;

        private static Logger _logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region constructor

        public HeaderService()
        {
            _recentFilePath = EnvironmentConstants.USER_APP_DATA_DIC + @"\DravoLio-Studio\global_recent.xml";
            _recentProjectFilePath = EnvironmentConstants.USER_APP_DATA_DIC + @"\DravoLio-Studio\global_recent_proj.xml";
        }

        #endregion

        #region public interface

        public ObservableCollection<ModuleHeadPojo> GetModuleHeaders()
        {
            ObservableCollection<ModuleHeadPojo> headerCollection = new ObservableCollection<ModuleHeadPojo>();
            string appDir = AppDomain.CurrentDomain.BaseDirectory;
            string maskHeadPath = appDir + @"Views\Resources\Module_Headers.xml";
            // Throws if the file is missing or is not well-formed XML; no exception is caught
            // here.
            XElement maskHeadRoot = XDocument.Load(maskHeadPath).Root;
            foreach (XElement element in maskHeadRoot.Elements())
            {
                // Every element needs both a name and a key attribute. If one is missing,
                // Attribute returns null and the .Value access throws.
                string name = element.Attribute("name").Value;
                string key = element.Attribute("key").Value;
                ModuleHeadPojo pojo = new ModuleHeadPojo(name, key, null);
                headerCollection.Add(pojo);
                CreateModuleHeadPojoChild(element, pojo);
            }
            return headerCollection;
        }

        private void CreateModuleHeadPojoChild(XElement parentNode, ModuleHeadPojo parentPojo)
        {
            // Leaf elements end the recursion. Each nested element is added to parentPojo.Child
            // before its own children are processed, so the tree is built depth-first in document
            // order.
            if (!parentNode.HasElements)
            {
                return;
            }
            foreach (XElement node in parentNode.Elements())
            {
                string name = node.Attribute("name").Value;
                string key = node.Attribute("key").Value;
                ModuleHeadPojo pojo = new ModuleHeadPojo(name, key, parentPojo);
                parentPojo.Child.Add(pojo);
                CreateModuleHeadPojoChild(node, pojo);
            }
        }

        /// <summary>
        ///     刷新节点及其直接子节点的指定属性
        /// </summary>
        public void RefreshModuleHeadPojo(ModuleHeadPojo head, string propertyName)
        {
            if (head == null)
            {
                return;
            }

            head.RefreshProperty(propertyName);

            // Only one level below head is refreshed. For a chain A > B > C, A and B get
            // RefreshProperty, but C does not.
            if (head.Child != null)
            {
                foreach (ModuleHeadPojo c in head.Child)
                {
                    c.RefreshProperty(propertyName);
                }
            }
        }

        /// <summary>
        /// Applies the single-node refresh to every root, so a tree from GetModuleHeaders has its
        /// roots and their direct children refreshed.
        /// </summary>
        public void RefreshModuleHeadPojo(ObservableCollection<ModuleHeadPojo> heads, string propertyName)
        {
            foreach (ModuleHeadPojo c in heads)
            {
                RefreshModuleHeadPojo(c, propertyName);
            }
        }

        #endregion
    }
}
