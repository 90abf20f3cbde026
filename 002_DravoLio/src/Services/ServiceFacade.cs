/*
 * Keeps one shared instance that lists the machine's drives and fills tree nodes on demand. The
 * first read of Instance builds the object and runs Initialize, which turns each drive reported by
 * DriveInfo.GetDrives into an ExplorerDrive holding its name and ready state. The two LoadChildren
 * overloads append a node's subdirectories and then its files to its Children. The drive overload
 * reads by the drive's root name and the directory overload reads by the directory's full path.
 */
using System.IO;
using DravoLio.Views.Pojo;
using System.Collections.ObjectModel;

namespace DravoLio.Services
{
    /// <summary>
    /// 文件浏览器Service类
    /// </summary>
    public sealed class ServiceFacade
    {
        private static ServiceFacade instance = null;

        public static ServiceFacade Instance
        {
            get
            {
                // Initialize runs here, before the instance is handed out, so callers that go
                // through Instance always see Drives filled.
                if (instance == null)
                {
                    instance = new ServiceFacade();
                    instance.Initialize();
                }
                return instance;
            }
        }
        public ObservableCollection<ExplorerDrive> Drives { get; private set; }
        /// <summary>
        /// 初始化驱动器集合
        /// </summary>
        private void Initialize()
        {
            Drives = new ObservableCollection<ExplorerDrive>();
            foreach (var driveInfo in DriveInfo.GetDrives())
            {
                Drives.Add(new ExplorerDrive(driveInfo.Name, driveInfo.IsReady));
            }
        }
        /// <summary>
        /// 加载驱动级文件子目录
        /// </summary>
        /// <param name="d">驱动器</param>
        public void LoadChildren(ExplorerDrive d)
        {
            // Children is only ever appended to, so calling this twice on the same node adds each
            // entry again. Directory.GetDirectories throws if the drive is not ready or access is
            // denied.
            foreach (var directoryName in Directory.GetDirectories(d.Name))
            {
                var dInfo = new DirectoryInfo(directoryName);
                d.Children.Add(new ExplorerDirectory(directoryName, dInfo.Name));
            }
            foreach (var fileName in Directory.GetFiles(d.Name))
            {
                var fInfo = new FileInfo(fileName);
                d.Children.Add(new ExplorerFile(fileName, fInfo.Name));
            }
        }
        /// <summary>
        /// 加载本地级文件子目录
        /// </summary>
        /// <param name="d">本地级目录</param>
        public void LoadChildren(ExplorerDirectory d)
        {
            foreach (var directoryName in Directory.GetDirectories(d.FullPath))
            {
                var dInfo = new DirectoryInfo(directoryName);
                d.Children.Add(new ExplorerDirectory(directoryName, dInfo.Name));
            }
            foreach (var fileName in Directory.GetFiles(d.FullPath))
            {
                var fInfo = new FileInfo(fileName);
                d.Children.Add(new ExplorerFile(fileName, fInfo.Name));
            }
        }
    }
}
