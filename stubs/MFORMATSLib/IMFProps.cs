// Stand-in for MFORMATSLib: IMFProps, the named properties of an SDK object ("node::name" paths).
namespace MFORMATSLib
{
    public interface IMFProps
    {
        /// <summary>Number of properties directly under the node ("" for the top level).</summary>
        void PropsGetCount(string node, out int count);

        /// <summary>nodeFlag is non-zero when the property has child properties.</summary>
        void PropsGetByIndex(string node, int index, out string name, out string value, out int nodeFlag);
    }
}
