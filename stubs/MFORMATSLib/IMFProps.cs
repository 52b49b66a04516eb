// Stand-in for MFORMATSLib: IMFProps, the named properties of an SDK object ("node::name" paths).
namespace MFORMATSLib
{
    public interface IMFProps
    {
        void PropsSet(string name, string value);

        /// <summary>Gives "" for a property that was never set.</summary>
        void PropsGet(string name, out string value);

        /// <summary>Number of properties directly under the node ("" for the top level).</summary>
        void PropsGetCount(string node, out int count);

        /// <summary>nodeFlag is non-zero when the property has child properties.</summary>
        void PropsGetByIndex(string node, int index, out string name, out string value, out int nodeFlag);

        void PropsOptionGetCount(string name, out int count);

        void PropsOptionGetByIndex(string name, int index, out string option, out string description);

        void PropsOptionSetByIndex(string name, int index);

        /// <summary>The selected option's index (-1 when none), value and description.</summary>
        void PropsOptionGet(string name, out int index, out string option, out string description);
    }
}
