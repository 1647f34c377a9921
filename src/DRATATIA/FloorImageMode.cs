/*
 * Lists the six sources a floor image can come from.
 */
using System.Windows.Forms;


using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace DRATATIA
{
    public enum FloorImageMode
    {
        ImageFile, UseDesktop, FolderImages, Clock, Plugin, SimpleRandom
    };
}
