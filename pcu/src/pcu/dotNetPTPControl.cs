/*
 * Exposes the count of cameras on the camera link, read from Module1, through a disposable wrapper
 * whose cleanup methods are empty.
 */
using System;
namespace pcu
{
    public class dotNetPTPControl: System.IDisposable
    {
        public dotNetPTPControl()
        {
        }
        /// <summary>
        /// The number of cameras connected to the camera link.
        /// </summary>
        public uint GetCount() { return Module1.GetPtpDeviceCount(); }
        private void ReleaseCameraLink()
        {
        }
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }
        public void Dispose()
        {
            // Runs the virtual overload with disposing set to true, so a derived class's cleanup
            // happens before finalization is suppressed.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
