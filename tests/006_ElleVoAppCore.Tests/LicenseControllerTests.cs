/*
 * Drives the licence controller, the provider factory and the software-key licence against files
 * kept in a fresh temporary folder for each test instance. Nested test classes supply the app
 * configuration, a local storage file and licence paths that all point into that folder. The tests
 * check that a software-key provider without a session clears the licensed flag and every feature
 * named, that a session request is refused with the service's reason, and that a licence file
 * saved to disk grants no ID and no custom data when loaded back.
 */
using System;
using System.IO;
using System.Text;
using ElleVo.AppCore.License;
using ElleVo.AppCore.License.SoftwareKey.Models;
using ElleVo.Configuration.License;
using ElleVo.Framework.LocalStorage;
using Xunit;

namespace ElleVo.AppCore.Tests
{
    public class LicenseControllerTests : IDisposable
    {
        /// <summary>
        /// The folder name is unique to each test instance, so tests never see each other's storage
        /// or licence files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "AppCoreLicenseTests", Guid.NewGuid().ToString("N"));

        public LicenseControllerTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Errors while deleting are swallowed so that a file still held open cannot fail a
            // test that already passed.
            try { Directory.Delete(folder, true); } catch { }
        }

        [Fact]
        public void SoftwareKeyProviderWithoutSessionEndsInDemoModeWithFeaturesOff()
        {
            var appConfiguration = new TestAppConfiguration();
            // What a previous licence had switched on.
            appConfiguration.LicenseInfoClass.IsLicensed = true;
            appConfiguration.AppFeaturesClass.HasRealTimeIO = true;
            appConfiguration.AppFeaturesClass.HasNetworkServices = true;
            appConfiguration.AppFeaturesClass.HasUsblCalibration = true;

            var storage = new TestStorageProvider(Path.Combine(folder, "storage.json"));
            // The stored config is what makes Initialize choose the software-key provider; the
            // assertion inside the using block confirms that it was read.
            storage.ApplicationLocalStorage.Store("LicenseControllerConfig", new LicenseControllerConfig { LicenseType = LicenseProviderType.SoftwareKey });

            // The controller is disposed before the licence info is read, so the checks see the
            // state it leaves behind.
            using (var controller = new LicenseController(appConfiguration, new TestLicenseConfiguration(folder), storage))
            {
                controller.Initialize();
                Assert.Equal(LicenseProviderType.SoftwareKey, controller.Config.LicenseType);
            }

            var info = appConfiguration.LicenseInfo;
            Assert.False(info.IsLicensed);
            // "Unlicensed" once the session is found missing; "License Error" where the demo-mode
            // warning cannot be shown (no WPF application, as under test).
            Assert.Contains(info.LicenseStatus, new[] { ElleVo.AppCore.License.LicenseInfo.UnlicensedDisplayString, ElleVo.AppCore.License.LicenseInfo.LicenseErrorDisplayString });
            Assert.False(appConfiguration.AppFeatures.HasRealTimeIO);
            Assert.False(appConfiguration.AppFeatures.HasNetworkServices);
            Assert.False(appConfiguration.AppFeatures.HasUsblCalibration);
        }

        [Fact]
        public void SoftwareKeyOpenSessionIsRefusedWithTheServiceReason()
        {
            var appConfiguration = new TestAppConfiguration();
            var storage = new TestStorageProvider(Path.Combine(folder, "storage.json"));
            // The cast shows that the factory returns a CloudNetworkLicense for the SoftwareKey
            // provider type.
            var license = (CloudNetworkLicense)LicenseManagerFactory.Create(LicenseProviderType.SoftwareKey, appConfiguration, new TestLicenseConfiguration(folder), storage);
            try
            {
                // The refusal comes out as a SoftwareKeyException whose message starts with a
                // fixed prefix and carries the service's reason.
                var error = Assert.Throws<SoftwareKeyException>(() => license.OpenSession(1234, "secret"));
                Assert.StartsWith("An error occurred while trying to open the session.", error.Message);
                Assert.Contains("not available", error.Message);
                // After the failed open, the licence must report neither a valid session nor one
                // that can be checked out.
                Assert.False(license.IsSessionValid);
                Assert.False(license.CanCheckoutSession);
            }
            finally
            {
                // Done in finally, so the licence is released even when an assertion throws.
                license.Dispose();
            }
        }

        [Fact]
        public void LicenseFileOnDiskGrantsNothing()
        {
            var configuration = new TestLicenseConfiguration(folder);
            // SaveLicenseFile writes to configuration.LicenseFilePath, which lies inside the test
            // folder.
            var license = new SoftwareKeyLicense(configuration);
            license.SaveLicenseFile("<License><LicenseID>1234</LicenseID><CustomData>{\"Features1\":65535}</CustomData></License>");

            Assert.True(File.Exists(configuration.LicenseFilePath));
            // Loading throws, and LicenseID and LicenseCustomData keep their unset values, so the
            // saved content grants nothing.
            Assert.Throws<SoftwareKeyException>(() => license.LoadLicenseFile());
            Assert.Equal(0, license.LicenseID);
            Assert.Null(license.LicenseCustomData);
        }

        /// <summary>
        /// Fills in the product and author data that the licence code reads, and fixes the product
        /// type.
        /// </summary>
        private sealed class TestAppConfiguration : AppConfiguration
        {
            public TestAppConfiguration()
            {
                LicenseInfoClass.ProductData = new ProductData { ProductName = "NavView" };
                LicenseInfoClass.AuthorData = new AuthorData { SupportEmail = "support@licensing.example" };
            }

            public override ProductType ProductType => ProductType.Nav;
        }

        /// <summary>
        /// Storage backed by one JSON file, so the config stored in a test is the one the
        /// controller reads.
        /// </summary>
        private sealed class TestStorageProvider : ILocalStorageProvider
        {
            public TestStorageProvider(string filePath)
            {
                ApplicationLocalStorage = new LocalStorage(filePath);
            }

            public LocalStorage ApplicationLocalStorage { get; }
        }

        /// <summary>
        /// Each path points into the per-test folder, so licence, volume licence and session files
        /// never leave it.
        /// </summary>
        private sealed class TestLicenseConfiguration : ILicenseConfiguration
        {
            public TestLicenseConfiguration(string folder)
            {
                LicenseFilePath = Path.Combine(folder, "License.xml");
                VolumeLicenseFilePath = Path.Combine(folder, "VolumeLicense.xml");
                NetworkCertificatePath = Path.Combine(folder, "Session.xml");
            }

            public byte[] Envelope => Encoding.ASCII.GetBytes("ENVELOPE");
            public byte[] EnvelopeKey => Encoding.ASCII.GetBytes("ENVELOPE_KEY");
            public int ProductID => 0;
            public string ProductVersion => "1.0";
            public string LicenseFilePath { get; }
            public string VolumeLicenseFilePath { get; }
            public string NetworkSemaphorePrefix => "Test";
            public string NetworkCertificatePath { get; }
            public bool RefreshLicenseAlwaysRequired => false;
            public int RefreshLicenseAttemptFrequency => 7;
            public int RefreshLicenseRequireFrequency => 14;
        }
    }
}
