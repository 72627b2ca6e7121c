// Stand-in for the native index library, which is not to be had: it keeps the vectors and their
// metadata in memory and measures a query's Euclidean distance to every one of them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics.Tensors;
using System.Runtime.InteropServices;
using System.Text;

namespace SPTAG
{
    public struct BasicResult
    {
        public int VID;
    }
}

namespace std
{
    public struct VectorIndexPointer
    {
        public GCHandle m_Vectors;
    }
}

namespace Microsoft.ANN.SPTAGManaged
{
    public static unsafe class NativeModule
    {
        public static std.VectorIndexPointer* CreateVectorIndexPointer()
        {
            std.VectorIndexPointer* index = (std.VectorIndexPointer*)Marshal.AllocHGlobal(sizeof(std.VectorIndexPointer));
            index->m_Vectors = GCHandle.Alloc(new List<(Byte[], String)>());
            return index;
        }

        public static void DeleteVectorIndexPointer(std.VectorIndexPointer* p_index, uint p_flags)
        {
            p_index->m_Vectors.Free();
            Marshal.FreeHGlobal((IntPtr)p_index);
        }

        public static void DeleteBasicResult(SPTAG.BasicResult* p_result, uint p_flags)
        {
            Marshal.FreeHGlobal((IntPtr)p_result);
        }

        public static bool AddVectors(std.VectorIndexPointer* p_index, Byte[] p_data, Byte[] p_meta, int p_num, bool p_withMetaIndex, bool p_normalized, bool p_replace)
        {
            List<(Byte[], String)> vectors = (List<(Byte[], String)>)p_index->m_Vectors.Target;
            String[] metas = p_meta == null ? new String[p_num] : Encoding.Latin1.GetString(p_meta).Split('\n');
            if (metas.Length != p_num)
            {
                return false;
            }
            if (p_replace)
            {
                vectors.Clear();
            }
            for (int i = 0; i < p_num; i++)
            {
                int size = p_data.Length / p_num;
                vectors.Add((p_data[(i * size)..((i + 1) * size)], metas[i]));
            }
            return true;
        }

        public static SPTAG.BasicResult*[] Search(std.VectorIndexPointer* p_index, Byte[] p_query, int p_resultNum)
        {
            List<(Byte[], String)> vectors = (List<(Byte[], String)>)p_index->m_Vectors.Target;
            // Ranks every stored vector by exact Euclidean distance, and OrderBy is stable, so
            // ties keep insertion order. SPTAG's real index searches approximately through its
            // trees and graph, and its distance method can be set, so it can rank or miss
            // neighbours differently.
            int[] vids = Enumerable.Range(0, vectors.Count).OrderBy(vid => TensorPrimitives.Distance(MemoryMarshal.Cast<Byte, float>(vectors[vid].Item1), MemoryMarshal.Cast<Byte, float>(p_query))).Take(p_resultNum).ToArray();
            SPTAG.BasicResult*[] results = new SPTAG.BasicResult*[vids.Length];
            for (int i = 0; i < vids.Length; i++)
            {
                results[i] = (SPTAG.BasicResult*)Marshal.AllocHGlobal(sizeof(SPTAG.BasicResult));
                results[i]->VID = vids[i];
            }
            return results;
        }
    }
}
