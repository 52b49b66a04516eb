// Stand-in for MFORMATSLib: the IMFProps members of the SDK objects, each kept in its own in-memory PropertyStore.
namespace MFORMATSLib
{
    public partial class MFLiveClass : IMFProps
    {
        private readonly PropertyStore _props = new PropertyStore();

        public void PropsSet(string name, string value) => _props.PropsSet(name, value);

        public void PropsGetCount(string node, out int count) => _props.PropsGetCount(node, out count);

        public void PropsGetByIndex(string node, int index, out string name, out string value, out int nodeFlag) => _props.PropsGetByIndex(node, index, out name, out value, out nodeFlag);

        public void PropsOptionGetCount(string name, out int count) => _props.PropsOptionGetCount(name, out count);

        public void PropsOptionGetByIndex(string name, int index, out string option, out string description) => _props.PropsOptionGetByIndex(name, index, out option, out description);

        public void PropsOptionSetByIndex(string name, int index) => _props.PropsOptionSetByIndex(name, index);

        public void PropsOptionGet(string name, out int index, out string option, out string description) => _props.PropsOptionGet(name, out index, out option, out description);
    }

    public partial class MFReaderClass : IMFProps
    {
        /// <summary>
        /// The SDK reader also takes PropsSet. This one has none, so its store stays empty:
        /// PropsGetCount always gives 0 and PropsGetByIndex always throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private readonly PropertyStore _props = new PropertyStore();

        public void PropsGetCount(string node, out int count) => _props.PropsGetCount(node, out count);

        public void PropsGetByIndex(string node, int index, out string name, out string value, out int nodeFlag) => _props.PropsGetByIndex(node, index, out name, out value, out nodeFlag);
    }

    public partial class MFWriterClass : IMFProps
    {
        /// <summary>
        /// This writer has no PropsSet either, so PropsGet always gives an empty string and the
        /// tree is never filled.
        /// </summary>
        private readonly PropertyStore _props = new PropertyStore();

        public void PropsGet(string name, out string value) => _props.PropsGet(name, out value);

        public void PropsGetCount(string node, out int count) => _props.PropsGetCount(node, out count);

        public void PropsGetByIndex(string node, int index, out string name, out string value, out int nodeFlag) => _props.PropsGetByIndex(node, index, out name, out value, out nodeFlag);
    }

    public partial class MFPreviewClass : IMFProps
    {
        private readonly PropertyStore _props = new PropertyStore();

        public void PropsSet(string name, string value) => _props.PropsSet(name, value);

        public void PropsGetCount(string node, out int count) => _props.PropsGetCount(node, out count);

        public void PropsGetByIndex(string node, int index, out string name, out string value, out int nodeFlag) => _props.PropsGetByIndex(node, index, out name, out value, out nodeFlag);
    }
}
