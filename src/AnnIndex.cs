/*
 * Wraps a native vector index so managed callers can use it. The constructor records the vector
 * dimension and creates the native index pointer, which NativeObjectBase owns. Build and Add first
 * check that the byte buffer holds exactly p_num vectors of float size, then hand it to
 * NativeModule.AddVectors. Search wraps each native result pointer in a BasicResult. Overloads
 * without p_normalized pass false, and overloads without metadata pass a null metadata buffer with
 * no metadata index.
 */
using System;

namespace Microsoft.ANN.SPTAGManaged
{
    public partial class AnnIndex : NativeObjectBase
    {
        private int m_dimension;
        private UInt64 m_inputVectorSize;

        public unsafe AnnIndex(int p_dimension)
        {
            m_dimension = p_dimension;
            // Bytes per input vector, used by every size check; for example a 128-dimension index
            // expects 128 * 4 = 512 bytes per vector.
            m_inputVectorSize = (UInt64)(p_dimension * sizeof(float));
            m_Instance = NativeModule.CreateVectorIndexPointer();
        }

        public unsafe bool Build(Byte[] p_data, int p_num, bool p_normalized)
        {
            return BuildWithMetaData(p_data, null, p_num, false, p_normalized);
        }

        public unsafe bool BuildWithMetaData(Byte[] p_data, Byte[] p_meta, int p_num, bool p_withMetaIndex, bool p_normalized)
        {
            // The product is taken in UInt64 so large counts do not overflow int. With 512-byte
            // vectors and p_num 10, the buffer must be exactly 5120 bytes, or false is returned
            // and the native call is skipped; Build passes true as the final argument where Add
            // passes false.
            return (UInt64)p_data.Length == (UInt64)p_num * m_inputVectorSize && NativeModule.AddVectors(m_Instance, p_data, p_meta, p_num, p_withMetaIndex, p_normalized, true);
        }

        public unsafe bool Add(Byte[] p_data, int p_num, bool p_normalized)
        {
            return AddWithMetaData(p_data, null, p_num, false, p_normalized);
        }

        public unsafe bool AddWithMetaData(Byte[] p_data, Byte[] p_meta, int p_num, bool p_withMetaIndex, bool p_normalized)
        {
            // Same size check as BuildWithMetaData; the only difference is the final false
            // argument to AddVectors.
            return (UInt64)p_data.Length == (UInt64)p_num * m_inputVectorSize && NativeModule.AddVectors(m_Instance, p_data, p_meta, p_num, p_withMetaIndex, p_normalized, false);
        }

        public unsafe BasicResult[] Search(Byte[] p_data, int p_resultNum)
        {
            SPTAG.BasicResult*[] hits = NativeModule.Search(m_Instance, p_data, p_resultNum);
            BasicResult[] results = new BasicResult[hits.Length];
            for (int i = 0; i < hits.Length; i++)
            {
                // Each BasicResult takes ownership of its native pointer and deletes it when
                // disposed or finalized, so callers should dispose the returned results.
                results[i] = new BasicResult(hits[i]);
            }
            return results;
        }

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

        public unsafe bool AddWithMetaData(Byte[] p_data, Byte[] p_meta, int p_num, bool p_withMetaIndex)
        {
            return AddWithMetaData(p_data, p_meta, p_num, p_withMetaIndex, false);
        }

    }
}
