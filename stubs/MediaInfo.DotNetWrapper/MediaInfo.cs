// Stands in for the MediaInfo.DotNetWrapper package: MediaInfo over the system's libmediainfo
// (Debian's libmediainfo0v5) through its narrow-string C API.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MediaInfo.DotNetWrapper
{
    public class MediaInfo : IDisposable
    {
        private const string Library = "libmediainfo.so.0";

        [DllImport(Library)] private static extern IntPtr MediaInfoA_New();
        [DllImport(Library)] private static extern UIntPtr MediaInfoA_Open(IntPtr handle, string fileName);
        [DllImport(Library)] private static extern IntPtr MediaInfoA_Option(IntPtr handle, string option, string value);
        [DllImport(Library)] private static extern IntPtr MediaInfoA_Inform(IntPtr handle, UIntPtr reserved);
        [DllImport(Library)] private static extern void MediaInfoA_Close(IntPtr handle);
        [DllImport(Library)] private static extern void MediaInfoA_Delete(IntPtr handle);

        private IntPtr _handle = MediaInfoA_New();

        /// <summary>Opens a file; throws when the library cannot read it.</summary>
        public int Open(string fileName)
        {
            // This stub throws FileNotFoundException on failure; the package's Open instead
            // returns 0 and does not throw.
            if (MediaInfoA_Open(_handle, fileName) == UIntPtr.Zero)
            {
                throw new FileNotFoundException("MediaInfo cannot open the file", fileName);
            }
            return 1;
        }

        public string Option(string option, string value = "")
        {
            return Marshal.PtrToStringAnsi(MediaInfoA_Option(_handle, option, value));
        }

        public string Inform()
        {
            return Marshal.PtrToStringAnsi(MediaInfoA_Inform(_handle, UIntPtr.Zero));
        }

        public void Dispose()
        {
            if (_handle == IntPtr.Zero) return;
            MediaInfoA_Close(_handle);
            MediaInfoA_Delete(_handle);
            _handle = IntPtr.Zero;
        }
    }
}
