/*
 * Adapts an RThetaImage to SonarImageModel by filling the model's Width, Height and color Data
 * from the image before base initialization runs.
 */
using ElleVo.IO.TeledyneProViewer.ProViewerX.Interfaces;

namespace ElleVo.IO.TeledyneProViewer.ProViewerX.Images
{
    internal class RThetaImageModel : SonarImageModel
    {
        private readonly RThetaImage image;

        public RThetaImageModel(RThetaImage image)
        {
            this.image = image;
        }

        public override void InitInstance(IColorMapper colormapper)
        {
            Width = image.Width;
            Height = image.Height;
            // One uint per pixel, width times height; for example, a 4 by 3 image gives 12
            // entries, and a 0-sized image gives an empty array.
            int count = Width * Height;
            uint[] data = new uint[count];


            image.CopyColorPixels(data, 0, count);
            Data = data;

            base.InitInstance(colormapper);
        }
    }
}
