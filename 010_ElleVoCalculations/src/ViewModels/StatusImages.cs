/*
 * Supplies the shared pass and error icons that status tree items and view models show. Each icon
 * is a bitmap loaded once from a pack URI in the resource library and wrapped into an Image by
 * TreeViewItemBase.ImageFromImageSource.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElleVo.Modules.Explorer.Models;

namespace ElleVo.Calculations.ViewModels
{
    internal static class StatusImages
    {
        public static Image CreateGoodImage()
        {
            return TreeViewItemBase.ImageFromImageSource(GoodImageSource);
        }

        public static Image CreateBadImage()
        {
            return TreeViewItemBase.ImageFromImageSource(BadImageSource);
        }

        public static ImageSource GoodImageSource = new BitmapImage(
            new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Pass.png"));

        public static ImageSource BadImageSource = new BitmapImage(
            new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Error.png"));
    }
}
