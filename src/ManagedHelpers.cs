/*
 * Managed owners for native pointers. NativeResultBase holds one search result pointer and
 * NativeObjectBase holds one vector index pointer, and each deletes its pointer through
 * NativeModule from either Dispose or the finalizer. Both set the pointer to null after deleting,
 * so a second release does nothing, and Dispose suppresses finalization once the pointer is freed.
 * BasicResult exposes the result's VID by reading directly from the native memory.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Microsoft.ANN.SPTAGManaged
{
    public class NativeResultBase : IDisposable
    {
        protected unsafe SPTAG.BasicResult* m_Instance;

        public unsafe NativeResultBase(SPTAG.BasicResult* instance)
        {
            m_Instance = instance;
        }

        ~NativeResultBase()
        {
            Dispose(false);
        }

        private unsafe void ReleaseInstance()
        {
            if (m_Instance != null)
            {
                NativeModule.DeleteBasicResult(m_Instance, 1u);
                m_Instance = null;
            }
            // Keeps this object reachable until the native delete has completed.
            GC.KeepAlive(this);
        }

        private unsafe void ReleaseInstanceOnFinalize()
        {
            if (m_Instance != null)
            {
                NativeModule.DeleteBasicResult(m_Instance, 1u);
                m_Instance = null;
            }
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseInstance();
            }
            else
            {
                ReleaseInstanceOnFinalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The pointer is already freed, so running the finalizer afterwards would be
            // redundant.
            GC.SuppressFinalize(this);
        }
    }

    public class BasicResult : NativeResultBase
    {
        internal unsafe BasicResult(SPTAG.BasicResult* instance)
            : base(instance)
        {
        }

        public unsafe int VID
        {
            // Reads the first four bytes of the native result as the VID; this needs a result that
            // has not been disposed, since disposal sets m_Instance to null.
            get { return *(int*)m_Instance; }
            private set { }
        }

        private float Dist
        {
            set { }
        }

        private Byte[] Meta
        {
            set { }
        }
    }

    public partial class NativeObjectBase : IDisposable
    {
        protected unsafe std.VectorIndexPointer* m_Instance;

        public static unsafe sbyte* string_to_char_array(String @string)
        {
            // Copies the string into unmanaged ANSI memory allocated by
            // Marshal.StringToHGlobalAnsi; the caller owns that memory and must free it with
            // Marshal.FreeHGlobal.
            return (sbyte*)Marshal.StringToHGlobalAnsi(@string);
        }

        private unsafe void ReleaseInstance()
        {
            if (m_Instance != null)
            {
                NativeModule.DeleteVectorIndexPointer(m_Instance, 1u);
                m_Instance = null;
            }
            GC.KeepAlive(this);
        }

        private void ReleaseInstanceOnFinalize()
        {
            // Finalization uses the same null-checked release as Dispose.
            ReleaseInstance();
        }

        ~NativeObjectBase()
        {
            Dispose(false);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseInstance();
            }
            else
            {
                ReleaseInstanceOnFinalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Prevents the finalizer from releasing again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
    }
}
