/*
 * Shows the PNG images of one folder as a list in a linked WPF ListView, reloading them on every
 * update and cursor change. getFolderName picks the folder and getItems turns its files into
 * fixed-size Image elements. fullUpdateList assigns the result as the list's items on the list's
 * dispatcher thread. Linking also installs a fresh context menu whose opening is forwarded to the
 * overridable onContextMenuOpening, and the base-class visibility result shows or collapses the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using telrara.Objects;
using telrara.Model;
using telrara.Buses;
using telrara.Executors;
using System.Windows;

namespace telrara.Views
{
    public abstract class CImageListView : CCursorView
    {
        ////////////////////////////////////////////
        protected int _imageSize = 300;
        protected ListView _listView;
        protected ContextMenu _contextMenu;
        ////////////////////////////////////////////
        public override void linkWithControl(object control)
        {
            if (control is ListView)
            {
                _listView = control as ListView;
                _contextMenu = new ContextMenu();
                _listView.ContextMenu = _contextMenu;
                // The menu starts empty; an override of onContextMenuOpening can fill it just
                // before it appears.
                _listView.ContextMenuOpening += new ContextMenuEventHandler(_listView_ContextMenuOpening);
            }
        }
        ////////////////////////////////////////////
        private void _listView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            onContextMenuOpening();
        }
        ////////////////////////////////////////////
        protected virtual void onContextMenuOpening()
        {
        }
        ////////////////////////////////////////////
        public override void update()
        {
            base.update();
            fullUpdateList();
        }
        ////////////////////////////////////////////
        public override void onCursorChanged()
        {
            base.onCursorChanged();
            // The list reloads from disk on every cursor change, whether or not it is visible.
            fullUpdateList();
        }
        ////////////////////////////////////////////
        protected override void setControlsVisible(bool isVisible)
        {
            base.setControlsVisible(isVisible);
            if (_listView == null)
                return;

            if (!_listView.Dispatcher.CheckAccess())
            {
                _listView.Dispatcher.BeginInvoke(new Action<bool>(setControlsVisible), isVisible);
                return;
            }

            if (isVisible == true)
            {
                _listView.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Collapsed frees the layout space, whereas the grid and image views use Hidden.
                _listView.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /////////////////////////////////////////
        protected virtual void fullUpdateList()
        {
            if (_listView == null)
                return;

            if (!_listView.Dispatcher.CheckAccess())
            {
                _listView.Dispatcher.BeginInvoke(new Action(fullUpdateList));
                return;
            }

            // A null or non-enumerable result clears the list.
            _listView.ItemsSource = getItems() as System.Collections.IEnumerable;
        }
        /////////////////////////////////////////
        public virtual Object getItems()
        {
            string folderName = getFolderName();
            // Returns null, leaving the list empty, when the folder name is blank, the folder is
            // missing, or it holds no .png files.
            if (string.IsNullOrWhiteSpace(folderName))
            {
                return null;
            }

            if (!System.IO.Directory.Exists(folderName))
            {
                return null;
            }
            // Only the top folder is searched; the order follows Directory.GetFiles, which does
            // not guarantee sorting.
            string[] files = System.IO.Directory.GetFiles(folderName, @"*.png");
            if (files.Length == 0)
            {
                return null;
            }

            var listImages = new List<Image>();
            foreach (string file in files)
            {
                // A file that fails to load is skipped and the remaining images still appear.
                try
                {
                    Image img = new Image();
                    var imageSource = new System.Windows.Media.Imaging.BitmapImage();
                    imageSource.BeginInit();
                    // IgnoreImageCache makes a changed file show its new content; OnLoad reads the
                    // file fully during EndInit, so the file is not kept open.
                    imageSource.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                    imageSource.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    imageSource.UriSource = new Uri(file);
                    imageSource.EndInit();
                    img.Source = imageSource;
                    img.Height = img.Width = _imageSize;
                    img.Margin = new Thickness(5);
                    listImages.Add(img);
                }
                catch (Exception)
                {

                }
                
            }
            return listImages;
        }
        /////////////////////////////////////////
        public virtual string getFolderName()
        {
            // Fixed default folder; the method is virtual, so a subclass can supply its own.
            return "W:\\ExampleUser\\Fire\\FireSafety\\docs\\рекомендации_пример 1\\ex1\\Сценарий_01_VISIBILITY_PBZ_1.75";
        }
        ////////////////////////////////////////////
    }
}
