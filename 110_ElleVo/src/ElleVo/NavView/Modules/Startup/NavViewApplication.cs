/*
 * Client configuration whose constructor registers product name NavView with
 * LicenseConfiguration's product id and sets the AuthorData4MelbeVel author data.
 */
namespace ElleVo.NavView.Modules.Startup
{
    using ElleVo.AppCore.License;
    using ElleVo.Configuration.License;
    using ElleVo.NavView;

    internal class NavViewApplication : AppConfiguration
    {
        /// <summary>
        /// Being private, this constructor can only be called from inside the class or by
        /// reflection.
        /// </summary>
        private NavViewApplication()
            : base()
        {
            LicenseConfiguration licenseConfiguration = new LicenseConfiguration();
            this.LicenseInfo.ProductData = new ProductData { ProductName = @"NavView", ProductId = licenseConfiguration.ProductID };
            this.LicenseInfo.AuthorData = AuthorData.AuthorData4MelbeVel;
        }

        public override ProductType ProductType
        {
            get
            {
                return ProductType.Client;
            }
        }
    }
}
