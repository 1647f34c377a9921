// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX / Microsoft.DirectX.Direct3D), written for
// this project; it draws nothing. The exceptions carry Direct3D's HRESULT codes.
using System;

namespace Microsoft.DirectX
{
    public class DirectXException : Exception
    {
        public int ErrorCode;

        public DirectXException(string message, int errorCode) : base(message)
        {
            ErrorCode = errorCode;
            HResult = errorCode;
        }
    }
}

namespace Microsoft.DirectX.Direct3D
{
    public enum ResultCode : int
    {
        DeviceLost = -2005530520,       // D3DERR_DEVICELOST 0x88760868
        DeviceNotReset = -2005530519,   // D3DERR_DEVICENOTRESET 0x88760869
    }

    public class GraphicsException : DirectXException
    {
        public GraphicsException(string message, int errorCode) : base(message, errorCode) { }
    }

    public class DeviceLostException : GraphicsException
    {
        public DeviceLostException(string message) : base(message, (int)ResultCode.DeviceLost) { }
    }

    public class OutOfVideoMemoryException : GraphicsException
    {
        public OutOfVideoMemoryException(string message) : base(message, -2005532292) { }   // D3DERR_OUTOFVIDEOMEMORY
    }

    public class InvalidDataException : GraphicsException
    {
        public InvalidDataException(string message) : base(message, -2005529767) { }        // D3DXERR_INVALIDDATA
    }

    public class NotAvailableException : GraphicsException
    {
        public NotAvailableException(string message) : base(message, -2005530518) { }       // D3DERR_NOTAVAILABLE
    }
}
