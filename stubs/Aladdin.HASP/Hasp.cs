// Stand-in for Aladdin.HASP, the licence dongle, which can't be had here. No dongle is attached:
// every login is refused with ContainerNotFound and nothing can be read; there is no key and no way past it.
namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk,
        InvalidAddress,
        NotEnoughMemory,
        TooManyOpenFeatures,
        InvalidHandle,
        InvalidFile,
        FeatureNotFound,
        InvalidVendorCode,
        DriverNotFound,
        DriverTooOld,
        TerminalServiceDetected,
        FeatureNotImplemented,
        NotImplemented,
        ContainerNotFound
    }

    public enum HaspFileId
    {
        ReadOnly
    }

    public class HaspFeature
    {
        public static HaspFeature FromFeature(int feature)
        {
            return new HaspFeature();
        }
    }

    public class HaspFile
    {
        public int FilePos { get; set; }

        public HaspStatus Read(ref ushort value)
        {
            return HaspStatus.InvalidHandle;
        }
    }

    public class Hasp
    {
        public Hasp(HaspFeature feature)
        {
        }

        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.ContainerNotFound;
        }

        public HaspStatus Logout()
        {
            return HaspStatus.InvalidHandle;
        }

        public HaspFile GetFile(HaspFileId fileId)
        {
            return new HaspFile();
        }
    }
}
