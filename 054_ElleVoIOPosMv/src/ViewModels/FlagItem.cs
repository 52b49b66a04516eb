using System;
using System.Windows.Media;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.PosMv.ViewModels
{
    /// <summary>
    /// One fault or alert row of the dashboard: a title and an image showing whether the flag is
    /// raised, clear, or has no data yet.
    /// </summary>
    public class FlagItem : BindableObject
    {
        private string title;
        private ImageSource image = Images.NoDataStatusImage;

        public string Title
        {
            get => title;
            set
            {
                if (title == value)
                {
                    return;
                }

                title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        public ImageSource Image
        {
            get => image;
            set
            {
                if (image == value)
                {
                    return;
                }

                image = value;
                NotifyOfPropertyChange(nameof(Image));
            }
        }
    }

    /// <summary>
    /// A flag whose state is read from a record by the test it was built with: a raised flag shows
    /// the bad image, a clear one the ok image.
    /// </summary>
    public class FlagItem<T> : FlagItem
    {
        private readonly Func<T, bool> isSet;

        public FlagItem(Func<T, bool> isSet)
        {
            this.isSet = isSet;
        }

        public void Update(T record)
        {
            Image = isSet(record) ? Images.BadStatusImage : Images.OkStatusImage;
        }
    }
}
