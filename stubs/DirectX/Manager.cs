// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX / Microsoft.DirectX.Direct3D), written for
// this project; it draws nothing. The adapters are the screens System.Windows.Forms knows.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public struct DisplayMode
    {
        public int Width, Height;
        public Format Format;
    }

    public struct AdapterDetails
    {
        public string DeviceName;
        public int DeviceId;
        public string Description;
    }

    public class AdapterInformation
    {
        internal AdapterInformation(int adapter, Screen screen)
        {
            Adapter = adapter;
            DisplayMode mode = new DisplayMode();
            mode.Width = screen.Bounds.Width;
            mode.Height = screen.Bounds.Height;
            // This is always X8R8G8B8 here. Direct3D reports the desktop's actual format, such as
            // R5G6B5 in 16-bit colour.
            mode.Format = Format.X8R8G8B8;
            CurrentDisplayMode = mode;
            AdapterDetails details = new AdapterDetails();
            details.DeviceName = screen.DeviceName;
            details.DeviceId = 1;   // one graphics card drives every screen
            details.Description = "Managed DirectX stand-in (draws nothing)";
            Information = details;
        }

        public int Adapter { get; private set; }
        public DisplayMode CurrentDisplayMode { get; private set; }
        public AdapterDetails Information { get; private set; }
    }

    public class AdapterListCollection : IEnumerable<AdapterInformation>
    {
        readonly List<AdapterInformation> adapters = new List<AdapterInformation>();

        internal AdapterListCollection()
        {
            Screen[] screens = Screen.AllScreens;
            for (int i = 0; i < screens.Length; i++) adapters.Add(new AdapterInformation(i, screens[i]));
        }

        public int Count { get { return adapters.Count; } }

        public AdapterInformation this[int index] { get { return adapters[index]; } }

        public IEnumerator<AdapterInformation> GetEnumerator() { return adapters.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class Manager
    {
        /// <summary>One adapter per entry of Screen.AllScreens, read afresh each time.</summary>
        public static AdapterListCollection Adapters { get { return new AdapterListCollection(); } }
    }
}
