/*
 * Watches the configured folder and its subfolders with one FileSystemWatcher per distinct picture
 * extension. When a matching file is created, it raises NEW_PICTURE_CREATED with that file's
 * FileInfo. The event comes as soon as the file appears, possibly while it is still being written,
 * and on the watcher's own thread, so receivers have to cope with both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HelpClass
{
    /// <summary>
    /// 自动监控指定文件夹EL图片添加情况
    /// </summary>
    public static class EL_Watcher
    {
        /// <summary>
        /// Keeps the watchers referenced so they go on raising events; OpenFileWather appends to
        /// it.
        /// </summary>
        public static List<FileSystemWatcher> _FileWatcherList = new List<FileSystemWatcher>();

        public static event EventHandler NEW_PICTURE_CREATED = (e, m) => { };

        /// <summary>
        /// 实例化监视器
        /// </summary>
        public static void OpenFileWather()
        {
            if (ApplicationConfig._el_watching_path == "")
            {
                throw new ArgumentNullException("el path");
            }

            //EL图片格式
            List<string> _picture_type_list = ApplicationConfig._pic_type.Split(',').Distinct().ToList();

            //遍历图片格式集合进行规则对应监控服务
            foreach (var item in _picture_type_list)
            {
                // A list such as jpg,bmp,jpg gives two watchers, with filters *.jpg and *.bmp. A
                // watcher that cannot be set up, for example for a folder that does not exist, is
                // skipped without any message.
                try
                {
                    FileSystemWatcher _FileWatcher = new FileSystemWatcher();
                    //图片文件的识别
                    _FileWatcher.Filter = "*." + item;
                    _FileWatcher.Path = ApplicationConfig._el_watching_path;
                    _FileWatcher.IncludeSubdirectories = true;
                    _FileWatcher.EnableRaisingEvents = true;
                    _FileWatcher.Created += new FileSystemEventHandler(_FileWatcher_Changed);
                    _FileWatcherList.Add(_FileWatcher);
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// 将找到的EL图片信息返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void _FileWatcher_Changed(object sender, System.IO.FileSystemEventArgs e)
        {
            // A copy of the list, as watchers may still be added while an event comes.
            foreach (var item in _FileWatcherList.ToArray())
            {
                // The match is a case-insensitive test of the file's extension, e.g. ".JPG".
                if (e.FullPath.ToUpper().EndsWith(item.Filter.ToUpper().Substring(1)))
                {
                    //创建文件系统信息对象
                    FileInfo el_fi = new FileInfo(e.FullPath);
                    //此处调用了NEW_PICTURE_CREATED的方法添加EL图片信息
                    NEW_PICTURE_CREATED(null, new FindElPictureEventArgs(el_fi));
                    item.EnableRaisingEvents = true;
                }
            }
        }
    }
    /// <summary>
    /// Carries the created file's FileInfo to NEW_PICTURE_CREATED handlers and cannot be changed
    /// after construction.
    /// </summary>
    public class FindElPictureEventArgs : EventArgs
    {
        private readonly FileInfo _fi;

        public FindElPictureEventArgs(FileInfo fi)
        {
            _fi = fi;
        }
        /// <summary>
        /// 传出EL图片信息
        /// </summary>
        public FileInfo EL_FileInfo
        {
            get
            {
                return _fi;
            }
        }
    }
}
