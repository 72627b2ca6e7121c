using System;

namespace Microsoft.ANN.SPTAGManaged
{
    public partial class AnnIndex : NativeObjectBase
    {
        private int m_dimension;
        private UInt64 m_inputVectorSize;

        /// <summary>
        /// Each overload below forwards to the same-named overload with its trailing boolean
        /// argument fixed at false.
        /// </summary>
        public unsafe bool Build(Byte[] p_data, int p_num)
        {
            return Build(p_data, p_num, false);
        }

        public unsafe bool BuildWithMetaData(Byte[] p_data, Byte[] p_meta, int p_num, bool p_withMetaIndex)
        {
            return BuildWithMetaData(p_data, p_meta, p_num, p_withMetaIndex, false);
        }

        public unsafe bool Add(Byte[] p_data, int p_num)
        {
            return Add(p_data, p_num, false);
        }

        /// <summary>
        /// p_meta and p_withMetaIndex are passed through unchanged; only the final flag is supplied
        /// here.
        /// </summary>
        public unsafe bool AddWithMetaData(Byte[] p_data, Byte[] p_meta, int p_num, bool p_withMetaIndex)
        {
            return AddWithMetaData(p_data, p_meta, p_num, p_withMetaIndex, false);
        }

    }
}
